namespace RalnoBex
{
    partial class FrmDualPrint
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
            this.btnPrint = new System.Windows.Forms.Button();
            this.pdgOriginal = new System.Windows.Forms.PrintDialog();
            this.pdgCopies = new System.Windows.Forms.PrintDialog();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblCopiesPrinterName = new System.Windows.Forms.Label();
            this.nudNumberOfCopies = new System.Windows.Forms.NumericUpDown();
            this.lblPrintCopies = new System.Windows.Forms.Label();
            this.btnSelectCopiesPrinter = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblOriginalPrinterName = new System.Windows.Forms.Label();
            this.cbPrintOriginal = new System.Windows.Forms.CheckBox();
            this.btnSelectOriginalPrinter = new System.Windows.Forms.Button();
            this.lblNoPrintsAvailable = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfCopies)).BeginInit();
            this.groupBox1.SuspendLayout();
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
            this.label1.Size = new System.Drawing.Size(320, 34);
            this.label1.TabIndex = 2;
            this.label1.Text = "Ursprungszeugnis drucken";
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
            // btnPrint
            // 
            this.btnPrint.Enabled = false;
            this.btnPrint.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnPrint.Location = new System.Drawing.Point(12, 77);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(104, 40);
            this.btnPrint.TabIndex = 9;
            this.btnPrint.Text = "Drucken";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // pdgOriginal
            // 
            this.pdgOriginal.AllowPrintToFile = false;
            this.pdgOriginal.UseEXDialog = true;
            // 
            // pdgCopies
            // 
            this.pdgCopies.AllowPrintToFile = false;
            this.pdgCopies.UseEXDialog = true;
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.lblCopiesPrinterName);
            this.groupBox2.Controls.Add(this.nudNumberOfCopies);
            this.groupBox2.Controls.Add(this.lblPrintCopies);
            this.groupBox2.Controls.Add(this.btnSelectCopiesPrinter);
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.groupBox2.Location = new System.Drawing.Point(12, 255);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(624, 102);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Durchschrift(en)";
            // 
            // lblCopiesPrinterName
            // 
            this.lblCopiesPrinterName.AutoSize = true;
            this.lblCopiesPrinterName.ForeColor = System.Drawing.Color.Red;
            this.lblCopiesPrinterName.Location = new System.Drawing.Point(63, 60);
            this.lblCopiesPrinterName.Name = "lblCopiesPrinterName";
            this.lblCopiesPrinterName.Size = new System.Drawing.Size(170, 20);
            this.lblCopiesPrinterName.TabIndex = 11;
            this.lblCopiesPrinterName.Text = "kein Drucker ausgewählt";
            // 
            // nudNumberOfCopies
            // 
            this.nudNumberOfCopies.Location = new System.Drawing.Point(17, 32);
            this.nudNumberOfCopies.Name = "nudNumberOfCopies";
            this.nudNumberOfCopies.Size = new System.Drawing.Size(33, 27);
            this.nudNumberOfCopies.TabIndex = 10;
            this.nudNumberOfCopies.ValueChanged += new System.EventHandler(this.nudPrintCopies_ValueChanged);
            // 
            // lblPrintCopies
            // 
            this.lblPrintCopies.AutoSize = true;
            this.lblPrintCopies.Location = new System.Drawing.Point(62, 35);
            this.lblPrintCopies.Name = "lblPrintCopies";
            this.lblPrintCopies.Size = new System.Drawing.Size(170, 20);
            this.lblPrintCopies.TabIndex = 9;
            this.lblPrintCopies.Text = "Exemplar(e) drucken auf";
            // 
            // btnSelectCopiesPrinter
            // 
            this.btnSelectCopiesPrinter.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnSelectCopiesPrinter.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnSelectCopiesPrinter.Location = new System.Drawing.Point(431, 40);
            this.btnSelectCopiesPrinter.Name = "btnSelectCopiesPrinter";
            this.btnSelectCopiesPrinter.Size = new System.Drawing.Size(175, 40);
            this.btnSelectCopiesPrinter.TabIndex = 8;
            this.btnSelectCopiesPrinter.Text = "Druckereinstellungen...";
            this.btnSelectCopiesPrinter.UseVisualStyleBackColor = true;
            this.btnSelectCopiesPrinter.Click += new System.EventHandler(this.btnSelectCopyPrinter_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblOriginalPrinterName);
            this.groupBox1.Controls.Add(this.cbPrintOriginal);
            this.groupBox1.Controls.Add(this.btnSelectOriginalPrinter);
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.groupBox1.Location = new System.Drawing.Point(12, 136);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(624, 102);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Original";
            // 
            // lblOriginalPrinterName
            // 
            this.lblOriginalPrinterName.AutoSize = true;
            this.lblOriginalPrinterName.ForeColor = System.Drawing.Color.Red;
            this.lblOriginalPrinterName.Location = new System.Drawing.Point(34, 59);
            this.lblOriginalPrinterName.Name = "lblOriginalPrinterName";
            this.lblOriginalPrinterName.Size = new System.Drawing.Size(170, 20);
            this.lblOriginalPrinterName.TabIndex = 12;
            this.lblOriginalPrinterName.Text = "kein Drucker ausgewählt";
            // 
            // cbPrintOriginal
            // 
            this.cbPrintOriginal.AutoSize = true;
            this.cbPrintOriginal.Checked = true;
            this.cbPrintOriginal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbPrintOriginal.Location = new System.Drawing.Point(17, 31);
            this.cbPrintOriginal.Name = "cbPrintOriginal";
            this.cbPrintOriginal.Size = new System.Drawing.Size(171, 24);
            this.cbPrintOriginal.TabIndex = 9;
            this.cbPrintOriginal.Text = "Exemplar drucken auf";
            this.cbPrintOriginal.UseVisualStyleBackColor = true;
            this.cbPrintOriginal.CheckedChanged += new System.EventHandler(this.cbPrintOriginal_CheckedChanged);
            // 
            // btnSelectOriginalPrinter
            // 
            this.btnSelectOriginalPrinter.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnSelectOriginalPrinter.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnSelectOriginalPrinter.Location = new System.Drawing.Point(431, 39);
            this.btnSelectOriginalPrinter.Name = "btnSelectOriginalPrinter";
            this.btnSelectOriginalPrinter.Size = new System.Drawing.Size(175, 40);
            this.btnSelectOriginalPrinter.TabIndex = 8;
            this.btnSelectOriginalPrinter.Text = "Druckereinstellungen...";
            this.btnSelectOriginalPrinter.UseVisualStyleBackColor = true;
            this.btnSelectOriginalPrinter.Click += new System.EventHandler(this.btnSelectOriginalPrinter_Click);
            // 
            // lblNoPrintsAvailable
            // 
            this.lblNoPrintsAvailable.AutoSize = true;
            this.lblNoPrintsAvailable.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNoPrintsAvailable.ForeColor = System.Drawing.Color.Red;
            this.lblNoPrintsAvailable.Location = new System.Drawing.Point(122, 77);
            this.lblNoPrintsAvailable.Name = "lblNoPrintsAvailable";
            this.lblNoPrintsAvailable.Size = new System.Drawing.Size(478, 40);
            this.lblNoPrintsAvailable.TabIndex = 12;
            this.lblNoPrintsAvailable.Text = global::RalnoBex.Properties.TextResource.MsgNoOriginalPrintLeft;
            this.lblNoPrintsAvailable.Visible = false;
            // 
            // FrmDualPrint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(648, 378);
            this.Controls.Add(this.lblNoPrintsAvailable);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::RalnoBex.Properties.Resources.main_icon_16;
            this.Name = "FrmDualPrint";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = global::RalnoBex.Services.AppName.GetProductNameWithVersion();
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmDualPrint_FormClosing);
            this.Shown += new System.EventHandler(this.FrmDualPrint_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfCopies)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.PrintDialog pdgOriginal;
        private System.Windows.Forms.PrintDialog pdgCopies;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lblCopiesPrinterName;
        private System.Windows.Forms.NumericUpDown nudNumberOfCopies;
        private System.Windows.Forms.Label lblPrintCopies;
        private System.Windows.Forms.Button btnSelectCopiesPrinter;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblOriginalPrinterName;
        private System.Windows.Forms.CheckBox cbPrintOriginal;
        private System.Windows.Forms.Button btnSelectOriginalPrinter;
        private System.Windows.Forms.Label lblNoPrintsAvailable;
    }
}
