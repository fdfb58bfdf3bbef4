using System.Drawing;
using System.Windows.Forms;

namespace norvaria
{
	/// <summary>
	/// Dragging: a press on the background or a label remembers the offset from the cursor to the
	/// window origin, which MainForm_MouseMove keeps while the button is held.
	/// </summary>
	public partial class MainForm
	{
		private void MainForm_MouseDown(object sender, MouseEventArgs e)
		{
			setMouseOffset((Control) sender, e);
		}

		private void panel1_MouseDown(object sender, MouseEventArgs e)
		{
			setMouseOffset((Control) sender, e);
		}

		private void versionLabel_MouseDown(object sender, MouseEventArgs e)
		{
			setMouseOffset((Control) sender, e);
		}

		private void nonDefaultServerLabel_MouseDown(object sender, MouseEventArgs e)
		{
			setMouseOffset((Control) sender, e);
		}

		private void setMouseOffset(Control inPressed, MouseEventArgs e)
		{
			Point cursor = inPressed.PointToScreen(e.Location);
			mMouseOffset = new Point(Location.X - cursor.X, Location.Y - cursor.Y);
		}
	}
}
