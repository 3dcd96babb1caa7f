namespace RalnoBex
{
    partial class FrmSetup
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblOriginalPrinterName = new System.Windows.Forms.Label();
            this.btnSelectOriginalPrinter = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblCopiesPrinterName = new System.Windows.Forms.Label();
            this.btnSelectCopiesPrinter = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lblDocumentPrinterName = new System.Windows.Forms.Label();
            this.btnSelectDocumentPrinter = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(648, 61);
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Segoe UI Semibold", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(70, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(380, 34);
            this.label1.TabIndex = 2;
            this.label1.Text = "Druckereinstellungen";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::RalnoBex.Properties.Resources.printer2_48;
            this.pictureBox2.Location = new System.Drawing.Point(12, 8);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(48, 48);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 1;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::RalnoBex.Properties.Resources.ihkgfilogo;
            this.pictureBox1.Location = new System.Drawing.Point(481, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(155, 40);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnClose.Location = new System.Drawing.Point(532, 370);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(104, 40);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "Schließen";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblOriginalPrinterName);
            this.groupBox1.Controls.Add(this.btnSelectOriginalPrinter);
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.groupBox1.Location = new System.Drawing.Point(12, 80);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(624, 84);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "UZ-Originale";
            // 
            // lblOriginalPrinterName
            // 
            this.lblOriginalPrinterName.AutoSize = true;
            this.lblOriginalPrinterName.ForeColor = System.Drawing.Color.Red;
            this.lblOriginalPrinterName.Location = new System.Drawing.Point(17, 38);
            this.lblOriginalPrinterName.Name = "lblOriginalPrinterName";
            this.lblOriginalPrinterName.Size = new System.Drawing.Size(170, 20);
            this.lblOriginalPrinterName.TabIndex = 0;
            this.lblOriginalPrinterName.Text = "kein Drucker ausgewählt";
            // 
            // btnSelectOriginalPrinter
            // 
            this.btnSelectOriginalPrinter.Location = new System.Drawing.Point(431, 28);
            this.btnSelectOriginalPrinter.Name = "btnSelectOriginalPrinter";
            this.btnSelectOriginalPrinter.Size = new System.Drawing.Size(175, 40);
            this.btnSelectOriginalPrinter.TabIndex = 1;
            this.btnSelectOriginalPrinter.Text = "Druckereinstellungen...";
            this.btnSelectOriginalPrinter.UseVisualStyleBackColor = true;
            this.btnSelectOriginalPrinter.Click += new System.EventHandler(this.btnSelectOriginalPrinter_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblCopiesPrinterName);
            this.groupBox2.Controls.Add(this.btnSelectCopiesPrinter);
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.groupBox2.Location = new System.Drawing.Point(12, 176);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(624, 84);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "UZ-Kopien (Durchschriften)";
            // 
            // lblCopiesPrinterName
            // 
            this.lblCopiesPrinterName.AutoSize = true;
            this.lblCopiesPrinterName.ForeColor = System.Drawing.Color.Red;
            this.lblCopiesPrinterName.Location = new System.Drawing.Point(17, 38);
            this.lblCopiesPrinterName.Name = "lblCopiesPrinterName";
            this.lblCopiesPrinterName.Size = new System.Drawing.Size(170, 20);
            this.lblCopiesPrinterName.TabIndex = 0;
            this.lblCopiesPrinterName.Text = "kein Drucker ausgewählt";
            // 
            // btnSelectCopiesPrinter
            // 
            this.btnSelectCopiesPrinter.Location = new System.Drawing.Point(431, 28);
            this.btnSelectCopiesPrinter.Name = "btnSelectCopiesPrinter";
            this.btnSelectCopiesPrinter.Size = new System.Drawing.Size(175, 40);
            this.btnSelectCopiesPrinter.TabIndex = 1;
            this.btnSelectCopiesPrinter.Text = "Druckereinstellungen...";
            this.btnSelectCopiesPrinter.UseVisualStyleBackColor = true;
            this.btnSelectCopiesPrinter.Click += new System.EventHandler(this.btnSelectCopiesPrinter_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lblDocumentPrinterName);
            this.groupBox3.Controls.Add(this.btnSelectDocumentPrinter);
            this.groupBox3.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.groupBox3.Location = new System.Drawing.Point(12, 272);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(624, 84);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Weitere Dokumente";
            // 
            // lblDocumentPrinterName
            // 
            this.lblDocumentPrinterName.AutoSize = true;
            this.lblDocumentPrinterName.ForeColor = System.Drawing.Color.Red;
            this.lblDocumentPrinterName.Location = new System.Drawing.Point(17, 38);
            this.lblDocumentPrinterName.Name = "lblDocumentPrinterName";
            this.lblDocumentPrinterName.Size = new System.Drawing.Size(170, 20);
            this.lblDocumentPrinterName.TabIndex = 0;
            this.lblDocumentPrinterName.Text = "kein Drucker ausgewählt";
            // 
            // btnSelectDocumentPrinter
            // 
            this.btnSelectDocumentPrinter.Location = new System.Drawing.Point(431, 28);
            this.btnSelectDocumentPrinter.Name = "btnSelectDocumentPrinter";
            this.btnSelectDocumentPrinter.Size = new System.Drawing.Size(175, 40);
            this.btnSelectDocumentPrinter.TabIndex = 1;
            this.btnSelectDocumentPrinter.Text = "Druckereinstellungen...";
            this.btnSelectDocumentPrinter.UseVisualStyleBackColor = true;
            this.btnSelectDocumentPrinter.Click += new System.EventHandler(this.btnSelectDocumentPrinter_Click);
            // 
            // FrmSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(648, 422);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::RalnoBex.Properties.Resources.main_icon_16;
            this.MaximizeBox = false;
            this.Name = "FrmSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = global::RalnoBex.Services.AppName.GetProductNameWithVersion();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblOriginalPrinterName;
        private System.Windows.Forms.Button btnSelectOriginalPrinter;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lblCopiesPrinterName;
        private System.Windows.Forms.Button btnSelectCopiesPrinter;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label lblDocumentPrinterName;
        private System.Windows.Forms.Button btnSelectDocumentPrinter;
    }
}
