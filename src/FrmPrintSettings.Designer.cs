namespace RalnoBex
{
    partial class FrmPrintSettings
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblPrinterName = new System.Windows.Forms.Label();
            this.btnSelectPrinter = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblHorizontalOffset = new System.Windows.Forms.Label();
            this.nudHorizontalOffset = new System.Windows.Forms.NumericUpDown();
            this.lblVerticalOffset = new System.Windows.Forms.Label();
            this.nudVerticalOffset = new System.Windows.Forms.NumericUpDown();
            this.lblScale = new System.Windows.Forms.Label();
            this.nudScale = new System.Windows.Forms.NumericUpDown();
            this.btnTestPrint = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudHorizontalOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudVerticalOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudScale)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblPrinterName);
            this.groupBox1.Controls.Add(this.btnSelectPrinter);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(560, 80);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Drucker";
            // 
            // lblPrinterName
            // 
            this.lblPrinterName.AutoEllipsis = true;
            this.lblPrinterName.Location = new System.Drawing.Point(14, 34);
            this.lblPrinterName.Name = "lblPrinterName";
            this.lblPrinterName.Size = new System.Drawing.Size(340, 24);
            this.lblPrinterName.TabIndex = 0;
            this.lblPrinterName.Text = "kein Drucker ausgewählt";
            // 
            // btnSelectPrinter
            // 
            this.btnSelectPrinter.Location = new System.Drawing.Point(370, 26);
            this.btnSelectPrinter.Name = "btnSelectPrinter";
            this.btnSelectPrinter.Size = new System.Drawing.Size(175, 40);
            this.btnSelectPrinter.TabIndex = 1;
            this.btnSelectPrinter.Text = "Drucker auswählen...";
            this.btnSelectPrinter.UseVisualStyleBackColor = true;
            this.btnSelectPrinter.Click += new System.EventHandler(this.btnSelectPrinter_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblHorizontalOffset);
            this.groupBox2.Controls.Add(this.nudHorizontalOffset);
            this.groupBox2.Controls.Add(this.lblVerticalOffset);
            this.groupBox2.Controls.Add(this.nudVerticalOffset);
            this.groupBox2.Controls.Add(this.lblScale);
            this.groupBox2.Controls.Add(this.nudScale);
            this.groupBox2.Location = new System.Drawing.Point(12, 104);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(560, 130);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Ausrichtung";
            // 
            // lblHorizontalOffset
            // 
            this.lblHorizontalOffset.Location = new System.Drawing.Point(14, 30);
            this.lblHorizontalOffset.Name = "lblHorizontalOffset";
            this.lblHorizontalOffset.Size = new System.Drawing.Size(300, 24);
            this.lblHorizontalOffset.TabIndex = 0;
            this.lblHorizontalOffset.Text = "Horizontaler Versatz (cm):";
            // 
            // nudHorizontalOffset
            // 
            this.nudHorizontalOffset.DecimalPlaces = 1;
            this.nudHorizontalOffset.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.nudHorizontalOffset.Location = new System.Drawing.Point(370, 28);
            this.nudHorizontalOffset.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudHorizontalOffset.Minimum = new decimal(new int[] { 5, 0, 0, -2147483648 });
            this.nudHorizontalOffset.Name = "nudHorizontalOffset";
            this.nudHorizontalOffset.Size = new System.Drawing.Size(80, 27);
            this.nudHorizontalOffset.TabIndex = 1;
            // 
            // lblVerticalOffset
            // 
            this.lblVerticalOffset.Location = new System.Drawing.Point(14, 62);
            this.lblVerticalOffset.Name = "lblVerticalOffset";
            this.lblVerticalOffset.Size = new System.Drawing.Size(300, 24);
            this.lblVerticalOffset.TabIndex = 2;
            this.lblVerticalOffset.Text = "Vertikaler Versatz (cm):";
            // 
            // nudVerticalOffset
            // 
            this.nudVerticalOffset.DecimalPlaces = 1;
            this.nudVerticalOffset.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.nudVerticalOffset.Location = new System.Drawing.Point(370, 60);
            this.nudVerticalOffset.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudVerticalOffset.Minimum = new decimal(new int[] { 5, 0, 0, -2147483648 });
            this.nudVerticalOffset.Name = "nudVerticalOffset";
            this.nudVerticalOffset.Size = new System.Drawing.Size(80, 27);
            this.nudVerticalOffset.TabIndex = 3;
            // 
            // lblScale
            // 
            this.lblScale.Location = new System.Drawing.Point(14, 94);
            this.lblScale.Name = "lblScale";
            this.lblScale.Size = new System.Drawing.Size(300, 24);
            this.lblScale.TabIndex = 4;
            this.lblScale.Text = "Skalierung (%):";
            // 
            // nudScale
            // 
            this.nudScale.Location = new System.Drawing.Point(370, 92);
            this.nudScale.Maximum = new decimal(new int[] { 150, 0, 0, 0 });
            this.nudScale.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            this.nudScale.Name = "nudScale";
            this.nudScale.Size = new System.Drawing.Size(80, 27);
            this.nudScale.TabIndex = 5;
            this.nudScale.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // btnTestPrint
            // 
            this.btnTestPrint.Location = new System.Drawing.Point(12, 248);
            this.btnTestPrint.Name = "btnTestPrint";
            this.btnTestPrint.Size = new System.Drawing.Size(175, 40);
            this.btnTestPrint.TabIndex = 2;
            this.btnTestPrint.Text = "Testdruck";
            this.btnTestPrint.UseVisualStyleBackColor = true;
            this.btnTestPrint.Click += new System.EventHandler(this.btnTestPrint_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(316, 248);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(125, 40);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(447, 248);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(125, 40);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FrmPrintSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(584, 300);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnTestPrint);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::RalnoBex.Properties.Resources.main_icon_16;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPrintSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Druckereinstellungen";
            this.Load += new System.EventHandler(this.FrmPrintSettings_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudHorizontalOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudVerticalOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudScale)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblPrinterName;
        private System.Windows.Forms.Button btnSelectPrinter;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lblHorizontalOffset;
        private System.Windows.Forms.NumericUpDown nudHorizontalOffset;
        private System.Windows.Forms.Label lblVerticalOffset;
        private System.Windows.Forms.NumericUpDown nudVerticalOffset;
        private System.Windows.Forms.Label lblScale;
        private System.Windows.Forms.NumericUpDown nudScale;
        private System.Windows.Forms.Button btnTestPrint;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
