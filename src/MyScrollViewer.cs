using System.Windows.Controls;

namespace TaichiHome.Controls
{
    public class MyScrollViewer : ScrollViewer
    {
        public MyScrollViewer()
        {
            this.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            this.PanningMode = PanningMode.HorizontalOnly;
        }
    }
}
