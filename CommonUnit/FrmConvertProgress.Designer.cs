namespace CommonUnit
{
    partial class FrmConvertProgress
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlProgress = new WUL.Forms.WSPanel();
            this.lblNote = new System.Windows.Forms.Label();
            this.pnlOpenFolder = new WUL.Forms.WSPanel();
            this.cbHint = new WUL.Forms.WSCheckBox();
            this.lblOpenFolder = new System.Windows.Forms.Label();
            this.lblFileName = new System.Windows.Forms.Label();
            this.btnLater = new WUL.Forms.WSButton();
            this.btnYes = new WUL.Forms.WSButton();
            this.btnCancel = new WUL.Forms.WSButton();
            this.pbProgress = new WUL.Forms.WSProgressBar();
            this.pnlProgress.SuspendLayout();
            this.pnlOpenFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlProgress
            // 
            this.pnlProgress.BackgroundSkin = "";
            this.pnlProgress.Controls.Add(this.lblNote);
            this.pnlProgress.Controls.Add(this.pnlOpenFolder);
            this.pnlProgress.Controls.Add(this.btnCancel);
            this.pnlProgress.Controls.Add(this.pbProgress);
            this.pnlProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProgress.Location = new System.Drawing.Point(0, 0);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(376, 124);
            this.pnlProgress.TabIndex = 2;
            // 
            // lblNote
            // 
            this.lblNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNote.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(15, 25);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(342, 18);
            this.lblNote.TabIndex = 4;
            this.lblNote.Text = "Please wait...";
            // 
            // pnlOpenFolder
            // 
            this.pnlOpenFolder.BackgroundSkin = "";
            this.pnlOpenFolder.Controls.Add(this.cbHint);
            this.pnlOpenFolder.Controls.Add(this.lblOpenFolder);
            this.pnlOpenFolder.Controls.Add(this.lblFileName);
            this.pnlOpenFolder.Controls.Add(this.btnLater);
            this.pnlOpenFolder.Controls.Add(this.btnYes);
            this.pnlOpenFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOpenFolder.Location = new System.Drawing.Point(0, 0);
            this.pnlOpenFolder.Name = "pnlOpenFolder";
            this.pnlOpenFolder.Size = new System.Drawing.Size(376, 124);
            this.pnlOpenFolder.TabIndex = 3;
            this.pnlOpenFolder.Visible = false;
            // 
            // cbHint
            // 
            this.cbHint.AutoSize = true;
            this.cbHint.BackColor = System.Drawing.Color.Transparent;
            this.cbHint.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbHint.Location = new System.Drawing.Point(42, 62);
            this.cbHint.Name = "cbHint";
            this.cbHint.Size = new System.Drawing.Size(246, 18);
            this.cbHint.TabIndex = 3;
            this.cbHint.Text = "Remember this option. Do not ask again";
            this.cbHint.UseVisualStyleBackColor = true;
            this.cbHint.Click += new System.EventHandler(this.cbHint_Click);
            // 
            // lblOpenFolder
            // 
            this.lblOpenFolder.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOpenFolder.Location = new System.Drawing.Point(39, 40);
            this.lblOpenFolder.Name = "lblOpenFolder";
            this.lblOpenFolder.Size = new System.Drawing.Size(307, 17);
            this.lblOpenFolder.TabIndex = 1;
            this.lblOpenFolder.Text = "Do you want to open the target folder now?";
            // 
            // lblFileName
            // 
            this.lblFileName.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileName.Location = new System.Drawing.Point(39, 9);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(318, 34);
            this.lblFileName.TabIndex = 1;
            this.lblFileName.Text = "xxx.epub has been built successfully!";
            // 
            // btnLater
            // 
            this.btnLater.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLater.BackColor = System.Drawing.Color.Transparent;
            this.btnLater.BackgroundSkin = "btnLater";
            this.btnLater.GlyphSkin = "";
            this.btnLater.Location = new System.Drawing.Point(299, 90);
            this.btnLater.Name = "btnLater";
            this.btnLater.Size = new System.Drawing.Size(65, 22);
            this.btnLater.TabIndex = 0;
            this.btnLater.UseVisualStyleBackColor = true;
            this.btnLater.Click += new System.EventHandler(this.btnLater_Click);
            // 
            // btnYes
            // 
            this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYes.BackColor = System.Drawing.Color.Transparent;
            this.btnYes.BackgroundSkin = "btnYes";
            this.btnYes.GlyphSkin = "";
            this.btnYes.Location = new System.Drawing.Point(228, 90);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(65, 22);
            this.btnYes.TabIndex = 0;
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BackgroundSkin = "btnCancel";
            this.btnCancel.GlyphSkin = "";
            this.btnCancel.Location = new System.Drawing.Point(277, 90);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 22);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pbProgress
            // 
            this.pbProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pbProgress.BackColor = System.Drawing.Color.Transparent;
            this.pbProgress.Location = new System.Drawing.Point(18, 57);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(337, 23);
            this.pbProgress.TabIndex = 2;
            // 
            // FrmConvertProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(376, 124);
            this.Controls.Add(this.pnlProgress);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmConvertProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Building EPUB";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmConvertProgress_FormClosing);
            this.pnlProgress.ResumeLayout(false);
            this.pnlOpenFolder.ResumeLayout(false);
            this.pnlOpenFolder.PerformLayout();
            this.ResumeLayout(false);

        }

        private WUL.Forms.WSPanel pnlProgress;
        private WUL.Forms.WSButton btnCancel;
        private WUL.Forms.WSProgressBar pbProgress;
        private WUL.Forms.WSPanel pnlOpenFolder;
        private WUL.Forms.WSButton btnLater;
        private WUL.Forms.WSButton btnYes;
        private System.Windows.Forms.Label lblOpenFolder;
        private System.Windows.Forms.Label lblFileName;
        private WUL.Forms.WSCheckBox cbHint;
        private System.Windows.Forms.Label lblNote;
    }
}
