/*
 * A topmost yes/no dialog about a new version. The caller fills the public fields before showing
 * it, Load copies them into the picture and labels, and only the Yes button sets Is_Ans.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BlendSync
{
    /// <summary>
    /// Asks whether to download (or install) the new version: Is_Ans is true only when the user
    /// answers Yes.
    /// </summary>
    public class frmAlerts : Form
    {
        public string Is_Title = "";
        public string Is_Down = "";
        public string Is_Ver = "";
        public string _PR_AppVersion = "";
        /// <summary>
        /// Picks the picture: the sync image when true, the download image otherwise.
        /// </summary>
        public bool Is_Update = false;
        public bool Is_Ans = false;
        private PictureBox pictureBox1;
        private Label lblTitle;
        private Label lblVersion;
        private Label lblQuestion;
        private Button btnYes;
        private Button btnNo;

        public frmAlerts()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new PictureBox();
            this.lblTitle = new Label();
            this.lblVersion = new Label();
            this.lblQuestion = new Label();
            this.btnYes = new Button();
            this.btnNo = new Button();
            this.pictureBox1.Location = new Point(12, 12);
            this.pictureBox1.Size = new Size(32, 32);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.lblTitle.Font = new Font("Verdana", 9F, FontStyle.Bold);
            this.lblTitle.Location = new Point(56, 12);
            this.lblTitle.Size = new Size(300, 18);
            this.lblVersion.Location = new Point(56, 36);
            this.lblVersion.Size = new Size(300, 32);
            this.lblQuestion.Location = new Point(56, 72);
            this.lblQuestion.Size = new Size(300, 18);
            this.btnYes.DialogResult = DialogResult.Yes;
            this.btnYes.Location = new Point(196, 100);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new Size(75, 24);
            this.btnYes.Text = "Yes";
            this.btnYes.Click += new EventHandler(this.btnYes_Click);
            this.btnNo.DialogResult = DialogResult.No;
            this.btnNo.Location = new Point(281, 100);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new Size(75, 24);
            this.btnNo.Text = "No";
            this.AcceptButton = this.btnYes;
            this.CancelButton = this.btnNo;
            this.ClientSize = new Size(370, 136);
            this.Controls.AddRange(new Control[] { this.pictureBox1, this.lblTitle, this.lblVersion, this.lblQuestion, this.btnYes, this.btnNo });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAlerts";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BlendSync";
            this.TopMost = true;
            this.Load += new EventHandler(this.frmAlerts_Load);
        }

        private void frmAlerts_Load(object sender, EventArgs e)
        {
            pictureBox1.Image = Is_Update ? Properties.Resources.Sync : Properties.Resources.download;
            lblTitle.Text = Is_Title;
            lblVersion.Text = "New version : " + Is_Ver + "\nInstalled version : " + _PR_AppVersion;
            // Is_Down completes the question that follows "Do you want to".
            lblQuestion.Text = "Do you want to " + Is_Down;
        }

        /// <summary>
        /// Sets Is_Ans alongside the button's DialogResult Yes, which closes a modal dialog.
        /// </summary>
        private void btnYes_Click(object sender, EventArgs e)
        {
            Is_Ans = true;
        }
    }
}
