using System.Windows;

namespace TaichiHome.Controls
{
    /// <summary>
    /// The power-saving switch: PowerModeSwitchStatusControl under the names Power4Gear_TSeries uses.
    /// </summary>
    public class Power4GearStatusControl_TSeries : PowerModeSwitchStatusControl
    {
        static Power4GearStatusControl_TSeries()
        {
            PowerModeSwitchStatusProperty.OverrideMetadata(typeof(Power4GearStatusControl_TSeries), new PropertyMetadata(false, OnPower4GearONChanged));
        }

        public event PowerModeSwitchChangeHandler Power4GearONChangeEvent;

        public event PowerModeSwitchChangeHandler Power4GearChangeEvent
        {
            add { PowerModeSwitchChangeEvent += value; }
            remove { PowerModeSwitchChangeEvent -= value; }
        }

        public bool Power4GearON
        {
            get { return PowerModeSwitchOn; }
            set { PowerModeSwitchOn = value; }
        }

        private static void OnPower4GearONChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Power4GearStatusControl_TSeries control = (Power4GearStatusControl_TSeries)d;
            if (control.Power4GearONChangeEvent != null)
            {
                control.Power4GearONChangeEvent();
            }
        }
    }
}
