/*
 * Shows disk and physical-memory usage as two progress bars with total, used and available
 * figures, fetching the numbers from an injected IStorageOperation on a BackgroundWorker. The root
 * window drives refreshes: showing it or changing its visibility restarts a one-second one-shot
 * timer. The timer's tick starts the worker unless it is already running, and the worker's
 * completion handler writes the figures on the UI thread. A resolution change only rescales sizes
 * and margins through SetUIScale, which also adjusts layout for some languages.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TaichiHome.Controls
{
    public partial class Storage_QuickTool : UserControl
    {
        private DispatcherTimer _UpdateValueTimer;
        /// <summary>
        /// Runs the query off the UI thread; controls are written only in
        /// background_RunWorkerCompleted, which runs back on the dispatcher because RunWorkerAsync
        /// is called from the timer tick.
        /// </summary>
        private BackgroundWorker _background;
        private IStorageOperation _storageOperation;

        public Storage_QuickTool(IStorageOperation operation)
        {
            InitializeComponent();
            this._storageOperation = operation;
            // Must follow InitializeComponent, which creates the named elements this sizes.
            SetUIScale();

            // Used as a one-shot delay: created stopped, started by the root-window handlers and
            // stopped by its own tick, so each start gives a single refresh about one second
            // later.
            this._UpdateValueTimer = new DispatcherTimer();
            this._UpdateValueTimer.Interval = TimeSpan.FromMilliseconds(1000);
            this._UpdateValueTimer.Tick += _UpdateValueTimer_Tick;
            this._UpdateValueTimer.Stop();

            this._background = new BackgroundWorker();
            this._background.WorkerReportsProgress = true;
            this._background.WorkerSupportsCancellation = true;
            this._background.DoWork += background_DoWork;
            this._background.RunWorkerCompleted += background_RunWorkerCompleted;

            StaticTools.RootWindow.IsVisibleChanged += RootWindow_IsVisibleChanged;
            StaticTools.RootWindow.RootWindowInitializedShow += new MainWindow.CallUserControlSourceIsInitialized(RootWindow_RootWindowInitializedShow);
            StaticTools.RootWindow.ResolutionChangeEvent += new MainWindow.ResolutionChangeHandler(RootWindow_ResolutionChangeEvent);
        }

        /// <summary>
        /// Runs on a worker thread: the operation fills the AvailableSize passed by ref, which
        /// reaches the completion handler through e.Result; an exception thrown here arrives there
        /// as e.Error.
        /// </summary>
        private void background_DoWork(object sender, DoWorkEventArgs e)
        {
            AvailableSize size = new AvailableSize();
            this._storageOperation.GetAvailableSize(ref size);
            e.Result = size;
        }

        private static bool UsesTwoLineUsedText()
        {
            return App.strCurLanguage.Contains("ko-KR")
                || App.strCurLanguage.Contains("it-IT")
                || App.strCurLanguage.Contains("ar-SA");
        }

        private void background_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed or cancelled query leaves the previous figures on screen until the next
            // timer-driven refresh.
            if (e.Error != null || e.Cancelled)
            {
                return;
            }

            AvailableSize size = e.Result as AvailableSize;
            // For Korean, Italian and Arabic (substring match on the language string) the used
            // label and amount go on separate lines; otherwise one space joins them, e.g. the used
            // label, a space, then "120 GB".
            string usedSeparator = UsesTwoLineUsedText() ? Environment.NewLine : " ";

            DiskStorageProgressBar.Maximum = size.disk_totalDiskSum;
            // Used is scaled by 0.93, so a full disk fills the bar to 93% of Maximum; e.g. 250
            // used of 500 gives Value 232.5, 46.5% filled.
            DiskStorageProgressBar.Value = size.disk_usedDiskSum * 0.93;
            StorageTotal.Text = size.disk_totalDiskGB.ToString() + " " + App.g_strGB;
            StorageUsedTBK.Text = App.g_strUsed + usedSeparator + size.disk_usedDiskGB.ToString() + " " + App.g_strGB;
            AvaliableStorageTBK.Text = size.disk_freeDiskGB.ToString() + " ";

            MemoryTotal.Text = size.mem_totalMemoryGB.ToString() + " " + App.g_strGB;
            DiskMemoryProgressBar.Maximum = size.mem_ullTotalPhys;
            DiskMemoryProgressBar.Value = size.mem_usedMemory * 0.93;
            MemoryUsedTBK.Text = App.g_strUsed + usedSeparator + size.mem_usedMemoryGB.ToString() + " " + App.g_strGB;
            // Available memory is derived as total GB minus used GB rather than read from the
            // result, e.g. 16 total and 6 used shows 10.
            AvaliableMemoryTBK.Text = (size.mem_totalMemoryGB - size.mem_usedMemoryGB).ToString() + " ";
        }

        /// <summary>
        /// Stops the timer so it fires once per start; if the worker is still busy the tick is
        /// dropped and nothing retries until the root window raises another event.
        /// </summary>
        private void _UpdateValueTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
            if (this._background != null && !this._background.IsBusy)
            {
                this._background.RunWorkerAsync();
            }
        }

        private void RootWindow_RootWindowInitializedShow()
        {
            // Stop then Start restarts the one-second countdown, so several events in quick
            // succession lead to one refresh a second after the last.
            this._UpdateValueTimer.Stop();
            this._UpdateValueTimer.Start();
        }

        private void RootWindow_ResolutionChangeEvent()
        {
            SetUIScale();
        }

        private void RootWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this._UpdateValueTimer.Stop();
            this._UpdateValueTimer.Start();
        }

        /// <summary>
        /// Assigns absolute sizes from fixed base values times the window's width and height
        /// percentages, e.g. PercentWidth 1.5 makes StorageTitle 48 instead of 32; since it never
        /// multiplies current values, rerunning it on each resolution change does not compound.
        /// </summary>
        private void SetUIScale()
        {
            double w = StaticTools.PercentWidth;
            double h = StaticTools.PercentHeight;

            imgStorageIcon.Width = 206d * w;
            imgStorageIcon.Height = 150d * h;
            imgStorageIcon.Margin = new Thickness(0d, 56d * h, 0d, 0d);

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

            // Language overrides run last so they replace the defaults above; the chain stops at
            // the first match.
            if (App.strCurLanguage.Contains("es-ES") || App.strCurLanguage.Contains("pt-PT"))
            {
                // Only the storage header is stacked vertically, with StorageTotal given the same
                // 40-unit left indent as titleMargin; the memory header is unchanged.
                stackPanelStorage.Orientation = Orientation.Vertical;
                StorageTotal.Margin = new Thickness(40d * w, 0d, 10d * h, 0d);
            }
            else if (App.strCurLanguage.Contains("it-IT"))
            {
                StorageTitle.FontSize = 26d * w;
                StorageTotal.FontSize = 16d * w;
                MemoryTitle.FontSize = 26d * w;
                MemoryTotal.FontSize = 16d * w;
            }
            else if (App.strCurLanguage.Contains("ru-RU"))
            {
                stackPanelStorage.Orientation = Orientation.Vertical;
                StorageTotal.Margin = new Thickness(40d * w, 0d, 10d * h, 0d);
                StorageTitle.FontSize = 30d * w;
                StorageTotal.FontSize = 18d * w;
                MemoryTitle.FontSize = 30d * w;
                MemoryTotal.FontSize = 18d * w;
            }
        }
    }
}
