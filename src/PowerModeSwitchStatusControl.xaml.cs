/*
 * Implements a draggable on/off slide switch. While the button is held, the thumb follows the
 * pointer; on release, AfterScrolling snaps it to the nearer side and raises
 * PowerModeSwitchChangeEvent only if the value changed. A parent can forward mouse moves and
 * releases, and can set the public _scrolling flag to start a drag. Setting PowerModeSwitchOn in
 * code redraws through UpdateImage without raising the event. Touch capture is held by one device
 * at a time, from touch down to touch up.
 */
#region Using

using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;

#endregion

namespace TaichiHome.Controls
{
    public partial class PowerModeSwitchStatusControl : UserControl
    {

        /// <summary>
        /// The touch device holding capture, or null when none does.
        /// </summary>
        TouchDevice currentDevice;

        /// <summary>
        /// A new touch first releases any earlier capture, so only one device holds it.
        /// </summary>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            ReleaseCurrentDevice();
            CaptureCurrentDevice(e);
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            ReleaseCurrentDevice();
        }

        /// <summary>
        /// While a touch is tracked, a lost capture is taken again for the event's device.
        /// </summary>
        protected override void OnLostTouchCapture(TouchEventArgs e)
        {
            if (currentDevice != null)
              CaptureCurrentDevice(e);
        }

        private void ReleaseCurrentDevice()
        {
            if (currentDevice != null)
            {
                // The field is cleared before release because ReleaseTouchCapture raises
                // LostTouchCapture; with the field still set, OnLostTouchCapture would capture the
                // device again.
                TouchDevice tempDevice = currentDevice;
                currentDevice = null;
                ReleaseTouchCapture(tempDevice);
            }
        }

        private void CaptureCurrentDevice(TouchEventArgs e)
        {
            // The device is stored only if capture succeeded.
            if (CaptureTouch(e.TouchDevice))
              currentDevice = e.TouchDevice;
        }

        public delegate void PowerModeSwitchChangeHandler();

        public event PowerModeSwitchChangeHandler PowerModeSwitchChangeEvent;

        /// <summary>
        /// Registered without metadata, so the default is false; a SetValue call or binding that
        /// goes around the CLR setter skips UpdateImage.
        /// </summary>
        public static DependencyProperty PowerModeSwitchStatusProperty = System.Windows.DependencyProperty.Register("PowerModeSwitchOn", typeof(bool), typeof(PowerModeSwitchStatusControl));

        public bool PowerModeSwitchOn
        {
            get { return (bool)GetValue(PowerModeSwitchStatusProperty); }
            set
            {
                SetValue(PowerModeSwitchStatusProperty, value);
                UpdateImage();
            }
        }

        public PowerModeSwitchStatusControl()
        {
            InitializeComponent();
            this.SwitchButton.MouseMove += ButtonSwitchImage_MouseMove;
            this.SwitchButton.MouseLeftButtonUp += ControlMouseLeftButtonUp;
            this.MouseLeftButtonUp += ControlMouseLeftButtonUp;

            this.MouseLeave += new MouseEventHandler(PowerModeSwitchStatusControl_MouseLeave);
        }

        /// <summary>
        /// Leaving the bounds ends a drag only when the button is up; with it held, the parent
        /// keeps forwarding moves.
        /// </summary>
        void PowerModeSwitchStatusControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            if (p.X < 0 || p.Y < 0 || p.X > this.Width || p.Y > this.Height)
            {
                if (this._scrolling)
                {
                    if (e.LeftButton != MouseButtonState.Pressed)
                    {
                        AfterScrolling();
                    }
                }
            }
        }

        public void ParentLostMouse()
        {
            AfterScrolling();
        }

        public void ParentOnMouseMove(MouseEventArgs e)
        {
            if (_scrolling)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    MoveSwitchBTN(e);
                }
                else
                {
                    AfterScrolling();
                }
            }
        }

        private void ControlMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AfterScrolling();
        }

        /// <summary>
        /// True during a drag; set by thumb moves with the button held or by the parent, and
        /// cleared only by AfterScrolling.
        /// </summary>
        public bool _scrolling = false;


        private void ButtonSwitchImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _scrolling = true;
                MoveSwitchBTN(e);
            }
            else
            {
                AfterScrolling();
            }
        }


        /// <summary>
        /// Centres the thumb on the pointer, clamped to [0, Width − thumb width]; e.g. Width 100,
        /// thumb 40, pointer at 90 gives 70, clamped to 60. The on-colour fills up to the thumb
        /// centre: right margin 100 − (60 + 20) = 20.
        /// </summary>
        private void MoveSwitchBTN(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            // Left alignment makes the left margin position the thumb from the control's left
            // edge.
            SwitchButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            double newPos = p.X - SwitchButton.Width / 2;
            if (newPos < 0)
            {
                newPos = 0;
            }
            else if (newPos > this.Width - SwitchButton.Width)
            {
                newPos = this.Width - SwitchButton.Width;
            }

            this.SwitchButton.Margin = new Thickness(newPos, 0, 0, 0);
            this.SwitchOnUnderColor.Visibility = System.Windows.Visibility.Visible;
            this.SwitchOnUnderColor.Margin = new Thickness(0, 0, this.Width - (newPos + SwitchButton.Width / 2), 0);
        }


        /// <summary>
        /// Snaps off when the left margin is at most half the travel: with Width 100 and thumb 40
        /// the threshold is 30, so margin 30 means off and 31 means on. It does nothing outside a
        /// drag, so repeated calls from leave, up and parent events are harmless.
        /// </summary>
        public void AfterScrolling()
        {
            if (this._scrolling)
            {
                bool emitEvent = false;
                if ((SwitchButton.Margin.Left <= (this.Width - SwitchButton.Width) / 2))
                {
                    if (this.PowerModeSwitchOn)
                    {
                        emitEvent = true;
                    }
                    this.PowerModeSwitchOn = false;
                }
                else
                {
                    if (!this.PowerModeSwitchOn)
                    {
                        emitEvent = true;
                    }
                    this.PowerModeSwitchOn = true;
                }
                // Cleared before the event is raised, so handlers that reset PowerModeSwitchOn see
                // no drag in progress.
                this._scrolling = false;

                if (emitEvent)
                {
                    if (PowerModeSwitchChangeEvent != null)
                    {
                        PowerModeSwitchChangeEvent();
                    }
                }
            }
         }

        /// <summary>
        /// On: thumb at the right with the colour fully shown; off: thumb at the left with the
        /// colour and icon hidden.
        /// </summary>
        public void UpdateImage()
        {
            if (this.PowerModeSwitchOn)
            {
                this.SwitchOnUnderColor.Margin = new Thickness(0);
                this.SwitchOnUnderColor.Visibility = System.Windows.Visibility.Visible;
                this.SwitchOnIcon.Visibility = System.Windows.Visibility.Visible;

                SwitchButton.Margin = new Thickness(this.Width - SwitchButton.Width, 0, 0, 0);
                SwitchButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else
            {
                this.SwitchOnUnderColor.Visibility = System.Windows.Visibility.Hidden;
                this.SwitchOnIcon.Visibility = System.Windows.Visibility.Hidden;

                SwitchButton.Margin = new Thickness(0);
                SwitchButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Unlike a drag, this toggles and raises the event without checking whether anything
        /// changed.
        /// </summary>
        private void FHSwitch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PowerModeSwitchOn = !PowerModeSwitchOn;
            if (PowerModeSwitchChangeEvent != null)
            {
                PowerModeSwitchChangeEvent();
            }
        }

        /// <summary>
        /// Runs synchronously on the dispatcher so the cooldown thread can call it; exceptions are
        /// discarded.
        /// </summary>
        public void EnableControl(bool enable, double newOpacity)
        {
            Action d = delegate
            {
                this.IsEnabled = enable;
                SwitchButton.Opacity = SwitchOnIcon.Opacity = SwitchOnUnderColor.Opacity = newOpacity;
            };
            try
            {
                Dispatcher.Invoke(d);
            }
            catch
            {                
            }
        }

    }
}
