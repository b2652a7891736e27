namespace TaichiHome {
	using System.Globalization;
	using System.Windows;

	public partial class App : Application {
		public static double EnabledOpacity = 1.0;
		public static double DisabledOpacity = 0.4;
		public static string strCurLanguage = CultureInfo.CurrentUICulture.Name;
		public static string g_strGB = "GB";
		public static string g_strUsed = "Used";
		public static string g_strPowerSaving = "Power saving";
		public static string g_strScenarioPowerSaving = "Scenario power saving";
		public static string TSeries_g_strPowerSaving = "Power saving mode";
		public static string TSeries_g_strScenarioPowerSaving = "Scenario power saving mode";
		public static string TSeries_g_strPerformance = "Performance mode";
		public double HGap = 20;
		public double VGap = 20;
	}
}
