namespace TaichiHome.Controls {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	public partial class PageNumberControl : UserControl {
		public PageNumberControl() {
			InitializeComponent();
		}

		public void SetSelectPageNumber(int pageNumber) {
			pageMark0.Opacity = pageNumber == 0 ? 1.0 : 0.4;
			pageMark1.Opacity = pageNumber == 1 ? 1.0 : 0.4;
		}

		private void PageMark_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			DependencyObject parent = this;
			while(!(parent is SecondRowControl)) {
				parent = LogicalTreeHelper.GetParent(parent);
			}
			((SecondRowControl)parent).GotoPageNumber(sender == pageMark0 ? 0 : 1);
		}
	}
}
