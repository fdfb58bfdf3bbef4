/*
 * A fixed-size dialog that keeps the update address from its constructor and, on OK, hands it to
 * the system to open; the button's DialogResult then closes it, while Quit, Escape or closing the
 * window give Cancel.
 */
namespace norvaria
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Offers the update the server announced. OK opens the update address and closes with
	/// DialogResult.OK, so start-up goes on; Quit or closing the window ends it.
	/// </summary>
	public class NewVersionForm : Form
	{
		private Label mMessageLabel;
		private Button mOKButton;
		private Button mQuitButton;
		private string mUpdateURL;

		public NewVersionForm(string inUpdateURL)
		{
			// The address is stored before the controls are built and is read only by the OK
			// handler.
			mUpdateURL = inUpdateURL;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.mMessageLabel = new System.Windows.Forms.Label();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mQuitButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mMessageLabel
			// 
			this.mMessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mMessageLabel.Location = new System.Drawing.Point(16, 8);
			this.mMessageLabel.Name = "mMessageLabel";
			this.mMessageLabel.Size = new System.Drawing.Size(352, 64);
			this.mMessageLabel.TabIndex = 0;
			this.mMessageLabel.Text = "A new version of NorvaRia is available. Click \"OK\" to download it, or \"Quit\" to exit.";
			// 
			// mOKButton
			// 
			this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOKButton.Location = new System.Drawing.Point(112, 80);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.TabIndex = 1;
			this.mOKButton.Text = "OK";
			this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
			// 
			// mQuitButton
			// 
			this.mQuitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mQuitButton.Location = new System.Drawing.Point(200, 80);
			this.mQuitButton.Name = "mQuitButton";
			this.mQuitButton.TabIndex = 2;
			this.mQuitButton.Text = "Quit";
			// 
			// NewVersionForm
			// 
			this.AcceptButton = this.mOKButton;
			this.CancelButton = this.mQuitButton;
			this.ClientSize = new System.Drawing.Size(384, 118);
			this.Controls.Add(this.mQuitButton);
			this.Controls.Add(this.mOKButton);
			this.Controls.Add(this.mMessageLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewVersionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "NorvaRia Update";
			this.ResumeLayout(false);
		}

		private void mOKButton_Click(object sender, System.EventArgs e)
		{
			Logger.log("Opening the update address: " + mUpdateURL);
			try
			{
				Process.Start(mUpdateURL);
			}
			catch (Exception exception)
			{
				Logger.log("Warning: exception while opening the update address: " + exception.ToString());
			}
		}
	}
}
