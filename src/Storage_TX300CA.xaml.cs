/*
 * Shows system-drive and physical-memory usage as two progress bars with total, used and available
 * figures, querying Windows directly on the UI thread. Showing the root window or changing its
 * visibility restarts a one-second one-shot timer whose tick calls SetResult. A resolution change
 * calls UpdateScale to resize fonts, images and margins, with per-language adjustments and a
 * Japanese image swap. Clicking the tile runs the control command with argument system and then
 * closes the root window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TaichiHome.Controls
{
    public partial class Storage_TX300CA : UserControl
    {
        /// <summary>
        /// 1,073,741,824 bytes; disk byte counts are divided by it with integer division, so disk
        /// GB values are truncated.
        /// </summary>
        private const ulong BytesPerGB = 1024UL * 1024UL * 1024UL;

        private DispatcherTimer _UpdateValueTimer;

        public Storage_TX300CA()
        {
            InitializeComponent();
            UpdateScale();

            StaticTools.RootWindow.IsVisibleChanged += RootWindow_IsVisibleChanged;
            StaticTools.RootWindow.RootWindowInitializedShow += new MainWindow.CallUserControlSourceIsInitialized(RootWindow_RootWindowInitializedShow);
            StaticTools.RootWindow.ResolutionChangeEvent += new MainWindow.ResolutionChangeHandler(RootWindow_ResolutionChangeEvent);

            // One-shot delay: the tick stops the timer, so each Start yields one SetResult about a
            // second later.
            this._UpdateValueTimer = new DispatcherTimer();
            this._UpdateValueTimer.Interval = TimeSpan.FromMilliseconds(1000);
            this._UpdateValueTimer.Tick += _UpdateValueTimer_Tick;
            this._UpdateValueTimer.Stop();
        }

        private void _UpdateValueTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            // Stopping here keeps it from polling every second; SetResult then runs synchronously
            // on the UI thread.
            timer.Stop();
            SetResult();
        }

        private void RootWindow_RootWindowInitializedShow()
        {
            // Stop then Start restarts the countdown, so bursts of show or visibility events
            // collapse into one refresh a second after the last.
            this._UpdateValueTimer.Stop();
            this._UpdateValueTimer.Start();
        }

        private void RootWindow_ResolutionChangeEvent()
        {
            UpdateScale();
        }

        private void RootWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this._UpdateValueTimer.Stop();
            this._UpdateValueTimer.Start();
        }

        /// <summary>
        /// Sets absolute sizes from base values times the width and height percentages, e.g.
        /// PercentWidth 0.75 gives imgStorageIcon a width of 105.75; rerunning it on each
        /// resolution change therefore does not compound.
        /// </summary>
        private void UpdateScale()
        {
            double w = StaticTools.PercentWidth;
            double h = StaticTools.PercentHeight;

            imgStorageIcon.Width = 141d * w;
            imgStorageIcon.Height = 137d * h;
            imgStorageWords.Width = 283d * w;
            imgStorageWords.Height = 24d * h;
            // For Japanese the words image is replaced by the StorageJapanWordsImage resource,
            // looked up through this control's resource scope.
            if (App.strCurLanguage.Contains("ja-JP"))
            {
                imgStorageWords.Source = (BitmapImage)this.TryFindResource("StorageJapanWordsImage");
            }

            StorageTitle.FontSize = 32d * w;
            StorageTotal.FontSize = 18d * w;
            StorageUsedTBK.FontSize = 18d * w;
            MemoryTitle.FontSize = 32d * w;
            MemoryTotal.FontSize = 18d * w;
            MemoryUsedTBK.FontSize = 18d * w;
            AvaliableStorageTBK.FontSize = 26d * w;
            AvaliableStorageTBK2.FontSize = 20d * w;
            avaliableStringTBK.FontSize = 16d * w;
            ItemTitle.Margin = new Thickness(42.85 * w, 0d, 0d, 42.85 * h);
            AvaliableMemoryTBK.FontSize = 26d * w;
            AvaliableMemoryTBK2.FontSize = 20d * w;
            avaliableStringTBK2.FontSize = 16d * w;

            Thickness titleMargin = new Thickness(40d * w, 0d, 10d * h, 0d);
            Thickness totalMargin = new Thickness(10d * w, 0d, 20d * h, 0d);
            Thickness rowMargin = new Thickness(40d * w, 10d * h, 40d * h, 0d);
            Thickness valueMargin = new Thickness(0d, 0d, 0d, -3d * w);

            StorageTitle.Margin = titleMargin;
            StorageTotal.Margin = totalMargin;
            DiskStorageProgressBar.Margin = rowMargin;
            DiskStorageProgressBar.Height = 20d * h;
            StorageUsedTBK.Margin = rowMargin;
            stackPanelAvaliableStorage.Margin = rowMargin;
            AvaliableStorageTBK.Margin = valueMargin;

            MemoryTitle.Margin = titleMargin;
            MemoryTotal.Margin = totalMargin;
            DiskMemoryProgressBar.Margin = rowMargin;
            DiskMemoryProgressBar.Height = 20d * h;
            MemoryUsedTBK.Margin = rowMargin;
            stackPanelAvaliableMemory.Margin = rowMargin;
            AvaliableMemoryTBK.Margin = valueMargin;

            // Language overrides follow the defaults so they win; only the first matching branch
            // applies, and unlisted languages keep the defaults.
            if (App.strCurLanguage.Contains("ja-JP"))
            {
                StorageUsedTBK.FontSize = 17d * w;
                MemoryUsedTBK.FontSize = 17d * w;
            }
            else if (App.strCurLanguage.Contains("es-ES"))
            {
                StorageTitle.FontSize = 24d * w;
                StorageTotal.FontSize = 16d * w;
                MemoryTitle.FontSize = 24d * w;
                MemoryTotal.FontSize = 16d * w;
            }
            else if (App.strCurLanguage.Contains("it-IT"))
            {
                // Italian shrinks every title, total, used and available text, e.g. titles at 17
                // instead of 32 times the width factor.
                StorageTitle.FontSize = 17d * w;
                StorageTotal.FontSize = 13d * w;
                MemoryTitle.FontSize = 17d * w;
                MemoryTotal.FontSize = 13d * w;
                StorageUsedTBK.FontSize = 16d * w;
                MemoryUsedTBK.FontSize = 16d * w;
                AvaliableMemoryTBK.FontSize = 21d * w;
                AvaliableMemoryTBK2.FontSize = 17d * w;
                avaliableStringTBK.FontSize = 15d * w;
                AvaliableStorageTBK.FontSize = 21d * w;
                AvaliableStorageTBK2.FontSize = 17d * w;
                avaliableStringTBK2.FontSize = 15d * w;
            }
            else if (App.strCurLanguage.Contains("pt-PT"))
            {
                StorageTitle.FontSize = 24d * w;
                StorageTotal.FontSize = 16d * w;
                MemoryTitle.FontSize = 24d * w;
                MemoryTotal.FontSize = 16d * w;
            }
            else if (App.strCurLanguage.Contains("ru-RU"))
            {
                StorageTitle.FontSize = 20d * w;
                StorageTotal.FontSize = 16d * w;
                MemoryTitle.FontSize = 20d * w;
                MemoryTotal.FontSize = 16d * w;
                StorageUsedTBK.FontSize = 18d * w;
                MemoryUsedTBK.FontSize = 18d * w;
            }
            else if (App.strCurLanguage.Contains("ko-KR"))
            {
                StorageUsedTBK.FontSize = 16d * w;
                MemoryUsedTBK.FontSize = 16d * w;
                AvaliableMemoryTBK.FontSize = 18d * w;
                AvaliableMemoryTBK2.FontSize = 14d * w;
                avaliableStringTBK.FontSize = 12d * w;
                AvaliableStorageTBK.FontSize = 18d * w;
                AvaliableStorageTBK2.FontSize = 14d * w;
                avaliableStringTBK2.FontSize = 12d * w;
            }
        }

        private void Storage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StaticTools.RunProcess("control", "system");
            StaticTools.RootWindow.SetClose();
        }

        private void SetResult()
        {
            ulong freeBytesAvailable;
            ulong totalBytes;
            ulong totalFreeBytes;
            // Sums start at zero, so if the disk query fails the bar empties and every disk figure
            // shows 0.
            ulong sumFree = 0UL;
            ulong sumTotal = 0UL;

            // Only the volume holding the system directory is measured, e.g. the root of
            // C:\Windows\system32 is C:\.
            string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
            if (WinUtility.GetDiskFreeSpaceEx(systemRoot, out freeBytesAvailable, out totalBytes, out totalFreeBytes))
            {
                // Uses freeBytesAvailable rather than totalFreeBytes, so used below is total minus
                // that figure.
                sumFree += freeBytesAvailable;
                sumTotal += totalBytes;
            }

            DiskStorageProgressBar.Maximum = sumTotal;
            // Scaled by 0.93, so a full disk fills 93% of Maximum; the subtraction is done in
            // ulong before the multiply.
            DiskStorageProgressBar.Value = (sumTotal - sumFree) * 0.93;

            // Total and used are truncated separately, so available can differ from truncated free
            // space by one: 10.2 total and 5.9 used give 10 - 5 = 5 although 4.3 GB is free.
            ulong totalDiskGB = sumTotal / BytesPerGB;
            ulong usedDiskGB = (sumTotal - sumFree) / BytesPerGB;
            StorageTotal.Text = totalDiskGB.ToString() + App.g_strGB;
            StorageUsedTBK.Text = App.g_strUsed + " " + usedDiskGB.ToString() + App.g_strGB;
            AvaliableStorageTBK2.Text = App.g_strGB;
            AvaliableStorageTBK.Text = (totalDiskGB - usedDiskGB).ToString() + " ";

            WinUtility.MEMORYSTATUSEX memoryStatus = new WinUtility.MEMORYSTATUSEX();
            // If this query fails the whole memory block is skipped and the previous memory
            // figures stay on screen.
            if (WinUtility.GlobalMemoryStatusEx(memoryStatus))
            {
                // Rounds to one decimal: 17,045,651,456 bytes is 15.875 GiB, times 10 is 158.75,
                // rounded to 159, shown as 15.9.
                double totalMemoryGB = Math.Round(memoryStatus.ullTotalPhys / 1024d / 1024d / 1024d * 10d) / 10d;
                MemoryTotal.Text = totalMemoryGB.ToString() + App.g_strGB;
                DiskMemoryProgressBar.Maximum = memoryStatus.ullTotalPhys;

                // Used memory is estimated from dwMemoryLoad, a whole percentage: at load 50 the
                // same total gives 8,522,825,728 bytes, which rounds to 7.9 GB, leaving 15.9 - 7.9
                // shown as available.
                double usedMemory = memoryStatus.ullTotalPhys * memoryStatus.dwMemoryLoad / 100UL;
                DiskMemoryProgressBar.Value = usedMemory * 0.93;

                double usedMemoryGB = Math.Round(usedMemory / 1024d / 1024d / 1024d * 10d) / 10d;
                MemoryUsedTBK.Text = App.g_strUsed + " " + usedMemoryGB.ToString() + App.g_strGB;
                AvaliableMemoryTBK.Text = (totalMemoryGB - usedMemoryGB).ToString() + " ";
                AvaliableMemoryTBK2.Text = App.g_strGB;
            }
        }
    }
}
