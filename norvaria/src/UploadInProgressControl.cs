using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace norvaria
{
	/// <summary>
	/// Summary description for UploadInProgressControl.
	/// </summary>
	public class UploadInProgressControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Fixed panel with a bold "Uploading, Please Wait" label and a spinner image loaded from
		/// resources. It holds no state, so the caller decides when to show and remove it.
		/// </summary>
		private System.Windows.Forms.PictureBox ProgressSpinner;
		private System.Windows.Forms.Label uploadLabel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UploadInProgressControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UploadInProgressControl));
			this.ProgressSpinner = new System.Windows.Forms.PictureBox();
			this.uploadLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ProgressSpinner
			// 
			this.ProgressSpinner.Image = ((System.Drawing.Image)(resources.GetObject("ProgressSpinner.Image")));
			this.ProgressSpinner.Location = new System.Drawing.Point(80, 72);
			this.ProgressSpinner.Name = "ProgressSpinner";
			this.ProgressSpinner.Size = new System.Drawing.Size(32, 32);
			this.ProgressSpinner.TabIndex = 3;
			this.ProgressSpinner.TabStop = false;
			// 
			// uploadLabel
			// 
			this.uploadLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.uploadLabel.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.uploadLabel.Location = new System.Drawing.Point(26, 8);
			this.uploadLabel.Name = "uploadLabel";
			this.uploadLabel.Size = new System.Drawing.Size(140, 56);
			this.uploadLabel.TabIndex = 2;
			this.uploadLabel.Text = "Uploading, Please Wait";
			this.uploadLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// UploadInProgressControl
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.ProgressSpinner);
			this.Controls.Add(this.uploadLabel);
			this.Name = "UploadInProgressControl";
			this.Size = new System.Drawing.Size(192, 112);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
