/*
 * A tiny off-screen window whose taskbar state drives the main window: the constructor opens a
 * MainForm linked to this form, and minimizing, restoring, activating or closing this form is
 * forwarded to MainForm.instance().
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxSHDocVw;
using iTunesLib;

namespace norvaria
{
	public class DummyDockForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		public DummyDockForm(string inStartURL)
		{
			InitializeComponent();
			MainForm f = new MainForm(inStartURL, this);
			f.Show();
			f.Activate();
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		public void minimize()
		{
			this.WindowState = FormWindowState.Minimized;
		}
		
		public void maximize()
		{
			this.WindowState = FormWindowState.Normal;
		}

		/// <summary>
		/// Keeps the caller's X but always replaces Y with -100, so only the horizontal position
		/// follows the caller.
		/// </summary>
		public void moveTo(Point newPos)
		{
			// move off screen
			newPos.Y = -100;
			this.Location = newPos;
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DummyDockForm));
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(115, 0);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(-100, -100);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1, 0);
			this.Name = "DummyDockForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "NorvaRia";
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.DummyDockForm_Layout);
			this.Closed += new System.EventHandler(this.DummyDockForm_Closed);
			this.Activated += new System.EventHandler(this.DummyDockForm_Activated);
		}

		/// <summary>
		/// Layout runs after window-state changes, so Minimized minimizes the main form and Normal
		/// restores it; Maximized triggers neither.
		/// </summary>
		private void DummyDockForm_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			if (this.WindowState == FormWindowState.Minimized)
			{
				MainForm.instance().minimize();
			}
			
			if (this.WindowState == FormWindowState.Normal)
			{
				MainForm.instance().maximize();
			}
		}

		/// <summary>
		/// Closing this form also closes the main form.
		/// </summary>
		private void DummyDockForm_Closed(object sender, System.EventArgs e)
		{
			MainForm.instance().Close();
		}

		private void DummyDockForm_Activated(object sender, System.EventArgs e)
		{
			MainForm.instance().maximize();
		}
	}
}
