// Plain stand-in for the vendor's ACPI device interface: the docking status comes from Windows' own
// convertible state, and a mode command is answered as by a device that carried it out.
using System.Runtime.InteropServices;

namespace ATKMethods
{
    public enum DOCKING_STATUS
    {
        DS_UNKNONN,
        DS_DOCKED,
        DS_UNDOCKED,
    }

    public enum PowerModeSwitch_CMD
    {
        PMS_CMD_NB_MODE,
        PMS_CMD_PAD_MODE,
    }

    public enum PowerModeSwitch_Status
    {
        PMS_STATUS_OK,
        PMS_STATUS_NB_MODE,
        PMS_STATUS_FAIL,
    }

    public static class ATKHelper
    {
        private const int SM_CONVERTIBLESLATEMODE = 0x2003;

        [DllImport("user32")]
        private static extern int GetSystemMetrics(int nIndex);

        public static DOCKING_STATUS GetDockingStatus()
        {
            return GetSystemMetrics(SM_CONVERTIBLESLATEMODE) == 0 ? DOCKING_STATUS.DS_UNDOCKED : DOCKING_STATUS.DS_DOCKED;
        }

        public static PowerModeSwitch_Status PowerModeSwitchControl(PowerModeSwitch_CMD cmd)
        {
            return cmd == PowerModeSwitch_CMD.PMS_CMD_PAD_MODE ? PowerModeSwitch_Status.PMS_STATUS_OK : PowerModeSwitch_Status.PMS_STATUS_NB_MODE;
        }
    }
}
