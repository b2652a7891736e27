namespace TaichiHome {
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Security.Principal;
	using System.Windows;
	using Microsoft.Win32;
	using TaichiHome.Controls;

	public static class StaticTools {
		private const double DesignWidth = 1280;
		private const double DesignHeight = 720;

		public static MainWindow RootWindow;
		public static double PercentWidth = 1;
		public static double PercentHeight = 1;
		public static bool bAdministratorProcess = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
		public static bool ACPowerMode;
		public static int BatteryRemaining;
		public static List<PositionOfTile> listPositionOfTiles = new List<PositionOfTile>();

		public static void UpdateScale() {
			PercentWidth = SystemParameters.PrimaryScreenWidth / DesignWidth;
			PercentHeight = SystemParameters.PrimaryScreenHeight / DesignHeight;
		}

		public static void UpdatePowerStatus() {
			System.Windows.Forms.PowerStatus powerStatus = System.Windows.Forms.SystemInformation.PowerStatus;
			ACPowerMode = powerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online;
			BatteryRemaining = (int)System.Math.Round(powerStatus.BatteryLifePercent * 100);
		}

		public static void RunProcess(string fileName, string arguments) {
			Process.Start(fileName, arguments);
		}

		public static bool IsInstallMetroApp(string appUserModelId) {
			string familyName = appUserModelId.Split('!')[0];
			using(RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Families\" + familyName)) {
				return key != null && key.SubKeyCount > 0;
			}
		}

		public static void RunMetroApp(string appUserModelId) {
			RunProcess("explorer.exe", @"shell:AppsFolder\" + appUserModelId);
		}
	}
}
