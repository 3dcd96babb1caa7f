namespace RalnoBex.Forms
{
	partial class FrmMessageBox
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.pictureIcon = new System.Windows.Forms.PictureBox();
			this.lblText = new System.Windows.Forms.Label();
			this.btnFirst = new System.Windows.Forms.Button();
			this.btnSecond = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureIcon
			// 
			this.pictureIcon.Location = new System.Drawing.Point(16, 16);
			this.pictureIcon.Name = "pictureIcon";
			this.pictureIcon.Size = new System.Drawing.Size(32, 32);
			this.pictureIcon.TabIndex = 0;
			this.pictureIcon.TabStop = false;
			// 
			// lblText
			// 
			this.lblText.Location = new System.Drawing.Point(60, 16);
			this.lblText.MaximumSize = new System.Drawing.Size(520, 0);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(0, 20);
			this.lblText.TabIndex = 1;
			// 
			// btnFirst
			// 
			this.btnFirst.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFirst.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnFirst.Location = new System.Drawing.Point(174, 88);
			this.btnFirst.Name = "btnFirst";
			this.btnFirst.Size = new System.Drawing.Size(120, 36);
			this.btnFirst.TabIndex = 2;
			this.btnFirst.UseVisualStyleBackColor = true;
			// 
			// btnSecond
			// 
			this.btnSecond.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSecond.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnSecond.Location = new System.Drawing.Point(300, 88);
			this.btnSecond.Name = "btnSecond";
			this.btnSecond.Size = new System.Drawing.Size(120, 36);
			this.btnSecond.TabIndex = 3;
			this.btnSecond.UseVisualStyleBackColor = true;
			// 
			// FrmMessageBox
			// 
			this.AcceptButton = this.btnFirst;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(432, 136);
			this.Controls.Add(this.btnSecond);
			this.Controls.Add(this.btnFirst);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.pictureIcon);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmMessageBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.PictureBox pictureIcon;
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.Button btnFirst;
		private System.Windows.Forms.Button btnSecond;
	}
}
