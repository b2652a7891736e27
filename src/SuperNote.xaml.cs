/*
 * Acts as a launcher tile for an installed store app: clicking the grid starts it through
 * StaticTools.RunMetroApp. The constructor hooks root-window events, so the tile rechecks
 * installation whenever the window becomes visible and rescales its title margin on resolution
 * changes; StaticTools.RootWindow must exist before construction.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Security.Principal;

namespace TaichiHome.Controls
{
    /// <summary>
    /// Interaction logic for SuperNote.xaml
    /// </summary>
    public partial class SuperNote : UserControl
    {
        public string strExePath { get; set; }
        public SuperNote()
        {
            InitializeComponent();
            SetUIScale();
            StaticTools.RootWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(RootWindow_IsVisibleChanged);
            StaticTools.RootWindow.ResolutionChangeEvent += new MainWindow.ResolutionChangeHandler(RootWindow_ResolutionChangeEvent);
        }

        private void SetUIScale()
        {
            // The 42.85 base offset scales by the window factors; a width factor of 2 gives a left
            // margin of 85.7.
            ItemTitle.Margin = new Thickness(42.85 * StaticTools.PercentWidth, 0, 0, 42.85 * StaticTools.PercentHeight);
        }

        void RootWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Window window = sender as Window;
            if (window.IsVisible)
            {
                // Hidden, not Collapsed, keeps the tile's layout space while the app is absent.
                Visibility visibility = StaticTools.IsInstallMetroApp("B9ECED6F.SuperNote_qmba6cd70vzyy!App") ? Visibility.Visible : Visibility.Hidden;
                if (this.mainGrid.Visibility != visibility)
                {
                    this.mainGrid.Visibility = visibility;
                }
            }
        }

        private void RootWindow_ResolutionChangeEvent()
        {
            SetUIScale();
        }

        private void mainGrid_Click(object sender, RoutedEventArgs e)
        {
            StaticTools.RunMetroApp("B9ECED6F.SuperNote_qmba6cd70vzyy!App");
        }
    }
}
