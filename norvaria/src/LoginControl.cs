/*
 * A login screen for the NorvaRia service, built as a WinForms user control with email and
 * password fields, a "keep me logged in" checkbox, login and skip-login buttons, and sign-up and
 * help links. The login button, or Enter in the password field, shows a "Connecting..." label and
 * passes the field values to LoginModel.doLogin. On success, MainForm switches to the spot panel
 * at SpotAPI's start URL. On failure, the status label is hidden and an error is shown. The skip
 * button follows the same path through LoginModel.loginAnonymously, and the public getters and
 * setters let callers prefill or read the fields.
 */
namespace norvaria
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

    public class LoginControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label mLoginErrorLabel;
        private System.Windows.Forms.LinkLabel forgotPasswordLink;
        private System.Windows.Forms.Label connectingLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button mLoginButton;
        private System.Windows.Forms.CheckBox mRememberPasswordCheckbox;
        private System.Windows.Forms.TextBox mPasswordField;
        private System.Windows.Forms.TextBox mUsernameField;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel mSignupLabel;
        private System.Windows.Forms.Button mAnonymousLoginButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public LoginControl()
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
		
		public void focus()
		{
			mUsernameField.Focus();
		}
		
		/// <summary>
		/// Clears any earlier error and shows the status label. Refresh repaints at once because
		/// the login call that follows runs synchronously inside the click handler, so without it
		/// the label would not be drawn until the call returned.
		/// </summary>
		public void startLoginDisplay()
		{
			mLoginErrorLabel.Hide();
			mLoginErrorLabel.Visible = false;
			connectingLabel.Show();
			connectingLabel.Visible = true;
			this.Refresh();
			
		}
		
		/// <summary>
		/// Hides only the status label and leaves the error label alone; on failure the callers
		/// show the error right after.
		/// </summary>
		public void endLoginDisplay()
		{
			connectingLabel.Visible = false;
			connectingLabel.Hide();
		}
		
		public bool getAutoLogin()
		{
			return mRememberPasswordCheckbox.Checked;
		}
		
		public void setAutoLogin(bool inState)
		{
			mRememberPasswordCheckbox.Checked = inState;
		}
		
		public String getUsername()
		{
			return mUsernameField.Text;
		}
		
		public void setUsername(String inUsername)
		{
			mUsernameField.Text = inUsername;
		}
		
		public String getPassword()
		{
			return mPasswordField.Text;
		}
		
		public void setPassword(String inPassword)
		{
			mPasswordField.Text = inPassword;
		}

		/// <summary>
		/// Restores the fixed message text because setMessage may have replaced the label's text
		/// with something else.
		/// </summary>
		public void showLoginError()
		{
			mLoginErrorLabel.Text = "Unable to log in. Make sure you are using your email address, not your DJ name!";
			mLoginErrorLabel.Visible = true;
			mLoginErrorLabel.Show();
		}
		
        /// <summary>
        /// On success the status label is left visible, since the control is replaced by the spot
        /// panel.
        /// </summary>
        private void mLoginButton_Click(object sender, System.EventArgs e)
        {
            startLoginDisplay();
            
            // doLogin also saves credentials and token state to Configuration and clears the
            // logged-out flag before returning true.
            if(norvaria.LoginModel.doLogin(getUsername(), getPassword(), getAutoLogin()))
            {
				MainForm.instance().showSpotPanel(SpotAPI.getStartURL());
            }
            else {
				endLoginDisplay();
				// display login error message 
				showLoginError();
            }
        }
        
        private norvaria.NorvaRia.LoginResponse getLoginToken(String inUsername, String inPassword)
        {
			norvaria.NorvaRia.LoginResponse loginResponse = SpotAPI.Login(inUsername, inPassword);
            
            if(loginResponse.token.id < 0) {
                return null;
            }
            
            return loginResponse;
        }

        private void mCancelButton_Click(object sender, System.EventArgs e)
        {
            MainForm.instance().Close();
        }
        
 

        /// <summary>
        /// Asks SpotService for the help URL on each click and opens it with the system's default
        /// handler.
        /// </summary>
        private void forgotPasswordLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
			String urlString = new norvaria.SpotService().GetForgotPasswordUrl().val;
			System.Diagnostics.Process.Start(urlString);
        }

		#region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LoginControl));
            this.mLoginErrorLabel = new System.Windows.Forms.Label();
            this.forgotPasswordLink = new System.Windows.Forms.LinkLabel();
            this.connectingLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.mLoginButton = new System.Windows.Forms.Button();
            this.mRememberPasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.mPasswordField = new System.Windows.Forms.TextBox();
            this.mUsernameField = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.mSignupLabel = new System.Windows.Forms.LinkLabel();
            this.mAnonymousLoginButton = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mLoginErrorLabel
            // 
            this.mLoginErrorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.mLoginErrorLabel.ForeColor = System.Drawing.Color.Pink;
            this.mLoginErrorLabel.Location = new System.Drawing.Point(38, 304);
            this.mLoginErrorLabel.Name = "mLoginErrorLabel";
            this.mLoginErrorLabel.Size = new System.Drawing.Size(288, 32);
            this.mLoginErrorLabel.TabIndex = 24;
            this.mLoginErrorLabel.Text = "Unable to log in. Make sure you are using your email address, not your DJ name!";
            this.mLoginErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.mLoginErrorLabel.Visible = false;
            // 
            // forgotPasswordLink
            // 
            this.forgotPasswordLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.forgotPasswordLink.LinkColor = System.Drawing.Color.White;
            this.forgotPasswordLink.Location = new System.Drawing.Point(224, 280);
            this.forgotPasswordLink.Name = "forgotPasswordLink";
            this.forgotPasswordLink.Size = new System.Drawing.Size(114, 16);
            this.forgotPasswordLink.TabIndex = 26;
            this.forgotPasswordLink.TabStop = true;
            this.forgotPasswordLink.Text = "Trouble logging in?";
            this.forgotPasswordLink.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.forgotPasswordLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.forgotPasswordLink_LinkClicked);
            // 
            // connectingLabel
            // 
            this.connectingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.connectingLabel.ForeColor = System.Drawing.Color.White;
            this.connectingLabel.Location = new System.Drawing.Point(56, 312);
            this.connectingLabel.Name = "connectingLabel";
            this.connectingLabel.Size = new System.Drawing.Size(160, 16);
            this.connectingLabel.TabIndex = 25;
            this.connectingLabel.Text = "Connecting...";
            this.connectingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.connectingLabel.Visible = false;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(54, 120);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(264, 32);
            this.label4.TabIndex = 23;
            this.label4.Text = "Please enter your email address and password below to connect to the NorvaRia serv" +
                "ice.";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(32, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 24);
            this.label1.TabIndex = 21;
            this.label1.Text = "Email:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // mLoginButton
            // 
            this.mLoginButton.BackColor = System.Drawing.Color.LightGray;
            this.mLoginButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mLoginButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mLoginButton.Location = new System.Drawing.Point(56, 352);
            this.mLoginButton.Name = "mLoginButton";
            this.mLoginButton.TabIndex = 4;
            this.mLoginButton.Text = "&Login";
            this.mLoginButton.Click += new System.EventHandler(this.mLoginButton_Click);
            // 
            // mRememberPasswordCheckbox
            // 
            this.mRememberPasswordCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.mRememberPasswordCheckbox.ForeColor = System.Drawing.Color.White;
            this.mRememberPasswordCheckbox.Location = new System.Drawing.Point(15, 87);
            this.mRememberPasswordCheckbox.Name = "mRememberPasswordCheckbox";
            this.mRememberPasswordCheckbox.Size = new System.Drawing.Size(145, 24);
            this.mRememberPasswordCheckbox.TabIndex = 3;
            this.mRememberPasswordCheckbox.Text = "Keep me logged in";
            // 
            // mPasswordField
            // 
            this.mPasswordField.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.mPasswordField.Location = new System.Drawing.Point(96, 48);
            this.mPasswordField.Name = "mPasswordField";
            this.mPasswordField.PasswordChar = '•';
            this.mPasswordField.Size = new System.Drawing.Size(208, 26);
            this.mPasswordField.TabIndex = 2;
            this.mPasswordField.Text = "";
            this.mPasswordField.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mPasswordField_KeyPress);
            // 
            // mUsernameField
            // 
            this.mUsernameField.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.mUsernameField.Location = new System.Drawing.Point(96, 8);
            this.mUsernameField.Name = "mUsernameField";
            this.mUsernameField.Size = new System.Drawing.Size(208, 26);
            this.mUsernameField.TabIndex = 1;
            this.mUsernameField.Text = "";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Location = new System.Drawing.Point(24, 160);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(312, 112);
            this.panel1.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(55)), ((System.Byte)(100)), ((System.Byte)(182)));
            this.panel2.Controls.Add(this.mUsernameField);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.mPasswordField);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.mRememberPasswordCheckbox);
            this.panel2.Location = new System.Drawing.Point(1, 1);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(310, 110);
            this.panel2.TabIndex = 23;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(55)), ((System.Byte)(100)), ((System.Byte)(182)));
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(0, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 24);
            this.label2.TabIndex = 22;
            this.label2.Text = "Password:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(86, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(192, 80);
            this.pictureBox1.TabIndex = 27;
            this.pictureBox1.TabStop = false;
            // 
            // mSignupLabel
            // 
            this.mSignupLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.mSignupLabel.LinkColor = System.Drawing.Color.White;
            this.mSignupLabel.Location = new System.Drawing.Point(24, 280);
            this.mSignupLabel.Name = "mSignupLabel";
            this.mSignupLabel.Size = new System.Drawing.Size(152, 16);
            this.mSignupLabel.TabIndex = 28;
            this.mSignupLabel.TabStop = true;
            this.mSignupLabel.Text = "Not a member? Sign up!";
            this.mSignupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mSignupLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mSignupLabel_LinkClicked);
            // 
            // mAnonymousLoginButton
            // 
            this.mAnonymousLoginButton.BackColor = System.Drawing.Color.LightGray;
            this.mAnonymousLoginButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mAnonymousLoginButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mAnonymousLoginButton.Location = new System.Drawing.Point(192, 352);
            this.mAnonymousLoginButton.Name = "mAnonymousLoginButton";
            this.mAnonymousLoginButton.Size = new System.Drawing.Size(128, 23);
            this.mAnonymousLoginButton.TabIndex = 5;
            this.mAnonymousLoginButton.Text = "Skip Login For Now";
            this.mAnonymousLoginButton.Click += new System.EventHandler(this.mAnonymousLoginButton_Click);
            // 
            // LoginControl
            // 
            this.Controls.Add(this.mSignupLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.forgotPasswordLink);
            this.Controls.Add(this.connectingLabel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.mLoginButton);
            this.Controls.Add(this.mLoginErrorLabel);
            this.Controls.Add(this.mAnonymousLoginButton);
            this.Name = "LoginControl";
            this.Size = new System.Drawing.Size(365, 390);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Enter in the password field submits the form; setting Handled stops the key from also
        /// being processed as typed input.
        /// </summary>
        private void mPasswordField_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
			if (e.KeyChar == '\r') 
			{
				// Passing null for the event args is harmless because the click handler never
				// reads them.
				mLoginButton_Click(sender, null);
				e.Handled = true;
			}
        }

        private void mSignupLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
			System.Diagnostics.Process.Start("http://classic.musicservice.example/user/signup");
        }

        /// <summary>
        /// Shows the label for any non-empty text but does not hide it for empty text; inMessage
        /// must not be null, since Equals is called on it.
        /// </summary>
        public void setMessage(string inMessage)
        {
			mLoginErrorLabel.Text = inMessage;
			if(!inMessage.Equals(""))
			{
				mLoginErrorLabel.Visible = true;
			}
        }

        private void mAnonymousLoginButton_Click(object sender, System.EventArgs e)
        {
			startLoginDisplay();
            
            // loginAnonymously first tries a saved anonymous token and then falls back to a fresh
            // login, so success here may not involve a network login with credentials.
            if(norvaria.LoginModel.loginAnonymously())
            {
				// proceed to the start page
				MainForm.instance().showSpotPanel(SpotAPI.getStartURL());
            }
            else 
            {
				endLoginDisplay();
				// display login error message 
				showLoginError();
            }
        }
    }
	 
}
