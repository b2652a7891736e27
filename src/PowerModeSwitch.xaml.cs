/*
 * Hosts a slide switch that moves the machine between pad and notebook power modes, and keeps its
 * labels, warning icon and enabled look in step with docking status and AC power. Root window
 * events for docking, AC/DC and visibility, along with confirmed user flips of the switch, all
 * lead into UpdatePowerSwitchMode. That method reads docking and AC state on the UI dispatcher and
 * sets the text, opacity and switch position. A user flip goes through ATKHelper, and for pad mode
 * a confirmation dialog first; a cancel or failed command flips the switch back. The static
 * _firstTime flag holds back AC/DC-driven updates and the cooldown until the first update has run,
 * which RootWindow_IsVisibleChanged requests. After each later update on battery while undocked, a
 * background thread disables the switch for two seconds.
 */
#region Using

using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Threading;
using System.Windows.Media.Effects;

#endregion

namespace TaichiHome.Controls
{
    public partial class PowerModeSwitch : UserControl
    {
        /// <summary>
        /// Docking status read by the latest UpdatePowerSwitchMode; the cooldown thread reads it
        /// after its wait to decide whether to re-enable the switch.
        /// </summary>
        private ATKMethods.DOCKING_STATUS _dockingStatus = ATKMethods.DOCKING_STATUS.DS_UNKNONN;
        /// <summary>
        /// Local application-data folder path, resolved once per instance when the field is
        /// initialized.
        /// </summary>
        private string _applicationDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Picks the display state that UpdatePowerSwitchMode applies when undocked on battery:
        /// AUTO also sends the notebook-mode command, while PAD and NB only update the display.
        /// </summary>
        public enum UpdateBatteryUpModeCommand
        {
            UBC_AUTO,
            UBC_PAD,
            UBC_NB,
        }
       
        /// <summary>
        /// StaticTools.RootWindow is dereferenced directly, so it must be set before this control
        /// is constructed or a NullReferenceException is thrown.
        /// </summary>
        public PowerModeSwitch()
        {
            InitializeComponent();


            // Sizes the control once, so it is scaled before any resolution change arrives.
            UpdateScale();
            PowerModeSwitchStatusCTRL.PowerModeSwitchChangeEvent += PowerModeSwitchStatusCTRL_PowerModeSwitchChangeEvent;
            StaticTools.RootWindow.DockingStatusChangeEvent += RootWindow_DockingStatusChangeEvent;
            StaticTools.RootWindow.ACDCPowerChangeEvent += RootWindow_ACDCPowerChangeEvent;
            StaticTools.RootWindow.IsVisibleChanged += RootWindow_IsVisibleChanged;
            StaticTools.RootWindow.ResolutionChangeEvent += RootWindow_ResolutionChangeEvent;

            // Releasing the button anywhere over this control ends a drag of the switch, even if
            // the pointer has left the thumb.
            this.MouseLeftButtonUp += PowerModeSwitch_MouseLeftButtonUp;
        }

        void RootWindow_ResolutionChangeEvent()
        {
            UpdateScale();
        }

        /// <summary>
        /// Multiplies base design sizes by the screen scale factors; e.g. with PercentWidth 1.5 the
        /// on/off labels become 26 × 1.5 = 39.
        /// </summary>
        private void UpdateScale()
        {
            this.offTBK.FontSize = 26 * StaticTools.PercentWidth;
            this.onTBK.FontSize = 26 * StaticTools.PercentWidth;

            this.imgWarning.Width = 25 * StaticTools.PercentWidth;
            this.imgWarning.Height = 25 * StaticTools.PercentHeight;

            this.PMNMode.FontSize = 18 * StaticTools.PercentWidth;
            this.PMSMessage.FontSize = 18 * StaticTools.PercentWidth;

            this.switchTransparentBTN.Height = 56 * StaticTools.PercentHeight;
            this.stackPanelOfSwitchButton.Margin = new Thickness(0, 0, 25 * StaticTools.PercentWidth, 30 * StaticTools.PercentHeight);

            this.ItemTitle.Margin = new Thickness(42.85 * StaticTools.PercentWidth, 0, 0, 42.85 * StaticTools.PercentHeight);
            // Redraws the thumb for its current state, because its position depends on the control
            // width.
            PowerModeSwitchStatusCTRL.UpdateImage();
        }

        /// <summary>
        /// Static, so it is shared by every instance: true until any instance finishes its first
        /// UpdatePowerSwitchMode.
        /// </summary>
        private static bool _firstTime = true;

        /// <summary>
        /// AC/DC changes are ignored until the first update has run.
        /// </summary>
        void RootWindow_ACDCPowerChangeEvent()
        {
            if (!_firstTime)
                UpdatePowerSwitchMode(UpdateBatteryUpModeCommand.UBC_AUTO);
        }

        private void PowerModeSwitch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PowerModeSwitchStatusCTRL.ParentLostMouse();
        }

        /// <summary>
        /// Moves over the whole control keep driving the thumb while a drag is in progress.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            PowerModeSwitchStatusCTRL.ParentOnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            PowerModeSwitchStatusCTRL.ParentLostMouse();            
        }

        /// <summary>
        /// Docking changes always re-evaluate the mode, even before the first update.
        /// </summary>
        void RootWindow_DockingStatusChangeEvent()
        {
            UpdatePowerSwitchMode(UpdateBatteryUpModeCommand.UBC_AUTO);
        }

        /// <summary>
        /// Runs after the user flips the switch, and acts only when undocked; when docked the
        /// switch is forced back on. Pad mode counts as switched only on PMS_STATUS_OK, notebook
        /// mode only on PMS_STATUS_NB_MODE. Setting PowerModeSwitchOn from here only redraws the
        /// switch and does not raise the change event again, so resetting it does not re-enter this
        /// handler.
        /// </summary>
        void PowerModeSwitchStatusCTRL_PowerModeSwitchChangeEvent()
        {
            if (ATKMethods.ATKHelper.GetDockingStatus() == ATKMethods.DOCKING_STATUS.DS_UNDOCKED)
            {
                if (PowerModeSwitchStatusCTRL.PowerModeSwitchOn)
                {
                    // Confirmation is modal; ShowDialog returns true only when the user presses
                    // OK.
                    var dialog = new PowerModeSwitchOSD();
                    if (dialog.ShowDialog() == true)
                    {
                        //Switch
                        if (ATKMethods.ATKHelper.PowerModeSwitchControl(ATKMethods.PowerModeSwitch_CMD.PMS_CMD_PAD_MODE) == ATKMethods.PowerModeSwitch_Status.PMS_STATUS_OK)
                        {
                            UpdatePowerSwitchMode(UpdateBatteryUpModeCommand.UBC_PAD);
                        }
                        else
                        {
                            this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = false;
                        }
                    }
                    else
                    {
                        this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = false;
                    }
                }
                else
                {
                    // Call API for actively switching to Notebook Mode
                    if (ATKMethods.ATKHelper.PowerModeSwitchControl(ATKMethods.PowerModeSwitch_CMD.PMS_CMD_NB_MODE) == ATKMethods.PowerModeSwitch_Status.PMS_STATUS_NB_MODE)
                    {
                        UpdatePowerSwitchMode(UpdateBatteryUpModeCommand.UBC_NB);
                    }
                    else
                    {
                        this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = true;
                    }
                }
            }
            else
                this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = true;
        }

        /// <summary>
        /// Runs the work synchronously on the control's dispatcher, so event threads can call it.
        /// Undocked on AC forces notebook mode and disables the switch, undocked on battery applies
        /// cmd, and docked shows tablet mode with the switch disabled.
        /// </summary>
        public void UpdatePowerSwitchMode(UpdateBatteryUpModeCommand cmd)
        {
            Action d = delegate
            {

                _dockingStatus = ATKMethods.ATKHelper.GetDockingStatus();
                bool acPowerMode = StaticTools.ACPowerMode;

                if (_dockingStatus == ATKMethods.DOCKING_STATUS.DS_UNDOCKED)
                {

                    // On AC power the user cannot pick pad mode: notebook mode is sent and the
                    // switch is greyed out.
                    if (acPowerMode)
                    {
                        ATKMethods.ATKHelper.PowerModeSwitchControl(ATKMethods.PowerModeSwitch_CMD.PMS_CMD_NB_MODE);
                        this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = false;

                        PMNMode.Text = (string)TryFindResource("NotebookMode");
                        imgWarning.Visibility = System.Windows.Visibility.Hidden;
                        PMSMessage.Text = string.Empty;
                        PowerModeSwitchStatusCTRL.EnableControl(false, App.DisabledOpacity);
                        this.onTBK.Opacity = this.offTBK.Opacity = PMNMode.Opacity = this.PMSMessage.Opacity = this.imgWarning.Opacity = App.DisabledOpacity;

                    }
                    else
                    {
                        // Only AUTO sends a hardware command here; PAD and NB are passed in by the
                        // change handler after its own command has already succeeded.
                        switch (cmd)
                        {
                            case UpdateBatteryUpModeCommand.UBC_AUTO:
                                ATKMethods.ATKHelper.PowerModeSwitchControl(ATKMethods.PowerModeSwitch_CMD.PMS_CMD_NB_MODE);
                                this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = false;
                                PMNMode.Text = (string)TryFindResource("NotebookMode");
                                imgWarning.Visibility = System.Windows.Visibility.Hidden;
                                PMSMessage.Text = (string)TryFindResource("NotebookModeMessage");
                                break;


                            case UpdateBatteryUpModeCommand.UBC_PAD:
                                this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = true;

                                PMNMode.Text = (string)TryFindResource("TabletMode");
                                imgWarning.Visibility = System.Windows.Visibility.Visible;
                                PMSMessage.Text = (string)TryFindResource("TabletModeMessage");
                                break;

                            case UpdateBatteryUpModeCommand.UBC_NB:
                                this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = false;

                                PMNMode.Text = (string)TryFindResource("NotebookMode");
                                imgWarning.Visibility = System.Windows.Visibility.Hidden;
                                PMSMessage.Text = (string)TryFindResource("NotebookModeMessage");
                                break;
                        }
                        // Only the labels are shown enabled here; the switch's own enabled state
                        // is changed by the cooldown thread, which is skipped on the first update.
                        onTBK.Opacity = offTBK.Opacity = PMNMode.Opacity = this.PMSMessage.Opacity = this.imgWarning.Opacity = App.EnabledOpacity;
                        if (_firstTime == false)
                        {
                            // A background thread waits out the two seconds without blocking the
                            // UI and does not keep the process alive; each update starts its own
                            // thread.
                            Thread cooldown = new Thread(StartStatusControlCooldown);
                            cooldown.IsBackground = true;
                            cooldown.Start();
                        }
                    }
                }
                else
                {
                    // Docked: shown as tablet mode with the switch on and disabled.
                    this.PowerModeSwitchStatusCTRL.PowerModeSwitchOn = true;

                    PMNMode.Text = (string)TryFindResource("TabletMode");
                    imgWarning.Visibility = System.Windows.Visibility.Hidden;
                    PMSMessage.Text = string.Empty;
                    PowerModeSwitchStatusCTRL.EnableControl(false, App.DisabledOpacity);
                    this.onTBK.Opacity = this.offTBK.Opacity = PMNMode.Opacity = this.PMSMessage.Opacity = this.imgWarning.Opacity = App.DisabledOpacity;
                    
                }

                // Cleared at the end of the first update of any instance, whichever branch ran.
                if(_firstTime)
                    _firstTime = false;
            };

            // Invoke blocks until the delegate finishes; an exception thrown inside it is rethrown
            // here and discarded, which can leave the display partly updated.
            try
            {
                Dispatcher.Invoke(d);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread; EnableControl moves each change onto the dispatcher. It
        /// re-enables the switch after 2000 ms only if the last update still saw undocked and AC is
        /// now off.
        /// </summary>
        private void StartStatusControlCooldown()
        {
            PowerModeSwitchStatusCTRL.EnableControl(false, App.DisabledOpacity);
            Thread.Sleep(2000);
            if (_dockingStatus == ATKMethods.DOCKING_STATUS.DS_UNDOCKED && StaticTools.ACPowerMode == false)
            {
                PowerModeSwitchStatusCTRL.EnableControl(true, App.EnabledOpacity);
            }
        }

        /// <summary>
        /// Only a visibility change that makes the root window visible, before any update has run,
        /// triggers the initial AUTO update.
        /// </summary>
        void RootWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (StaticTools.RootWindow.IsVisible == true)
            {
                if (_firstTime)
                {
                    UpdatePowerSwitchMode(UpdateBatteryUpModeCommand.UBC_AUTO);
                }
            }
        }

        /// <summary>
        /// A press on the panel starts a drag only if the switch is enabled; later moves then reach
        /// the thumb through OnMouseMove and ParentOnMouseMove.
        /// </summary>
        private void StackPanel_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            this.PowerModeSwitchStatusCTRL._scrolling = PowerModeSwitchStatusCTRL.IsEnabled;
        }
    }
}
