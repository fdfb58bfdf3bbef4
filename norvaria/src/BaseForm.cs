/*
 * Keeps each form's window position and size across runs. setPosition reads them from
 * Configuration under keys built from the form's Name, and Dispose stores them through
 * savePosition, which also saves the whole configuration.
 */
using norvaria;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace norvaria
{
	public class BaseForm : Form
	{
		private Container components = null;
		public BaseForm()
		{
			this.InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			// Runs before base.Dispose, while Location and Size still describe the open window.
			this.savePosition();
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// getInt returns -1 for a missing or unparsable key, so a form with nothing stored keeps
		/// its default start position, and width and height are applied only when positive.
		/// </summary>
		public virtual void setPosition()
		{
			int x = Configuration.getInt(base.Name + ".X");
			int y = Configuration.getInt(base.Name + ".Y");
			int width = Configuration.getInt(base.Name + ".W");
			int height = Configuration.getInt(base.Name + ".H");
			if (x >= 0 || y >= 0)
			{
				base.StartPosition = FormStartPosition.Manual;
				base.Location = new Point(x, y);
			}
			if (width > 0)
			{
				base.Width = width;
			}
			if (height > 0)
			{
				base.Height = height;
			}
		}
		public void savePosition()
		{
			if (FormWindowState.Minimized != base.WindowState)
			{
				Configuration.setConfig(base.Name + ".X", base.Location.X);
				Configuration.setConfig(base.Name + ".Y", base.Location.Y);
				Configuration.setConfig(base.Name + ".W", base.Size.Width);
				Configuration.setConfig(base.Name + ".H", base.Size.Height);
				Configuration.save();
			}
		}
		private void InitializeComponent()
		{
			this.components = new Container();
			base.Size = new Size(300, 300);
			this.Text = "SpotForm";
		}
	}
}
