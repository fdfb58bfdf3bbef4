/*
 * A modal dialog that gathers the user's text and, only when Send closes it with OK, posts that
 * text with the program and player versions and the log as form fields.
 */
namespace norvaria
{
	using System;
	using System.Collections.Specialized;
	using System.Drawing;
	using System.Net;
	using System.Windows.Forms;

	/// <summary>
	/// The feedback dialog. Send delivers the user's text with a report (the recent log, the
	/// program's and the player's versions) to the address the service's GetFeedbackUrl gives.
	/// </summary>
	public class ReportProblemForm : Form
	{
		private Label mPromptLabel;
		private TextBox mFeedbackField;
		private Button mSendButton;
		private Button mCancelButton;

		public ReportProblemForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.mPromptLabel = new System.Windows.Forms.Label();
			this.mFeedbackField = new System.Windows.Forms.TextBox();
			this.mSendButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mPromptLabel
			// 
			this.mPromptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mPromptLabel.Location = new System.Drawing.Point(16, 8);
			this.mPromptLabel.Name = "mPromptLabel";
			this.mPromptLabel.Size = new System.Drawing.Size(336, 32);
			this.mPromptLabel.TabIndex = 0;
			this.mPromptLabel.Text = "Tell us what happened or what you think. A report of what NorvaRia did recently is sent along.";
			// 
			// mFeedbackField
			// 
			this.mFeedbackField.Location = new System.Drawing.Point(16, 48);
			this.mFeedbackField.Multiline = true;
			this.mFeedbackField.Name = "mFeedbackField";
			this.mFeedbackField.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.mFeedbackField.Size = new System.Drawing.Size(336, 120);
			this.mFeedbackField.TabIndex = 1;
			this.mFeedbackField.Text = "";
			// 
			// mSendButton
			// 
			this.mSendButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mSendButton.Location = new System.Drawing.Point(184, 184);
			this.mSendButton.Name = "mSendButton";
			this.mSendButton.TabIndex = 2;
			this.mSendButton.Text = "Send";
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(272, 184);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "Cancel";
			// 
			// ReportProblemForm
			// 
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(368, 220);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mSendButton);
			this.Controls.Add(this.mFeedbackField);
			this.Controls.Add(this.mPromptLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReportProblemForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Feedback";
			this.ResumeLayout(false);
		}

		public void go()
		{
			// Cancel, Escape or closing the window return another result, so nothing is sent.
			if (ShowDialog() == DialogResult.OK)
			{
				send();
			}
		}

		private void send()
		{
			NameValueCollection report = new NameValueCollection();
			report.Add("feedback", mFeedbackField.Text);
			report.Add("client_version", Application.ProductVersion);
			report.Add("itunes_version", ITunesAPI.getVersion());
			report.Add("log", Logger.spew());
			try
			{
				// The feedback address is asked of the service on each send, right before the
				// upload.
				string url = new SpotService().GetFeedbackUrl().url;
				Logger.log("Sending feedback to " + url);
				// UploadValues posts the collection as form-encoded name/value pairs.
				new WebClient().UploadValues(url, report);
				AlertForm.show("Thanks! Your feedback was sent.");
			}
			catch (Exception e)
			{
				MajorErrorHandler.happened("sending your feedback", e);
			}
		}
	}
}
