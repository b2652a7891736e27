namespace TaichiHome.Controls {
	public class PositionOfTile {
		public double top;
		public double left;
		public double right;
		public double bottom;
		public int column;
	}
}
