namespace DownloadPlayerWindows
{
    partial class FrmSplash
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSplash));
            this.PicLogo = new System.Windows.Forms.PictureBox();
            this.LblProgress = new System.Windows.Forms.Label();
            this.TmrLoadingCaption = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.PicLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // picLogo
            // 
            this.PicLogo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PicLogo.BackgroundImage")));
            this.PicLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.PicLogo.Location = new System.Drawing.Point(160, 120);
            this.PicLogo.Name = "PicLogo";
            this.PicLogo.Size = new System.Drawing.Size(300, 85);
            this.PicLogo.TabIndex = 0;
            this.PicLogo.TabStop = false;
            // 
            // LblProgress
            // 
            this.LblProgress.AutoEllipsis = true;
            this.LblProgress.BackColor = System.Drawing.Color.Transparent;
            this.LblProgress.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblProgress.ForeColor = System.Drawing.Color.White;
            this.LblProgress.Location = new System.Drawing.Point(9, 295);
            this.LblProgress.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblProgress.Name = "LblProgress";
            this.LblProgress.Size = new System.Drawing.Size(620, 22);
            this.LblProgress.TabIndex = 120;
            this.LblProgress.Text = "Loading...";
            this.LblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TmrLoadingCaption
            // 
            this.TmrLoadingCaption.Tick += new System.EventHandler(this.TmrLoadingCaption_Tick);
            // 
            // FrmSplash
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(43)))), ((int)(((byte)(56)))));
            this.ClientSize = new System.Drawing.Size(640, 320);
            this.Controls.Add(this.LblProgress);
            this.Controls.Add(this.PicLogo);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmSplash";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.FrmSplash_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PicLogo)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox PicLogo;
        private System.Windows.Forms.Label LblProgress;
        private System.Windows.Forms.Timer TmrLoadingCaption;
    }
}
