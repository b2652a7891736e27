/*
 * Reports touch pad availability by asking the control to load its library; registering events
 * does nothing.
 */
using BRIVERIATouchPadControl;

namespace TaichiHome.ControlsV2
{
    public class TouchPadOperationV2 : ITouchPadOperation
    {
        public void RegisterSpecificEvent(TouchPadV2 sender)
        {
        }

        public bool CheckTouchPadControlAvailibility(TouchPadControl tpControl)
        {
            // Starts true, so a null control counts as available without any library load.
            bool result = true;

            if (tpControl != null)
            {
                result = tpControl.LoadBriveriaTPLibrary();
            }
       
            return result;
        }
    }
}
