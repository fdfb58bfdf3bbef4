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
			this.savePosition();
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		public virtual void setPosition()
		{
			int num = Configuration.getInt(base.Name + ".X");
			int num2 = Configuration.getInt(base.Name + ".Y");
			int num3 = Configuration.getInt(base.Name + ".W");
			int num4 = Configuration.getInt(base.Name + ".H");
			if (num >= 0 || num2 >= 0)
			{
				base.StartPosition = FormStartPosition.Manual;
				base.Location = new Point(num, num2);
			}
			if (num3 > 0)
			{
				base.Width = num3;
			}
			if (num4 > 0)
			{
				base.Height = num4;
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
