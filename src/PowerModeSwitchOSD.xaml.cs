/*
 * A modal confirmation window: OK makes ShowDialog return true, and Cancel makes it return false.
 * It closes when the root window raises its close event, and it unsubscribes on Closed so the root
 * window stops holding its handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace TaichiHome.Controls
{

    public partial class PowerModeSwitchOSD : Window
    {
        public PowerModeSwitchOSD()
        {
            InitializeComponent();
            this.SourceInitialized += PowerModeSwitchOSD_SourceInitialized;
            //When the main window closes, this window closes too.
            StaticTools.RootWindow.RootWindowsCloseEvent += RootWindow_RootWindowsCloseEvent;
            this.Closed += PowerModeSwitchOSD_Closed;
        }

        private void PowerModeSwitchOSD_Closed(object sender, EventArgs e)
        {
            StaticTools.RootWindow.RootWindowsCloseEvent -= RootWindow_RootWindowsCloseEvent;
        }

        private void RootWindow_RootWindowsCloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// The native handle exists only from SourceInitialized onward, so it is read here and
        /// handed to Win32Api.SetOSDWindow.
        /// </summary>
        private void PowerModeSwitchOSD_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = ( new WindowInteropHelper( this ) ).Handle;
            Win32Api.SetOSDWindow( handle );
        }

        private void onClickOK(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void onClickCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
