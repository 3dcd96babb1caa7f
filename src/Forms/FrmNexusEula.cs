/*
 * Modal dialog that shows a licence document in a DocumentViewer and lets the user accept, decline
 * or save it. The accept and decline buttons carry OK and Cancel as their DialogResult and are
 * also the form's AcceptButton and CancelButton, so Enter and Esc act like them. Saving leaves the
 * dialog open.
 */
using RalnoBex.NexusCheck;
using RalnoBex.Services;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalnoBex.Forms
{
    /// <summary>
    /// Zeigt das EULA von Nexus Personal
    /// </summary>
    public class FrmNexusEula : Form
    {
        #region Fields

        private IContainer components;
        private DocumentViewer documentViewer;

        #endregion

        #region private

        private Panel panel1;
        private Button btnAblehnen;
        private Button btnAnnehmen;
        private Button btnSpeichern;
        private Panel panel2;
        private Label labHinweis;

        private FrmNexusEula(AntragDokument dokument)
        {
            InitializeComponent();
            LoadEula(dokument);
        }

        private AntragDokument EulaDokument { get; set; }

        private void LoadEula(AntragDokument dokument)
        {
            EulaDokument = dokument;
            documentViewer.LoadDocument(dokument);
        }

        #endregion

        #region public

        /// <summary>
        /// Creates, shows and disposes the dialog in one call, and callers branch on the returned
        /// OK or Cancel.
        /// </summary>
        public static DialogResult ShowModal(AntragDokument dokument)
        {
            using (var frmNexusEula = new FrmNexusEula(dokument))
            {
                return frmNexusEula.ShowDialog();
            }
        }

        #endregion

        #region GUI Callbacks

        /// <summary>
        /// This button has no DialogResult, so saving the kept document does not close the dialog.
        /// </summary>
        private void btnSpeichern_Click(object sender, System.EventArgs e)
        {
            var saver = new FileSaveProvider();
            saver.Save(EulaDokument, "EULA speichern");
        }

        #endregion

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
            this.documentViewer = new DocumentViewer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnAblehnen = new System.Windows.Forms.Button();
            this.btnAnnehmen = new System.Windows.Forms.Button();
            this.btnSpeichern = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labHinweis = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // documentViewer
            // 
            this.documentViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentViewer.Location = new System.Drawing.Point(0, 54);
            this.documentViewer.Margin = new System.Windows.Forms.Padding(8720, 563482, 8720, 563482);
            this.documentViewer.Name = "documentViewer";
            this.documentViewer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.documentViewer.Size = new System.Drawing.Size(800, 516);
            this.documentViewer.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnAblehnen);
            this.panel1.Controls.Add(this.btnAnnehmen);
            this.panel1.Controls.Add(this.btnSpeichern);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 570);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 68);
            this.panel1.TabIndex = 6;
            // 
            // btnAblehnen
            // 
            this.btnAblehnen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAblehnen.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnAblehnen.Location = new System.Drawing.Point(432, 16);
            this.btnAblehnen.Name = "btnAblehnen";
            this.btnAblehnen.Size = new System.Drawing.Size(175, 40);
            this.btnAblehnen.TabIndex = 2;
            this.btnAblehnen.Text = "Ablehnen";
            this.btnAblehnen.UseVisualStyleBackColor = true;
            // 
            // btnAnnehmen
            // 
            this.btnAnnehmen.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAnnehmen.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnAnnehmen.Location = new System.Drawing.Point(613, 16);
            this.btnAnnehmen.Name = "btnAnnehmen";
            this.btnAnnehmen.Size = new System.Drawing.Size(175, 40);
            this.btnAnnehmen.TabIndex = 1;
            this.btnAnnehmen.Text = "Annehmen";
            this.btnAnnehmen.UseVisualStyleBackColor = true;
            // 
            // btnSpeichern
            // 
            this.btnSpeichern.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnSpeichern.Location = new System.Drawing.Point(12, 16);
            this.btnSpeichern.Name = "btnSpeichern";
            this.btnSpeichern.Size = new System.Drawing.Size(175, 40);
            this.btnSpeichern.TabIndex = 0;
            this.btnSpeichern.Text = "EULA speichern";
            this.btnSpeichern.UseVisualStyleBackColor = true;
            this.btnSpeichern.Click += new System.EventHandler(this.btnSpeichern_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Info;
            this.panel2.Controls.Add(this.labHinweis);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(800, 54);
            this.panel2.TabIndex = 7;
            // 
            // labHinweis
            // 
            this.labHinweis.AutoSize = true;
            this.labHinweis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labHinweis.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.labHinweis.Location = new System.Drawing.Point(0, 0);
            this.labHinweis.MaximumSize = new System.Drawing.Size(850, 0);
            this.labHinweis.Name = "labHinweis";
            this.labHinweis.Padding = new System.Windows.Forms.Padding(5);
            this.labHinweis.Size = new System.Drawing.Size(800, 50);
            this.labHinweis.TabIndex = 0;
            this.labHinweis.Text = "Sie müssen den Bestimmungen der Endnutzerlizenzbedingungen (\"EULA\") für Nexus Pe" +
    "rsonal zustimmen. Falls Sie den Bestimmungen nicht zustimmen, wird die Installat" +
    "ion beendet.";
            // 
            // FrmNexusEula
            // 
            this.AcceptButton = this.btnAnnehmen;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnAblehnen;
            this.ClientSize = new System.Drawing.Size(800, 638);
            this.Controls.Add(this.documentViewer);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmNexusEula";
            this.Text = "Nexus Personal EULA";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
