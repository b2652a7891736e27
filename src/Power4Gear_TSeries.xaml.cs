/*
 * Shows a power-saving toggle, a standby time read from an INI file, and a battery icon, and keeps
 * them in sync with files that other programs write. Showing the root window starts a 500 ms
 * timer. Its tick redraws the battery icon and starts a background worker, which probes the
 * registry, reads P4GUI.INI and InsOnWMIResult.ini, and registers file watchers. The UI is then
 * filled in on completion. Watcher events restart short debounce timers that reread the files. A
 * user toggle activates one of two power scheme GUIDs through PowerSchemeRepository.
 * UpdatePowerScheme disables the toggle, and a one-second timer later re-enables it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using BRIVERIAPowerScheme.Domain;

using System.Text;

//20161206 [P4G UI issue,update image while IsEnabled==false ] S
namespace TaichiHome.Controls
{
    /// <summary>
    /// Interaction logic for Power4Gear_TSeries.xaml
    /// </summary>
    public partial class Power4Gear_TSeries : UserControl
    {
        /// <summary>
        /// Shared scratch value. SetThickNess overwrites it, and the caller then assigns it to a
        /// Margin. Thickness is a struct, so each assignment copies the current values and later
        /// SetThickNess calls do not change margins already set.
        /// </summary>
        private static Thickness _thickness = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Re-entry guard shared by every instance. _DelayInstantON_OnChange_Tick clears it while
        /// it rereads the file and restores it afterwards, so a nested tick skips the work.
        /// </summary>
        static private bool bUpdateStandTime = true;
        /// <summary>
        /// Same guard pattern as bUpdateStandTime, used by _DelayP4Gear_OnChange_Tick around
        /// GetActivePowerScheme.
        /// </summary>
        static private bool bUpdateP4G = true;
        /// <summary>
        /// One-shot 500 ms timer, restarted whenever the root window is shown. Its tick starts the
        /// background refresh.
        /// </summary>
        private DispatcherTimer _UpdateValueTimer;
        /// <summary>
        /// Created only when IsInstantOnInstalled returns true and null otherwise.
        /// RegisterFileSystemWatcher checks for that null before it watches the InstantOn file.
        /// </summary>
        private DispatcherTimer _DelayInstantON_OnChange;
        private DispatcherTimer _DelayP4Gear_OnChange;
        /// <summary>
        /// Re-enables the toggle one second after UpdatePowerScheme disabled it. OnChanged_P4G
        /// stops it so that a pending re-enable does not fire while a fresh reread is queued.
        /// </summary>
        private DispatcherTimer _DelayCheckUIEnable;
        /// <summary>
        /// Runs the registry and file probing off the UI thread. Its results come back through
        /// P4GBackgroundResult.
        /// </summary>
        private BackgroundWorker _background;
        private FileSystemWatcher watcher;
        private FileSystemWatcher watcher_p4g;
        /// <summary>
        /// Filled from the registry Path value by IsP4GInstalled and
        /// CheckFunctionInstallAndUpdateWindow. "NotFound" means the value was missing.
        /// </summary>
        private string _strP4GPath = "";
        private string _strInstantOnPath = "";
        /// <summary>
        /// Activated by SetPowerScheme when Power4GearON is true. _power4GearHighPerformanceGuid
        /// below is used when it is false.
        /// </summary>
        private string _power4GearBatterySavingGuid = "df011ed9-9131-49b9-8090-46963cfb65ce";
        private string _power4GearHighPerformanceGuid = "512a6ac6-efc1-4441-85c9-cccf29b69cd2";
        /// <summary>
        /// Root folder for both P4GUI.INI and InsOnWMIResult.ini, resolved once per instance.
        /// </summary>
        private string _applicationDataFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

        public Power4Gear_TSeries()
        {
            // InitializeComponent must run before SetUIScale and the subscriptions, because they
            // touch named XAML elements such as ModeStatus and Power4GearStatusCTRL.
            InitializeComponent();
            SetUIScale();
            // The toggle's change event drives SetPowerScheme, and its ON-change event drives
            // SetImage. The root window events restart the refresh timer, redraw the battery, or
            // rescale.
            Power4GearStatusCTRL.Power4GearChangeEvent += Power4GearStatusCTRL_Power4GearChangeEvent;
            StaticTools.RootWindow.RootWindowInitializedShow += RootWindow_InitializedShow;
            StaticTools.RootWindow.IsVisibleChanged += RootWindow_IsVisibleChanged;
            StaticTools.RootWindow.BatteryChangeEvent += RootWindow_BatteryChangeEvent;
            Power4GearStatusCTRL.Power4GearONChangeEvent += Power4GearStatusCTRL_Power4GearONChangeEvent;
            StaticTools.RootWindow.PowerSchemeChangeEvent += RootWindow_PowerSchemeChangeEvent;
            StaticTools.RootWindow.P4GInternetChangeEvent += RootWindow_P4GInternetChangeEvent;

            this.MouseLeftButtonUp += new MouseButtonEventHandler(Power4Gear_MouseLeftButtonUp);
            StaticTools.RootWindow.ResolutionChangeEvent += RootWindow_ResolutionChangeEvent;

            // Every DispatcherTimer here is created stopped. Each one is started only by an event,
            // and each tick stops its own timer first, so they behave as one-shot delays.
            _UpdateValueTimer = new DispatcherTimer();
            _UpdateValueTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _UpdateValueTimer.Tick += _UpdateValueTimer_Tick;
            _UpdateValueTimer.Stop();

            // Without InstantOn, the standby labels are hidden and _DelayInstantON_OnChange stays
            // null. The null is what later keeps the InstantOn watcher from being registered.
            if (!IsInstantOnInstalled())
            {
                StandTBK.Visibility = Visibility.Collapsed;
                StandResultTBK.Visibility = Visibility.Collapsed;
            }
            else
            {
                _DelayInstantON_OnChange = new DispatcherTimer();
                _DelayInstantON_OnChange.Interval = new TimeSpan(0, 0, 0, 0, 500);
                _DelayInstantON_OnChange.Tick += _DelayInstantON_OnChange_Tick;
                _DelayInstantON_OnChange.Stop();
            }
            _DelayCheckUIEnable = new DispatcherTimer();
            _DelayCheckUIEnable.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            _DelayCheckUIEnable.Tick += _DelayCheckUIEnable_Tick;
            _DelayCheckUIEnable.Stop();


            // Always created, unlike the InstantOn timer, so OnChanged_P4G can use it without a
            // null check.
            _DelayP4Gear_OnChange = new DispatcherTimer();
            _DelayP4Gear_OnChange.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _DelayP4Gear_OnChange.Tick += _DelayP4Gear_OnChange_Tick;
            _DelayP4Gear_OnChange.Stop();

            _background = new BackgroundWorker();
            _background.WorkerReportsProgress = true;
            _background.WorkerSupportsCancellation = true;
            _background.DoWork += background_DoWork;
            _background.RunWorkerCompleted += background_RunWorkerCompleted;
        }

        private void _DelayCheckUIEnable_Tick(object sender, EventArgs e)
        {
            // Stops itself first so the re-enable runs once per Start. In a non-administrator
            // process the toggle stays disabled, as UpdatePowerScheme left it.
            _DelayCheckUIEnable.Stop();
            if (StaticTools.bAdministratorProcess)
            {
                Power4GearStatusCTRL.IsEnabled = true;
                this.mainGridRow0.Opacity = App.EnabledOpacity;
                this.mainGridRow1.Opacity = App.EnabledOpacity;
            }
        }

        private void RootWindow_PowerSchemeChangeEvent()
        {
        }

        void background_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, so it touches no UI element. Everything the UI needs goes
            // into p4gResult for background_RunWorkerCompleted.
            P4GBackgroundResult p4gResult = new P4GBackgroundResult();
            bool isSupportScenarioPowerSaving = false;
            bool isP4GInstalled = false;

            // The registry probe only runs in an administrator process. Otherwise isP4GInstalled
            // stays false, and completion disables the toggle and shows it as off.
            if (StaticTools.bAdministratorProcess)
            {
                isP4GInstalled = IsP4GInstalled();
            }
            bool isPowerSavingScheme = false;
            if (isP4GInstalled)
            {
                // The P4G watcher is set up before the mode is read, so a write that lands right
                // after the read still triggers a reread.
                RegisterFileSystemWatcher_P4G();

                isSupportScenarioPowerSaving = IsSupportScenarioPowerSaving();

                isPowerSavingScheme = GetPowerScheme();
            }

            // Read whether or not P4G is installed, because the standby time comes from the
            // InstantOn file.
            string strStandByTime = GetStandByTime();

            // This runs on every background pass; each call disposes the previous watcher before
            // it creates a new one.
            RegisterFileSystemWatcher();

            p4gResult.bIsP4GInstalled = isP4GInstalled;
            p4gResult.bIsSupportScenarioPowerSaving = isSupportScenarioPowerSaving;
            p4gResult.bIsPowerSavingScheme = isPowerSavingScheme;
            p4gResult.strStandByTime = strStandByTime;
            e.Result = p4gResult;
        }

        void background_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On an error or cancellation, e.Result is not read and the controls keep whatever
            // state they had before this pass.
            if (e.Error != null || e.Cancelled) return;

            P4GBackgroundResult p4gResult = e.Result as P4GBackgroundResult;
            if (p4gResult.bIsP4GInstalled)
            {
                mainGridRow1.Opacity = App.EnabledOpacity;
                Power4GearStatusCTRL.IsEnabled = true;
                // The label depends on the ScenarioPowerSavingState flag in P4GUI.INI, while the
                // toggle position comes from the mode key.
                if (p4gResult.bIsSupportScenarioPowerSaving)
                {
                    power4GearTBK.Text = App.g_strScenarioPowerSaving;
                }
                else
                {
                    power4GearTBK.Text = App.g_strPowerSaving;
                }
                Power4GearStatusCTRL.Power4GearON = p4gResult.bIsPowerSavingScheme;
            }
            else
            {
                mainGridRow1.Opacity = App.DisabledOpacity;
                Power4GearStatusCTRL.IsEnabled = false;
                power4GearTBK.Text = App.g_strPowerSaving;
                Power4GearStatusCTRL.Power4GearON = false;
            }
            // An empty string here means the InstantOn file or folder was missing when the worker
            // ran.
            StandResultTBK.Text = p4gResult.strStandByTime;
        }

        private bool IsP4GInstalled()
        {
            bool isP4GInstalled = false;
            try
            {
                RegistryKey RK;
                // On a 64-bit OS the 64-bit registry view is opened explicitly. A 32-bit process
                // therefore reads the native key rather than the redirected one.
                if (Environment.Is64BitOperatingSystem)
                {
                    RegistryKey localMachineX64View = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    RK = localMachineX64View.OpenSubKey(@"SOFTWARE\BRIVERIA\P4GHybrid");
                }
                else
                {
                    RegistryKey localMachine = Registry.LocalMachine;
                    RK = localMachine.OpenSubKey(@"SOFTWARE\BRIVERIA\P4GHybrid");
                }
                if (RK != null)
                {
                    this._strP4GPath = RK.GetValue("Path", "NotFound").ToString();
                    // Installed means the key exists, its Path value is present, and that path
                    // names an existing file. Any exception on the way leaves the result false.
                    if (this._strP4GPath != "NotFound" && File.Exists(this._strP4GPath))
                    {
                        isP4GInstalled = true;
                    }
                    RK.Close();
                }
            }
            catch (Exception)
            {
            }
            return isP4GInstalled;
        }

        private bool IsInstantOnInstalled()
        {
            bool isInstantOnInstalled = false;
            try
            {
                RegistryKey localMachine = Registry.LocalMachine;
                RegistryKey RK;
                // On a 64-bit OS this reads the Wow6432Node branch, which is the 32-bit registry
                // location. Unlike IsP4GInstalled, only the Path value has to exist; the file is
                // not checked.
                if (Environment.Is64BitOperatingSystem)
                {
                    RK = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\BRIVERIA\InstantOn");
                }
                else
                {
                    RK = localMachine.OpenSubKey(@"SOFTWARE\BRIVERIA\InstantOn");
                }
                if (RK != null)
                {
                    this._strInstantOnPath = RK.GetValue("Path", "NotFound").ToString();
                    if (this._strInstantOnPath != "NotFound")
                    {
                        isInstantOnInstalled = true;
                    }
                    RK.Close();
                }
            }
            catch (Exception)
            {
            }
            return isInstantOnInstalled;
        }

        private string GetStandByTime()
        {
            // Two-phase scan. Until status is set, a line containing SWITCHMODE opens the section,
            // and the next line containing STATUS gives the text after its first '='. After that,
            // a line containing STANDBY opens the second section, and status "1" takes the DS3TIME
            // value while status "2" takes MODE2TIME.
            string strStandByTime = string.Empty;
            string strInstantOnPath = this._applicationDataFolderPath + @"\ASUS\InstantOn";
            if (System.IO.Directory.Exists(strInstantOnPath))
            {
                string strFilePath = strInstantOnPath + @"\InsOnWMIResult.ini";
                if (System.IO.File.Exists(strFilePath))
                {
                    FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    StreamReader sr = new StreamReader(fs);
                    string strLine = sr.ReadLine();
                    bool IsSwitchModeBegin = false;
                    bool IsStandByBegin = false;
                    string status = null;
                    // The scan also ends at the first empty line, not only at end of file, so a
                    // blank line between sections stops it before the standby value is reached.
                    while (!string.IsNullOrEmpty(strLine))
                    {
                        if (string.IsNullOrEmpty(status))
                        {
                            if (strLine.ToUpperInvariant().Contains("SWITCHMODE"))
                            {
                                IsSwitchModeBegin = true;
                            }

                            if (IsSwitchModeBegin && strLine.ToUpperInvariant().Contains("STATUS"))
                            {
                                // Key matching is case-insensitive through ToUpperInvariant, but
                                // values are compared exactly. "Status=2" gives "2", whereas
                                // "Status= 2" gives " 2", which matches neither branch and leaves
                                // the time empty.
                                string[] strArrary = strLine.Split(new char[] { '=' });
                                if (strArrary.Length >= 2)
                                {
                                    status = strArrary[1];
                                }
                            }
                        }
                        else
                        {
                            if (strLine.ToUpperInvariant().Contains("STANDBY"))
                            {
                                IsStandByBegin = true;
                            }
                            if (IsStandByBegin)
                            {
                                // Example trace: the lines "[SwitchMode]", "Status=2", "[StandBy]"
                                // and "Mode2Time=3600" set status to "2" and return "3600" to
                                // DateTimeStrParser.
                                if ((status == "1" && strLine.ToUpperInvariant().Contains("DS3TIME")) || (status == "2" && strLine.ToUpperInvariant().Contains("MODE2TIME")))
                                {
                                    string[] strArrary = strLine.Split(new char[] { '=' });
                                    if (strArrary.Length >= 2)
                                    {
                                        strStandByTime = strArrary[1];
                                        break;
                                    }
                                }
                            }
                        }

                        strLine = sr.ReadLine();
                    }
                    fs.Close();
                    sr.Close();
                    DateTimeStrParser parser = new DateTimeStrParser(strStandByTime);
                    // When the file exists, the text always goes through DateTimeStrParser, even
                    // if no matching line was found. When it is missing, the raw empty string is
                    // returned unparsed.
                    return parser.OutputStr;
                }
            }
            return strStandByTime;
        }

        /// <summary>
        /// Reads the mode key of the [P4G] section through GetPrivateProfileString, with a
        /// 64-character buffer and "fail" as the default. Only an exact "BATTERYSAVING" returns
        /// true; a missing file, "fail" or any other text gives false.
        /// </summary>
        private bool GetPowerScheme()
        {
            bool bPowerSavingScheme = false;
            //20141230 No UI fleciker S

            string strP4GUI_INI = this._applicationDataFolderPath + @"\ASUS\P4G\P4GUI.INI";
            if (System.IO.File.Exists(strP4GUI_INI))
            {
                StringBuilder sb = new StringBuilder(64);
                Win32Api.GetPrivateProfileString("P4G", "mode", "fail", sb, 64, strP4GUI_INI);
                if (sb.ToString() == "BATTERYSAVING")
                {
                    bPowerSavingScheme = true;
                }
                else if (sb.ToString() == "HIGHPERFORMANCE")
                {
                    bPowerSavingScheme = false;
                }
            }
            //20141230 No UI fleciker E
            return bPowerSavingScheme;
        }

        private void _DelayP4Gear_OnChange_Tick(object sender, EventArgs e)
        {
            // Stops itself so that each burst of watcher events runs one reread. If
            // GetActivePowerScheme throws, the timer is started again to retry 500 ms later.
            DispatcherTimer aTimer = (sender as DispatcherTimer);
            aTimer.Stop();
            if (bUpdateP4G)
            {
                bUpdateP4G = false;
                try
                {
                    GetActivePowerScheme();
                }
                catch (Exception)
                {
                    aTimer.Start();
                }
                bUpdateP4G = true;
            }
            // Runs whether or not the guarded block ran, so the toggle and both rows are enabled
            // as soon as the reread finishes.
            Power4GearStatusCTRL.IsEnabled = true;
            this.mainGridRow0.Opacity = App.EnabledOpacity;
            this.mainGridRow1.Opacity = App.EnabledOpacity;
        }

        private void _DelayInstantON_OnChange_Tick(object src, EventArgs e)
        {
            // Rereads the standby time and then reapplies the scheme that matches the toggle's
            // current state. On an exception the timer is restarted for another try.
            DispatcherTimer aTimer = (DispatcherTimer)src;
            aTimer.Stop();
            if (bUpdateStandTime)
            {
                bUpdateStandTime = false;
                try
                {
                    UpdateStandTime();
                    SetPowerScheme();
                }
                catch (Exception)
                {
                    aTimer.Start();
                }
                bUpdateStandTime = true;
            }
        }

        private void _UpdateValueTimer_Tick(object sender, EventArgs e)
        {
            // Stops itself, redraws the battery, and then starts the worker only if it is idle.
            // The toggle is disabled until background_RunWorkerCompleted sets its final state.
            DispatcherTimer aTimer = (DispatcherTimer)sender;
            aTimer.Stop();

            RootWindow_BatteryChangeEvent();

            if (_background == null) return;
            if (!_background.IsBusy)
            {
                Power4GearStatusCTRL.IsEnabled = false;
                _background.RunWorkerAsync();
            }
        }

        private void SetThickNess(double left, double top, double right, double bottom)
        {
            // Mutates the shared static _thickness. Callers must assign it to a Margin right after
            // the call and before the next SetThickNess.
            _thickness.Left = left;
            _thickness.Top = top;
            _thickness.Right = right;
            _thickness.Bottom = bottom;
        }

        private void SetUIScale()
        {
            // Sizes are base values scaled by the screen ratios. For example, with PercentWidth
            // 1.5 the font becomes 20 × 1.5 = 30 and the icon width becomes 58 × 1.5 = 87.
            ModeStatus.FontSize = 20 * StaticTools.PercentWidth;
            Performance.Width = 58 * StaticTools.PercentWidth;
            Performance.Height = 58 * StaticTools.PercentHeight;
            Powersaving.Width = 58 * StaticTools.PercentWidth;
            Powersaving.Height = 58 * StaticTools.PercentHeight;
            StandTBK.FontSize = 20 * StaticTools.PercentWidth;
            StandResultTBK.FontSize = 20 * StaticTools.PercentWidth;
            /*Battery start*/
            SetThickNess(0, 0, 8 * StaticTools.PercentWidth, 0);
            batteryStatusImage.Margin = _thickness;

            SetThickNess(0, 0, 35.7 * StaticTools.PercentWidth, 42.85 * StaticTools.PercentHeight);
            stackPanelBattery.Margin = _thickness;

            // batteryStatusImage.Margin is assigned a second time here, and this value of 11.43 ×
            // PercentWidth on the right is the one that stays.
            SetThickNess(0, 0, 11.43 * StaticTools.PercentWidth, 0);
            batteryStatusImage.Margin = _thickness;

            SetThickNess(42.85 * StaticTools.PercentWidth, 0, 0, 42.85 * StaticTools.PercentHeight);
            ItemTitle.Margin = _thickness;
            /*Battery end*/
            if (App.strCurLanguage.Contains("es-ES"))//Spanish
            {
            }
            else if (App.strCurLanguage.Contains("pt-PT"))//Portuguese
            {
            }
            else if (App.strCurLanguage.Contains("it-IT"))//Italian
            {
            }
            // Lets the toggle redraw its images after the surrounding sizes change.
            Power4GearStatusCTRL.UpdateImage();
        }

        void RootWindow_ResolutionChangeEvent()
        {
            // Called on resolution changes, so StaticTools.PercentWidth and PercentHeight are
            // reread and every size is recomputed.
            SetUIScale();
        }

        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        public void RegisterFileSystemWatcher()
        {
            string file_name = this._applicationDataFolderPath + @"\ASUS\InstantOn\InsOnWMIResult.ini";
            // If the file does not exist yet, or InstantOn is not installed, no watcher is created,
            // and nothing reacts to the file until the next background pass.
            if (!System.IO.File.Exists(file_name) || _DelayInstantON_OnChange == null) return;
            // Disposes any earlier watcher first, so repeated background passes leave a single
            // live watcher on the file.
            UnRegisterFileSystemWatcher();
            watcher = new FileSystemWatcher();
            watcher.Path = this._applicationDataFolderPath + @"\ASUS\InstantOn";
            // Only LastWrite changes to this one file raise Changed, and the handler just restarts
            // the debounce timer.
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Filter = "InsOnWMIResult.ini";
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.EnableRaisingEvents = true;
        }

        public void UnRegisterFileSystemWatcher()
        {
            if (watcher != null)
            {
                // After Dispose the watcher raises no more events. Setting the field to null lets
                // the next register call start fresh.
                watcher.Dispose();
                watcher = null;
            }
        }

        /// <summary>
        /// Stop and then Start restarts the 500 ms interval, so a burst of writes leads to a single
        /// refresh. _DelayInstantON_OnChange is created only when InstantOn is installed, and the
        /// watcher is registered only then.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            _DelayInstantON_OnChange.Stop();
            _DelayInstantON_OnChange.Start();
        }

        /*P4G Start*/
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        public void RegisterFileSystemWatcher_P4G()
        {
            string file_name = this._applicationDataFolderPath + @"\ASUS\P4G\P4GUI.INI";
            // P4GUI.INI must already exist; otherwise there is no watcher until a later background
            // pass finds the file.
            if (!System.IO.File.Exists(file_name)) return;
            // Same replace-then-create order as RegisterFileSystemWatcher, so only one P4G watcher
            // is alive at a time.
            UnRegisterFileSystemWatcher_P4G();
            watcher_p4g = new FileSystemWatcher();
            watcher_p4g.Path = this._applicationDataFolderPath + @"\ASUS\P4G";
            watcher_p4g.NotifyFilter = NotifyFilters.LastWrite;
            watcher_p4g.Filter = "P4GUI.INI";
            watcher_p4g.Changed += new FileSystemEventHandler(OnChanged_P4G);
            watcher_p4g.EnableRaisingEvents = true;
        }

        public void UnRegisterFileSystemWatcher_P4G()
        {
            if (watcher_p4g != null)
            {
                watcher_p4g.Dispose();
                watcher_p4g = null;
            }
        }

        private void OnChanged_P4G(object source, FileSystemEventArgs e)
        {
            // Cancels a pending re-enable from _DelayCheckUIEnable and restarts the 500 ms
            // debounce, so a burst of writes causes one reread.
            _DelayCheckUIEnable.Stop();
            _DelayP4Gear_OnChange.Stop();
            _DelayP4Gear_OnChange.Start();
        }
        /*P4G End*/

        private void CheckFunctionInstallAndUpdateWindow()
        {
            // Synchronous version of the install check. It opens the default registry view rather
            // than the explicit 64-bit one, and it treats a non-administrator process as not
            // installed. It ends with UpdateStandTime.
            bool bFunctionInstalled = false;
            try
            {
                RegistryKey localMachine = Registry.LocalMachine;
                RegistryKey RK = localMachine.OpenSubKey(@"SOFTWARE\BRIVERIA\P4GHybrid");
                if (RK != null)
                {
                    this._strP4GPath = RK.GetValue("Path", "NotFound").ToString();
                    if (this._strP4GPath != "NotFound" && File.Exists(this._strP4GPath))
                    {
                        bFunctionInstalled = true;
                    }
                    RK.Close();
                }
            }
            catch (Exception)
            {
            }
            if (!StaticTools.bAdministratorProcess)
            {
                bFunctionInstalled = false;
            }
            if (bFunctionInstalled)
            {
                this.mainGridRow1.Opacity = App.EnabledOpacity;
                Power4GearStatusCTRL.IsEnabled = true;
                GetActivePowerScheme();
                if (IsSupportScenarioPowerSaving())
                {
                    power4GearTBK.Text = App.g_strScenarioPowerSaving;
                }
                else
                {
                    power4GearTBK.Text = App.g_strPowerSaving;
                }
            }
            else
            {
                this.mainGridRow1.Opacity = App.DisabledOpacity;
                Power4GearStatusCTRL.IsEnabled = false;
                power4GearTBK.Text = App.g_strPowerSaving; 
            }
            UpdateStandTime();
        }

        private void RootWindow_InitializedShow()
        {
            // Stop followed by Start restarts the full 500 ms, so repeated show events produce a
            // single refresh.
            _UpdateValueTimer.Stop();
            _UpdateValueTimer.Start();
        }

        private void RootWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (StaticTools.RootWindow.IsVisible)
            {
                _UpdateValueTimer.Stop();
                _UpdateValueTimer.Start();
            }
            else
            {
                // While hidden, both watchers are disposed so file writes trigger nothing. The
                // background pass started on the next show recreates them.
                UnRegisterFileSystemWatcher();
                UnRegisterFileSystemWatcher_P4G();
            }
        }

        private void Power4Gear_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The toggle does not see mouse-up or leave events outside itself, so this control
            // forwards them to it.
            Power4GearStatusCTRL.ParentLostMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Power4GearStatusCTRL.ParentOnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Power4GearStatusCTRL.ParentLostMouse();
        }

        private void RootWindow_P4GInternetChangeEvent()
        {
            // An InternetChange event from the root window only rereads the standby time; the
            // power scheme state is left alone.
            UpdateStandTime();
        }

        private void UpdateStandTime()
        {
            // Same two-phase scan as GetStandByTime, but the result goes straight into
            // StandResultTBK. A missing folder or file clears the text.
            string strInstantOnPath = this._applicationDataFolderPath + @"\ASUS\InstantOn";
            if (System.IO.Directory.Exists(strInstantOnPath))
            {
                string strFilePath = strInstantOnPath + @"\InsOnWMIResult.ini";
                if (System.IO.File.Exists(strFilePath))
                {
                    FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    StreamReader sr = new StreamReader(fs);
                    string strLine = sr.ReadLine();
                    bool IsSwitchModeBegin = false;
                    bool IsStandByBegin = false;
                    string status = null, strStandByTime = null;
                    while (!string.IsNullOrEmpty(strLine))
                    {
                        if (string.IsNullOrEmpty(status))
                        {
                            if (strLine.ToUpperInvariant().Contains("SWITCHMODE"))
                            {
                                IsSwitchModeBegin = true;
                            }

                            if (IsSwitchModeBegin && strLine.ToUpperInvariant().Contains("STATUS"))
                            {
                                string[] strArrary = strLine.Split(new char[] { '=' });
                                if (strArrary.Length >= 2)
                                {
                                    status = strArrary[1];
                                }
                            }
                        }
                        else
                        {
                            if (strLine.ToUpperInvariant().Contains("STANDBY"))
                            {
                                IsStandByBegin = true;
                            }
                            if (IsStandByBegin)
                            {
                                if ((status == "1" && strLine.ToUpperInvariant().Contains("DS3TIME")) || (status == "2" && strLine.ToUpperInvariant().Contains("MODE2TIME")))
                                {
                                    string[] strArrary = strLine.Split(new char[] { '=' });
                                    if (strArrary.Length >= 2)
                                    {
                                        strStandByTime = strArrary[1];
                                        break;
                                    }
                                }
                            }
                        }

                        strLine = sr.ReadLine();
                    }
                    fs.Close();
                    sr.Close();
                    // strStandByTime stays null when no matching line is found, and
                    // DateTimeStrParser receives that null.
                    DateTimeStrParser parser = new DateTimeStrParser(strStandByTime);
                    // Dispatcher.Invoke marshals the text update to the UI thread, so this method
                    // can also run from a context other than the UI thread.
                    StandResultTBK.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { StandResultTBK.Text = parser.OutputStr; }));
                    return;
                }
                StandResultTBK.Text = string.Empty;
                return;
            }
            StandResultTBK.Text = string.Empty;
        }

        private void Power4GearStatusCTRL_Power4GearChangeEvent()
        {
            // A user toggle applies the scheme that matches the new Power4GearON value.
            SetPowerScheme();
        }

        private void Power4GearStatusCTRL_Power4GearONChangeEvent()
        {
            // Keeps the mode text and the two icons in step with the toggle state.
            SetImage();
        }

        private void SetPowerScheme()
        {
            // Picks the battery-saving GUID when the toggle is on and the high-performance GUID
            // otherwise. If SetActiveWithGUID returns false, the method returns and leaves the UI
            // untouched.
            PowerSchemeRepository psRepo = new PowerSchemeRepository();
            if (Power4GearStatusCTRL.Power4GearON)
            {
                if (!(psRepo.SetActiveWithGUID(_power4GearBatterySavingGuid)))
                {
                    return;
                }
            }
            else
            {
                if (!(psRepo.SetActiveWithGUID(_power4GearHighPerformanceGuid)))
                {
                    return;
                }
            }
            // On success the toggle is disabled for about one second through UpdatePowerScheme and
            // _DelayCheckUIEnable.
            UpdatePowerScheme(Power4GearStatusCTRL.Power4GearON);
        }

        private void SetImage()
        {
            // The on state chooses between two labels based on the ScenarioPowerSavingState flag;
            // the off state always shows the performance label. FindResource throws if a key is
            // missing from the resources.
            if (Power4GearStatusCTRL.Power4GearON)
            {
                if (IsSupportScenarioPowerSaving())
                {
                    ModeStatus.Text = App.TSeries_g_strScenarioPowerSaving;
                }
                else
                {
                    ModeStatus.Text = App.TSeries_g_strPowerSaving;
                }
                Performance.Source = this.FindResource("PerformanceModeOff") as System.Windows.Media.Imaging.BitmapImage;
                Powersaving.Source = this.FindResource("PowersavingModeOn") as System.Windows.Media.Imaging.BitmapImage;
            }
            else
            {
                ModeStatus.Text = App.TSeries_g_strPerformance;
                Performance.Source = this.FindResource("PerformanceModeOn") as System.Windows.Media.Imaging.BitmapImage;
                Powersaving.Source = this.FindResource("PowersavingModeOff") as System.Windows.Media.Imaging.BitmapImage;
            }
        }

        private void GetActivePowerScheme()
        {
            // Any result other than an exact BATTERYSAVING, including a missing INI file, ends
            // with the toggle set to off through UpdatePowerScheme.
            bool bPowerSavingScheme = false;
            string strP4GUI_INI = this._applicationDataFolderPath + @"\ASUS\P4G\P4GUI.INI";
            if (System.IO.File.Exists(strP4GUI_INI))
            {
                StringBuilder sb = new StringBuilder(64);
                Win32Api.GetPrivateProfileString("P4G", "mode", "fail", sb, 64, strP4GUI_INI);
                if (sb.ToString() == "BATTERYSAVING")
                {
                    bPowerSavingScheme = true;
                    UpdatePowerScheme(bPowerSavingScheme);

                }
                else if (sb.ToString() == "HIGHPERFORMANCE")
                {
                    bPowerSavingScheme = false;
                    UpdatePowerScheme(bPowerSavingScheme);
                }
            }
            UpdatePowerScheme(bPowerSavingScheme);
        }

        private void UpdatePowerScheme(bool bPowerSaving)
        {
            // Disables the toggle and dims both rows, then starts the one-second timer that undoes
            // this in an administrator process.
            Power4GearStatusCTRL.IsEnabled = false;

            this.mainGridRow0.Opacity = App.DisabledOpacity;
            this.mainGridRow1.Opacity = App.DisabledOpacity;
            // The state is set through the toggle's Dispatcher, so the assignment runs on that
            // control's thread.
            Power4GearStatusCTRL.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                Power4GearStatusCTRL.Power4GearON = bPowerSaving;
            }));
            _DelayCheckUIEnable.Start();
        }
        /*P4G END*/

        private void RootWindow_BatteryChangeEvent()
        {
            // AC power always shows the charging icon, whatever the percentage. On battery the
            // bands are 95 and above, 71–94, 51–70, 31–50, 16–30, and everything else. For
            // example, 70 falls in 51_70 and 15 falls in 0_15.
            if (StaticTools.ACPowerMode)
            {
                // SetResourceReference stores a dynamic reference, so the image follows the
                // resource if it is replaced later.
                batteryStatusImage.SetResourceReference(Image.SourceProperty, "batteryStatusImage_charging");
            }
            else
            {
                if (95 <= StaticTools.BatteryRemaining)
                {
                    batteryStatusImage.SetResourceReference(Image.SourceProperty, "batteryStatusImage_95_100");
                }
                else if (71 <= StaticTools.BatteryRemaining && StaticTools.BatteryRemaining < 95)
                {
                    batteryStatusImage.SetResourceReference(Image.SourceProperty, "batteryStatusImage_71_94");
                }
                else if (51 <= StaticTools.BatteryRemaining && StaticTools.BatteryRemaining < 71)
                {
                    batteryStatusImage.SetResourceReference(Image.SourceProperty, "batteryStatusImage_51_70");
                }
                else if (31 <= StaticTools.BatteryRemaining && StaticTools.BatteryRemaining < 51)
                {
                    batteryStatusImage.SetResourceReference(Image.SourceProperty, "batteryStatusImage_31_50");
                }
                else if (16 <= StaticTools.BatteryRemaining && StaticTools.BatteryRemaining < 31)
                {
                    batteryStatusImage.SetResourceReference(Image.SourceProperty, "batteryStatusImage_16_30");
                }
                else
                {
                    batteryStatusImage.SetResourceReference(Image.SourceProperty, "batteryStatusImage_0_15");
                }
            }
            // The percentage text is updated in both cases, including when on AC power.
            BatteryRemainTBX.Text = StaticTools.BatteryRemaining.ToString() + "%";
        }

        private bool IsSupportScenarioPowerSaving()
        {
            // Reads ScenarioPowerSavingState from the [ScenarioControl] section with a
            // 10-character buffer and "fail" as the default. Only an exact lowercase "on" returns
            // true, so "ON" returns false.
            bool bScenarioPowerSaving = false;
            string strP4GUI_INI = this._applicationDataFolderPath + @"\ASUS\P4G\P4GUI.INI";
            if (System.IO.File.Exists(strP4GUI_INI))
            {
                StringBuilder sb = new StringBuilder(10);
                Win32Api.GetPrivateProfileString("ScenarioControl", "ScenarioPowerSavingState", "fail", sb, 10, strP4GUI_INI);
                if (sb.ToString() == "on")
                {
                    bScenarioPowerSaving = true;
                }
            }
            return bScenarioPowerSaving;
        }

        private void StackPanel_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Copies the toggle's IsEnabled into its _scrolling field at mouse down, so a disabled
            // toggle gets false when the press begins.
            Power4GearStatusCTRL._scrolling = Power4GearStatusCTRL.IsEnabled;
        }
    }
}
//20161206 [P4G UI issue,update image while IsEnabled==false ] E
