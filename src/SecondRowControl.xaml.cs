/*
 * Lays out the panel's child tiles in columns that fit the scroll viewer's height, then widens the
 * panel so the viewer scrolls sideways across the columns. It also turns the horizontal scroll
 * position into a page index of 0 or 1 for the page indicator. Set the viewer height before
 * arranging, because the layout reads it.
 */
namespace TaichiHome.Controls {
	using System.Windows;
	using System.Windows.Controls;

	public partial class SecondRowControl : UserControl {
		public MainWindow RootMainWindows;
		public double horizationLength = 0;
		public double verticalLength = 0;
		private int _nPageNumber = 1;
		public int PageNumber {
			get { return _nPageNumber; }
		}
		public double gap = ((App)App.Current).HGap;

		public SecondRowControl() {
			InitializeComponent();
		}

		public void SetHeightOfScrollView(double height) {
			scrollViewerControl.Height = height;
		}

		/// <summary>
		/// Rebuilds the shared StaticTools position list from scratch, one entry per child in child
		/// order. The second loop then reads entries back by child index.
		/// </summary>
		public void ArrangeLocationOfAllControls() {
			StaticTools.listPositionOfTiles.Clear();
			UserControl userControlTemp;
			int componentIndex = 0, index = 0, columnIndex = 0;
			double scrollHeight = scrollViewerControl.Height;
			double leftControl = horizationLength + ((App)App.Current).HGap;
			double lastControlHeight = 0, firstTop = 0, topRepos = 0, columnWidth = 0;

			for(componentIndex = 0; componentIndex < mainWrapPanel.Children.Count; componentIndex++) {
				userControlTemp = mainWrapPanel.Children[componentIndex] as UserControl;
				// A tile joins the current column if it fits within the scroll height or the column
				// is still empty; otherwise the column is closed.
				if(index == 0 || verticalLength + userControlTemp.Height + lastControlHeight < scrollHeight) {
					verticalLength += userControlTemp.Height;
					columnWidth = System.Math.Max(columnWidth, userControlTemp.Width);
					if(index > 0) {
						verticalLength += ((App)App.Current).VGap;
					}

					PositionOfTile item = new PositionOfTile();

					if(index > 0) {
						item.top = lastControlHeight + firstTop + ((App)App.Current).VGap;
					}
					else {
						item.top = lastControlHeight;
					}

					item.left = leftControl;
					item.column = columnIndex;

					StaticTools.listPositionOfTiles.Add(item);

					if(index > 0) {
						firstTop += userControlTemp.Height + ((App)App.Current).VGap;
					}
					else {
						firstTop += userControlTemp.Height;
					}
					index++;
				}
				else {
					// Stepping back makes the loop retry this tile as the first tile of the new
					// column, where index 0 always accepts it.
					if(componentIndex > 0) {
						componentIndex--;
					}
					// Centers the finished column vertically. For example, with height 500, two
					// 200-high tiles and VGap 10, verticalLength is 410. The tiles at 0 and 210
					// then move down by 45, to 45 and 255.
					topRepos = (scrollViewerControl.Height - verticalLength) / 2;
					foreach(PositionOfTile item in StaticTools.listPositionOfTiles) {
						if(item.column == columnIndex) {
							item.top = item.top + topRepos;
						}
					}

					verticalLength = 0;
					// The next column starts one gap past the widest tile of the column just
					// closed.
					horizationLength += columnWidth + ((App)App.Current).HGap;
					leftControl = horizationLength + ((App)App.Current).HGap;
					index = 0;
					columnIndex++;
					firstTop = 0;
					columnWidth = 0;
				}
			}

			// The loop centers a column only when it closes it, so the last column is centered
			// here.
			topRepos = (scrollViewerControl.Height - verticalLength) / 2;
			foreach(PositionOfTile item in StaticTools.listPositionOfTiles) {
				if(item.column == columnIndex) {
					item.top = item.top + topRepos;
				}
			}

			//Thay doi vi tri hien thi cua cac item
			for(componentIndex = 0; componentIndex < mainWrapPanel.Children.Count; componentIndex++) {
				userControlTemp = mainWrapPanel.Children[componentIndex] as UserControl;
				userControlTemp.Margin = new Thickness(StaticTools.listPositionOfTiles[componentIndex].left, StaticTools.listPositionOfTiles[componentIndex].top, StaticTools.listPositionOfTiles[componentIndex].right, StaticTools.listPositionOfTiles[componentIndex].bottom);
			}

			// The canvas runs to the right edge of the last column plus a gap; its width sets how
			// far the scroll viewer can scroll.
			mainWrapPanel.Width = leftControl + columnWidth + ((App)App.Current).HGap;

			// Clears the running lengths so the next call starts again at the left edge.
			verticalLength = 0;
			horizationLength = 0;
		}

		private void scrollViewerControl_ScrollChanged(object sender, ScrollChangedEventArgs e) {
			// ScrollableWidth is zero when the content fits, so the guard avoids dividing by zero.
			// Past half the scroll range, the index rounds to 1.
			int nSelectedPageNumber = scrollViewerControl.ScrollableWidth != 0
			    ? (int)System.Math.Round(scrollViewerControl.HorizontalOffset / scrollViewerControl.ScrollableWidth)
			    : 0;

			pageNumControl.SetSelectPageNumber(nSelectedPageNumber);
		}

		/// <summary>
		/// Any page index other than 0 scrolls to the right end.
		/// </summary>
		public void GotoPageNumber(int pageIndex) {
			if(pageIndex == 0) {
				scrollViewerControl.ScrollToLeftEnd();
			}
			else {
				scrollViewerControl.ScrollToRightEnd();
			}
		}
	}
}
