namespace RalnoBex
{
	partial class FrmSign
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
			// Designer components are disposed only on an explicit Dispose, not from the
			// finalizer.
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.veldazaLogo = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnDemoSign = new System.Windows.Forms.Button();
			this.btnDownload = new System.Windows.Forms.Button();
			this.btnSign = new System.Windows.Forms.Button();
			this.viewer = new RalnoBex.DocumentViewer();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.veldazaLogo)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.pictureBox2);
			this.panel1.Controls.Add(this.veldazaLogo);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1050, 61);
			this.panel1.TabIndex = 1;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.DarkGray;
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(0, 60);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(1050, 1);
			this.panel3.TabIndex = 3;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = global::RalnoBex.Properties.Resources.cert_icon;
			this.pictureBox2.Location = new System.Drawing.Point(12, 13);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(52, 34);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 1;
			this.pictureBox2.TabStop = false;
			// 
			// veldazaLogo
			// 
			this.veldazaLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.veldazaLogo.Image = global::RalnoBex.Properties.Resources.ihkgfilogo;
			this.veldazaLogo.Location = new System.Drawing.Point(881, 12);
			this.veldazaLogo.Name = "veldazaLogo";
			this.veldazaLogo.Size = new System.Drawing.Size(155, 40);
			this.veldazaLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.veldazaLogo.TabIndex = 0;
			this.veldazaLogo.TabStop = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Segoe UI Semibold", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(70, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(320, 34);
			this.label1.TabIndex = 2;
			this.label1.Text = "Dokument signieren";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btnDemoSign);
			this.panel2.Controls.Add(this.btnDownload);
			this.panel2.Controls.Add(this.btnSign);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 61);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(1050, 68);
			this.panel2.TabIndex = 3;
			// 
			// btnDemoSign
			// 
			this.btnDemoSign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDemoSign.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnDemoSign.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnDemoSign.Image = global::RalnoBex.Properties.Resources.smartcard_16;
			this.btnDemoSign.Location = new System.Drawing.Point(897, 13);
			this.btnDemoSign.Name = "btnDemoSign";
			this.btnDemoSign.Size = new System.Drawing.Size(139, 44);
			this.btnDemoSign.TabIndex = 5;
			this.btnDemoSign.Text = "Demo-Signatur";
			this.btnDemoSign.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnDemoSign.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnDemoSign.UseVisualStyleBackColor = true;
			this.btnDemoSign.Visible = false;
			this.btnDemoSign.Click += new System.EventHandler(this.btnDemoSign_Click);
			// 
			// btnDownload
			// 
			this.btnDownload.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnDownload.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnDownload.Image = global::RalnoBex.Properties.Resources.document_down_16;
			this.btnDownload.Location = new System.Drawing.Point(262, 13);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new System.Drawing.Size(144, 44);
			this.btnDownload.TabIndex = 4;
			this.btnDownload.Text = "PDF-Download ";
			this.btnDownload.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnDownload.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnDownload.UseVisualStyleBackColor = true;
			this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
			// 
			// btnSign
			// 
			this.btnSign.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnSign.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSign.Image = global::RalnoBex.Properties.Resources.smartcard_16;
			this.btnSign.Location = new System.Drawing.Point(12, 13);
			this.btnSign.Name = "btnSign";
			this.btnSign.Size = new System.Drawing.Size(244, 44);
			this.btnSign.TabIndex = 0;
			this.btnSign.Text = "Unterschreiben";
			this.btnSign.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnSign.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnSign.UseVisualStyleBackColor = true;
			this.btnSign.Click += new System.EventHandler(this.btnSign_Click);
			// 
			// viewer
			// 
			this.viewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewer.Location = new System.Drawing.Point(0, 129);
			this.viewer.Margin = new System.Windows.Forms.Padding(37, 157, 37, 157);
			this.viewer.Name = "viewer";
			this.viewer.Size = new System.Drawing.Size(1050, 620);
			this.viewer.TabIndex = 4;
			// 
			// FrmSign
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(1050, 749);
			this.Controls.Add(this.viewer);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = global::RalnoBex.Properties.Resources.main_icon_16;
			this.MinimumSize = new System.Drawing.Size(800, 500);
			this.Name = "FrmSign";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = global::RalnoBex.Services.AppName.GetProductNameWithVersion();
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmSign_FormClosing);
			this.Load += new System.EventHandler(this.FrmSign_Load);
			this.Shown += new System.EventHandler(this.FrmSign_Shown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.veldazaLogo)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox veldazaLogo;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnSign;
		private System.Windows.Forms.Button btnDownload;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button btnDemoSign;
		private DocumentViewer viewer;
	}
}
