/*
 * A modal alert window with a text label and an OK button, plus static helpers that log a line and
 * then show standard message boxes instead of this form.
 */
namespace norvaria
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    /// <summary>
    /// When shown with ShowDialog, the OK button closes this window with DialogResult.OK.
    /// </summary>
    public class AlertForm : Form
    {
        private Label label;
        private Button mOkayButton;
        /// <summary>
        /// Nothing here assigns this container, so it stays null and Dispose skips it.
        /// </summary>
        private Container components = null;

        public AlertForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Child components are released only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(AlertForm));
            this.label = new Label();
            this.mOkayButton = new Button();
            base.SuspendLayout();
            this.label.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.World, 0);
            this.label.Location = new Point(16, 8);
            this.label.Name = "label";
            this.label.Size = new Size(352, 88);
            this.label.TabIndex = 0;
            this.mOkayButton.DialogResult = DialogResult.OK;
            this.mOkayButton.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.World, 0);
            this.mOkayButton.Location = new Point(155, 112);
            this.mOkayButton.Name = "mOkayButton";
            this.mOkayButton.TabIndex = 1;
            this.mOkayButton.Text = "OK";
            this.AutoScaleBaseSize = new Size(5, 13);
            base.ClientSize = new Size(384, 150);
            base.Controls.Add(this.mOkayButton);
            base.Controls.Add(this.label);
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.Name = "AlertForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Alert";
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The label exists only after the constructor's InitializeComponent call, so call this
        /// after construction.
        /// </summary>
        public void setText(string inText)
        {
            this.label.Text = inText;
        }

        /// <summary>
        /// Returns nothing: the box offers only OK, with the Hand icon.
        /// </summary>
        public static void show(string inText)
        {
            // Logging happens before MessageBox.Show, which blocks until the user dismisses the
            // box.
            Logger.log("Showing alert");
            MessageBox.Show(inText, "NorvaRia Alert", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2);
        }

        public static bool showWithOKCancelReturnOK(string inText)
        {
            Logger.log("Showing alert");
            // Cancel is the default button, so Enter, Esc or closing the box all return false;
            // only an explicit OK returns true.
            return (MessageBox.Show(inText, "NorvaRia Alert", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.OK);
        }
    }
}
