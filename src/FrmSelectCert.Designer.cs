namespace RalnoBex
{
	partial class FrmSelectCert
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
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lvCertificates = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValidFrom = new System.Windows.Forms.ColumnHeader();
			this.colValidUntil = new System.Windows.Forms.ColumnHeader();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::RalnoBex.Properties.Resources.certificate_32;
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(56, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(600, 40);
			this.label1.TabIndex = 1;
			this.label1.Text = "Es wurden mehrere Signaturzertifikate gefunden. Bitte wählen Sie das Zertifikat, mit dem Sie unterschreiben möchten.";
			// 
			// lvCertificates
			// 
			this.lvCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colValidFrom,
            this.colValidUntil});
			this.lvCertificates.FullRowSelect = true;
			this.lvCertificates.HideSelection = false;
			this.lvCertificates.Location = new System.Drawing.Point(12, 60);
			this.lvCertificates.MultiSelect = false;
			this.lvCertificates.Name = "lvCertificates";
			this.lvCertificates.Size = new System.Drawing.Size(644, 180);
			this.lvCertificates.TabIndex = 2;
			this.lvCertificates.UseCompatibleStateImageBehavior = false;
			this.lvCertificates.View = System.Windows.Forms.View.Details;
			this.lvCertificates.SelectedIndexChanged += new System.EventHandler(this.lvCertificates_SelectedIndexChanged);
			this.lvCertificates.DoubleClick += new System.EventHandler(this.btnOk_Click);
			// 
			// colName
			// 
			this.colName.Text = "Zertifikat";
			this.colName.Width = 440;
			// 
			// colValidFrom
			// 
			this.colValidFrom.Text = "Gültig ab";
			this.colValidFrom.Width = 95;
			// 
			// colValidUntil
			// 
			this.colValidUntil.Text = "Gültig bis";
			this.colValidUntil.Width = 95;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(400, 252);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(125, 36);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "Auswählen";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(531, 252);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(125, 36);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Abbrechen";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// FrmSelectCert
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(668, 300);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.lvCertificates);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = global::RalnoBex.Properties.Resources.main_icon_16;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmSelectCert";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Zertifikat auswählen";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lvCertificates;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colValidFrom;
		private System.Windows.Forms.ColumnHeader colValidUntil;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
	}
}
