namespace TaichiHome {
	using System;
	using System.Net.NetworkInformation;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using Microsoft.Win32;
	using TaichiHome.Controls;

	public partial class MainWindow : Window {
		private const int WM_SETTINGCHANGE = 0x001A;

		public delegate void CallUserControlSourceIsInitialized();
		public delegate void ResolutionChangeHandler();

		public event CallUserControlSourceIsInitialized RootWindowInitializedShow;
		public event CallUserControlSourceIsInitialized BatteryChangeEvent;
		public event CallUserControlSourceIsInitialized PowerSchemeChangeEvent;
		public event CallUserControlSourceIsInitialized P4GInternetChangeEvent;
		public event ResolutionChangeHandler ResolutionChangeEvent;
		public event CallUserControlSourceIsInitialized DockingStatusChangeEvent;
		public event CallUserControlSourceIsInitialized ACDCPowerChangeEvent;
		public event CallUserControlSourceIsInitialized RootWindowsCloseEvent;

		public MainWindow() {
			StaticTools.RootWindow = this;
			StaticTools.UpdateScale();
			StaticTools.UpdatePowerStatus();
			InitializeComponent();

			AddTile(new Power4Gear_TSeries(), 400, 270);
			AddTile(new PowerModeSwitch(), 400, 270);
			AddTile(new Storage_TX300CA(), 400, 560);
			AddTile(new Storage_QuickTool(new StorageOperation()), 400, 560);
			AddTile(new SuperNote(), 400, 270);
			secondRowControl.RootMainWindows = this;
			ArrangeTiles();

			SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
			SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
			NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
		}

		private void AddTile(UserControl tile, double width, double height) {
			tile.Tag = new Size(width, height);
			secondRowControl.mainWrapPanel.Children.Add(tile);
		}

		private void ArrangeTiles() {
			foreach(UserControl tile in secondRowControl.mainWrapPanel.Children) {
				tile.Width = ((Size)tile.Tag).Width * StaticTools.PercentWidth;
				tile.Height = ((Size)tile.Tag).Height * StaticTools.PercentHeight;
			}
			secondRowControl.SetHeightOfScrollView(600 * StaticTools.PercentHeight);
			secondRowControl.ArrangeLocationOfAllControls();
		}

		public void SetClose() {
			this.Close();
		}

		protected override void OnSourceInitialized(EventArgs e) {
			base.OnSourceInitialized(e);
			HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
			RootWindowInitializedShow?.Invoke();
		}

		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			RootWindowsCloseEvent?.Invoke();
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
			if(msg == WM_SETTINGCHANGE && lParam != IntPtr.Zero && Marshal.PtrToStringUni(lParam) == "ConvertibleSlateMode") {
				DockingStatusChangeEvent?.Invoke();
			}
			return IntPtr.Zero;
		}

		private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e) {
			if(e.Mode != PowerModes.StatusChange) {
				return;
			}
			Dispatcher.BeginInvoke((Action)(() => {
				bool acPowerMode = StaticTools.ACPowerMode;
				StaticTools.UpdatePowerStatus();
				BatteryChangeEvent?.Invoke();
				if(acPowerMode != StaticTools.ACPowerMode) {
					ACDCPowerChangeEvent?.Invoke();
				}
			}));
		}

		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) {
			Dispatcher.BeginInvoke((Action)(() => {
				StaticTools.UpdateScale();
				ArrangeTiles();
				ResolutionChangeEvent?.Invoke();
			}));
		}

		private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e) {
			Dispatcher.BeginInvoke((Action)(() => P4GInternetChangeEvent?.Invoke()));
		}
	}
}
