namespace RalnoBex
{
	partial class FrmCardInfo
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
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.lblSerialNumber = new System.Windows.Forms.Label();
			this.lblValidity = new System.Windows.Forms.Label();
			this.lblVerbinde = new System.Windows.Forms.Label();
			this.lblPinEingabe = new System.Windows.Forms.Label();
			this.lblFalschePin = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::RalnoBex.Properties.Resources.smartcard_32;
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
			this.label1.Size = new System.Drawing.Size(110, 22);
			this.label1.TabIndex = 1;
			this.label1.Text = "Inhaber:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(56, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(110, 22);
			this.label2.TabIndex = 2;
			this.label2.Text = "Seriennummer:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(56, 60);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(110, 22);
			this.label3.TabIndex = 3;
			this.label3.Text = "Gültigkeit:";
			// 
			// lblName
			// 
			this.lblName.AutoEllipsis = true;
			this.lblName.Location = new System.Drawing.Point(172, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(300, 22);
			this.lblName.TabIndex = 4;
			// 
			// lblSerialNumber
			// 
			this.lblSerialNumber.AutoEllipsis = true;
			this.lblSerialNumber.Location = new System.Drawing.Point(172, 36);
			this.lblSerialNumber.Name = "lblSerialNumber";
			this.lblSerialNumber.Size = new System.Drawing.Size(300, 22);
			this.lblSerialNumber.TabIndex = 5;
			// 
			// lblValidity
			// 
			this.lblValidity.Location = new System.Drawing.Point(172, 60);
			this.lblValidity.Name = "lblValidity";
			this.lblValidity.Size = new System.Drawing.Size(300, 22);
			this.lblValidity.TabIndex = 6;
			// 
			// lblVerbinde
			// 
			this.lblVerbinde.Location = new System.Drawing.Point(12, 96);
			this.lblVerbinde.Name = "lblVerbinde";
			this.lblVerbinde.Size = new System.Drawing.Size(460, 22);
			this.lblVerbinde.TabIndex = 7;
			this.lblVerbinde.Text = "Verbindung zur Signaturkarte wird hergestellt...";
			this.lblVerbinde.Visible = false;
			// 
			// lblPinEingabe
			// 
			this.lblPinEingabe.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
			this.lblPinEingabe.Location = new System.Drawing.Point(12, 120);
			this.lblPinEingabe.Name = "lblPinEingabe";
			this.lblPinEingabe.Size = new System.Drawing.Size(460, 22);
			this.lblPinEingabe.TabIndex = 8;
			this.lblPinEingabe.Text = "Bitte geben Sie jetzt die PIN am Kartenlesegerät ein.";
			this.lblPinEingabe.Visible = false;
			// 
			// lblFalschePin
			// 
			this.lblFalschePin.ForeColor = System.Drawing.Color.Red;
			this.lblFalschePin.Location = new System.Drawing.Point(12, 144);
			this.lblFalschePin.Name = "lblFalschePin";
			this.lblFalschePin.Size = new System.Drawing.Size(460, 22);
			this.lblFalschePin.TabIndex = 9;
			this.lblFalschePin.Text = "Die PIN war falsch. Bitte geben Sie sie erneut ein.";
			this.lblFalschePin.Visible = false;
			// 
			// FrmCardInfo
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(484, 176);
			this.ControlBox = false;
			this.Controls.Add(this.lblFalschePin);
			this.Controls.Add(this.lblPinEingabe);
			this.Controls.Add(this.lblVerbinde);
			this.Controls.Add(this.lblValidity);
			this.Controls.Add(this.lblSerialNumber);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FrmCardInfo";
			this.ShowInTaskbar = false;
			this.Text = "Signaturkarte";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblSerialNumber;
		private System.Windows.Forms.Label lblValidity;
		private System.Windows.Forms.Label lblVerbinde;
		private System.Windows.Forms.Label lblPinEingabe;
		private System.Windows.Forms.Label lblFalschePin;
	}
}
