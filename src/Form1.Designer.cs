namespace QuadeRo
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.panelMain = new System.Windows.Forms.Panel();
            this.labelDetails = new System.Windows.Forms.Label();
            this.labelMainMsg = new System.Windows.Forms.Label();
            this.labelToggleAutostart = new System.Windows.Forms.Label();
            this.labelClose = new System.Windows.Forms.Label();
            this.timerGetRemoteSettings = new System.Windows.Forms.Timer(this.components);
            this.timerMouseMove = new System.Windows.Forms.Timer(this.components);
            this.panelInfo = new System.Windows.Forms.Panel();
            this.labelDisconnect = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelScreenName = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panelMain.SuspendLayout();
            this.panelInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.BackColor = System.Drawing.Color.White;
            this.panelMain.Controls.Add(this.labelDetails);
            this.panelMain.Controls.Add(this.labelMainMsg);
            this.panelMain.Name = "panelMain";
            // 
            // labelDetails
            // 
            resources.ApplyResources(this.labelDetails, "labelDetails");
            this.labelDetails.ForeColor = System.Drawing.Color.Gray;
            this.labelDetails.Name = "labelDetails";
            // 
            // labelMainMsg
            // 
            resources.ApplyResources(this.labelMainMsg, "labelMainMsg");
            this.labelMainMsg.Name = "labelMainMsg";
            // 
            // labelToggleAutostart
            // 
            resources.ApplyResources(this.labelToggleAutostart, "labelToggleAutostart");
            this.labelToggleAutostart.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelToggleAutostart.ForeColor = System.Drawing.Color.White;
            this.labelToggleAutostart.Name = "labelToggleAutostart";
            this.labelToggleAutostart.Click += new System.EventHandler(this.labelToggleAutostart_Click);
            // 
            // labelClose
            // 
            resources.ApplyResources(this.labelClose, "labelClose");
            this.labelClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelClose.ForeColor = System.Drawing.Color.White;
            this.labelClose.Name = "labelClose";
            this.labelClose.Click += new System.EventHandler(this.labelClose_Click);
            // 
            // timerGetRemoteSettings
            // 
            this.timerGetRemoteSettings.Enabled = true;
            this.timerGetRemoteSettings.Interval = 60000;
            this.timerGetRemoteSettings.Tick += new System.EventHandler(this.timerGetRemoteSettings_Tick);
            // 
            // timerMouseMove
            // 
            this.timerMouseMove.Enabled = true;
            this.timerMouseMove.Interval = 2000;
            this.timerMouseMove.Tick += new System.EventHandler(this.timerMouseMove_Tick);
            // 
            // panelInfo
            // 
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.panelInfo.Controls.Add(this.labelDisconnect);
            this.panelInfo.Controls.Add(this.labelVersion);
            this.panelInfo.Controls.Add(this.labelScreenName);
            this.panelInfo.Controls.Add(this.labelToggleAutostart);
            this.panelInfo.Controls.Add(this.pictureBox1);
            this.panelInfo.Controls.Add(this.labelClose);
            this.panelInfo.Name = "panelInfo";
            // 
            // labelDisconnect
            // 
            resources.ApplyResources(this.labelDisconnect, "labelDisconnect");
            this.labelDisconnect.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelDisconnect.ForeColor = System.Drawing.Color.White;
            this.labelDisconnect.Name = "labelDisconnect";
            this.labelDisconnect.Click += new System.EventHandler(this.labelDisconnect_Click);
            // 
            // labelVersion
            // 
            resources.ApplyResources(this.labelVersion, "labelVersion");
            this.labelVersion.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelVersion.ForeColor = System.Drawing.Color.White;
            this.labelVersion.Name = "labelVersion";
            // 
            // labelScreenName
            // 
            resources.ApplyResources(this.labelScreenName, "labelScreenName");
            this.labelScreenName.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelScreenName.ForeColor = System.Drawing.Color.White;
            this.labelScreenName.Name = "labelScreenName";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::QuadeRo.Properties.Resources.hummingbird;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelInfo);
            this.Controls.Add(this.panelMain);
            this.Name = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Label labelMainMsg;
        private System.Windows.Forms.Label labelClose;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer timerGetRemoteSettings;
        private System.Windows.Forms.Label labelDetails;
        private System.Windows.Forms.Label labelToggleAutostart;
        private System.Windows.Forms.Timer timerMouseMove;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Label labelScreenName;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelDisconnect;
    }
}
