namespace TaichiHome.Controls
{
    public class P4GBackgroundResult
    {
        public bool bIsP4GInstalled;
        public bool bIsSupportScenarioPowerSaving;
        public bool bIsPowerSavingScheme;
        public string strStandByTime;
    }
}
