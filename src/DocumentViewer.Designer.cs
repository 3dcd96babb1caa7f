namespace RalnoBex
{
    partial class DocumentViewer
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelDocument = new System.Windows.Forms.Panel();
            this.btnZoomIn = new System.Windows.Forms.Button();
            this.btnZoomFit = new System.Windows.Forms.Button();
            this.btnZoomOut = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);

            this.panelDocument.SuspendLayout();
            this.SuspendLayout();

            this.panelDocument.AutoScroll = true;
            this.panelDocument.AutoScrollMargin = new System.Drawing.Size(10, 10);
            this.panelDocument.BackColor = System.Drawing.Color.LightSlateGray;
            this.panelDocument.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDocument.Location = new System.Drawing.Point(0, 0);
            this.panelDocument.Name = "panelDocument";
            this.panelDocument.Padding = new System.Windows.Forms.Padding(5);
            this.panelDocument.Size = new System.Drawing.Size(693, 490);
            this.panelDocument.TabIndex = 3;
            this.panelDocument.Layout += new System.Windows.Forms.LayoutEventHandler(this.panelDocument_Layout);
            this.panelDocument.Resize += new System.EventHandler(this.panelDocument_Resize);
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.Image = global::RalnoBex.Properties.Resources.zoom_in_16;
            this.btnZoomIn.Location = new System.Drawing.Point(9, 9);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnZoomIn.Size = new System.Drawing.Size(32, 30);
            this.btnZoomIn.TabIndex = 2;
            this.toolTip.SetToolTip(this.btnZoomIn, "Vergrößern");
            this.btnZoomIn.UseVisualStyleBackColor = true;
            this.btnZoomIn.Click += new System.EventHandler(this.btnZoomIn_Click);
            // 
            // btnZoomFit
            // 
            this.btnZoomFit.Image = global::RalnoBex.Properties.Resources.view_1_1_16;
            this.btnZoomFit.Location = new System.Drawing.Point(9, 45);
            this.btnZoomFit.Name = "btnZoomFit";
            this.btnZoomFit.Size = new System.Drawing.Size(32, 30);
            this.btnZoomFit.TabIndex = 1;
            this.toolTip.SetToolTip(this.btnZoomFit, "An Seite anpassen");
            this.btnZoomFit.UseVisualStyleBackColor = true;
            this.btnZoomFit.Click += new System.EventHandler(this.btnZoomFit_Click);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.Image = global::RalnoBex.Properties.Resources.zoom_out_16;
            this.btnZoomOut.Location = new System.Drawing.Point(9, 81);
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Size = new System.Drawing.Size(32, 30);
            this.btnZoomOut.TabIndex = 0;
            this.toolTip.SetToolTip(this.btnZoomOut, "Verkleinern");
            this.btnZoomOut.UseVisualStyleBackColor = true;
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // DocumentViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnZoomIn);
            this.Controls.Add(this.btnZoomFit);
            this.Controls.Add(this.btnZoomOut);
            this.Controls.Add(this.panelDocument);
            this.Name = "DocumentViewer";
            this.Size = new System.Drawing.Size(693, 490);
            this.panelDocument.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel panelDocument;
        private System.Windows.Forms.Button btnZoomOut;
        private System.Windows.Forms.Button btnZoomFit;
        private System.Windows.Forms.Button btnZoomIn;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
