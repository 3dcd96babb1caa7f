/*
 * Loads a document for signing through a SignatureConnector, shows it, and runs the signing with a
 * smart card or, in demo mode, a demo certificate. The constructor subscribes to the connector's
 * events, Shown starts the fetch, and the fetch-complete handler stores the document and shows
 * either the viewer or a hint panel. A sign click starts a worker thread that searches
 * certificates, builds a SignatureProcess and uploads the result. The signature-check event then
 * re-enables the buttons on failure or exits the application on success. progForm, currentDocument
 * and signFormClose are shared across these paths, and UI changes are routed through OnUIThread.
 */
using RalnoBex.Connector;
using RalnoBex.Connector.Dtos.Sig.Nexus;
using RalnoBex.Crypto;
using RalnoBex.Model;
using RalnoBex.NexusCheck;
using RalnoBex.Properties;
using RalnoBex.Services;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace RalnoBex
{
	public partial class FrmSign : Form
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(FrmSign));

		/// <summary>
		/// Caption for the error boxes shown by the certificate searcher's error callback and by
		/// ShowSigningError.
		/// </summary>
		private static readonly string SIG_IMPOSSIBLE = "Signatur nicht möglich";

		private readonly SignatureConnector connector;
		private readonly RalnoBex.Services.NexusVersionService nexusVersionService;
		/// <summary>
		/// Null while no progress window is open. ShowProgressForm creates it and disables this
		/// form; CloseProgressForm closes it, sets it back to null and re-enables the form.
		/// </summary>
		private FrmProgress progForm;
		/// <summary>
		/// Set only by the first fetch completion and read by the download button and by
		/// TryExecuteSignature.
		/// </summary>
		private AntragSignaturDokument currentDocument;
		private bool signFormClose;

		public FrmSign(SignatureConnector connector)
		{
			InitializeComponent();
			nexusVersionService = Tools.NexusVersionService;
			// The demo button appears only in demo mode, so its handler's own IsDemoMode check is
			// a second guard.
			btnDemoSign.Visible = connector.IsDemoMode;
			this.connector = connector;
			this.connector.FetchComplete += connector_Complete;
			this.connector.Error += connector_Error;
			this.connector.Progress += connector_Progress;
			this.connector.ProgressComplete += Connector_ProgressComplete;
			this.connector.SignatureCheckComplete += connector_SignatureCheckComplete;
			// The first mode that matches sets the button caption; if none match, the designer
			// text stays.
			if (this.connector.IsBewilligen()) btnSign.Text = "Antrag bewilligen";
			else if (this.connector.IsEinreichen()) btnSign.Text = "Antrag stellen";
			else if (this.connector.IsAblehnen()) btnSign.Text = "Antrag ablehnen";
			else if (this.connector.IsAnullieren()) btnSign.Text = "Ungültig erklären";
			else if (this.connector.IsAendernSB()) btnSign.Text = "UZ ändern";
		}

		private void Connector_ProgressComplete()
		{
			CloseProgressForm();
		}

		private void FrmSign_Load(object sender, EventArgs e)
		{
		}

		private void FrmSign_Shown(object sender, EventArgs e)
		{
			// The fetch starts only once the form is shown, so its window handle exists when
			// callbacks Invoke onto it.
			connector.FetchSignaturDataAsync();
		}

		private void connector_Complete()
		{
			CloseProgressForm();

			// Only the first completion is used; later ones neither replace the document nor start
			// a second signature.
			if (currentDocument == null) {
				currentDocument = connector.SignatureDocument;
				if (currentDocument.PdfDocument == null) {
					// PDF document could not be loaded for some reason

					// Instead of the viewer control, we display a hint...

					// Select reason
					var reason = currentDocument.FileSize == 0 ? MissingPdfReason.Unavailable : MissingPdfReason.Unsupported;

					// FileSize 0 selects Unavailable, which shows the "preview disabled" text; any
					// other size selects Unsupported. For example, a 0-byte document shows the
					// settings hint.
					OnUIThread(() => ReplaceViewerWithHint(reason));
				}

				OnUIThread(() => viewer.LoadDocument(currentDocument));

				// With no PDF there is nothing to review, so signing starts at once; in demo mode
				// a missing card falls through to the demo certificate.
				if (currentDocument.PdfDocument == null)
					// Normally, we start the signature on template loading.
					// Here, we have deviated from this policy.
					StartSignature(connector.IsDemoMode);
			}
		}

		/// <summary>
		/// Removes the viewer, hides the download button, moves the demo button into its slot and
		/// lowers the minimum height to 240. It then adds a label panel at the viewer's old z-order
		/// index. Docking works through that order, so the Fill panel keeps the space below the
		/// button bar.
		/// </summary>
		private void ReplaceViewerWithHint(MissingPdfReason reason)
		{
			// this is done on the UI thread, too

			int viewerIndex = viewer.Parent.Controls.IndexOf(viewer);
			viewer.Parent.Controls.Remove(viewer);


			// remove download button
			int downloadButtonLeft = btnDownload.Left;
			btnDownload.Hide();

			// move other button instead
			btnDemoSign.Left = downloadButtonLeft;

			// make window smaller
			this.MinimumSize = new Size(this.MinimumSize.Width, 240);

			// prepare a new panel to replace viewer with
			var hintPanel = new Panel() {
				Dock = DockStyle.Fill,
				Location = new Point(0, 129),
				Margin = new Padding(37, 157, 37, 157),
				Name = "viewer-removed",
				Size = new Size(1050, 620),
				TabIndex = 4,
			};

			// prepare the textblock
			Label messageLbl = new Label();
			// The text follows the reason chosen from the file size in connector_Complete.
			if (reason == MissingPdfReason.Unavailable)
				messageLbl.Text = "Die Vorschau wurde über die Benutzereinstellungen deaktiviert.";
			else
				messageLbl.Text = "Es konnte keine Vorschau geladen werden.";
			messageLbl.TextAlign = ContentAlignment.MiddleCenter;
			messageLbl.Dock = DockStyle.Fill;
			messageLbl.ForeColor = Color.Black;

			// place the textblock
			hintPanel.Controls.Add(messageLbl);

			// place the panel
			Controls.Add(hintPanel);
			Controls.SetChildIndex(hintPanel, viewerIndex);

			// Tell .NET that the form changes its appearance
			PerformLayout();
		}

		/// <summary>
		/// On failure the buttons come back so the user can retry, and the server message is logged
		/// and shown. On success the buttons are disabled first so no second signature can start
		/// before the application exits.
		/// </summary>
		private void connector_SignatureCheckComplete(bool success, string errorMessage)
		{
			if (!success) {
				CloseProgressForm();
				EnableSignButtons();

				log.Warn("Signatur wurde nicht erfolgreich abgegeben; Meldung vom Server: " + errorMessage);

				Tools.MessageBox.ShowModal(this,
						"Bei der Prüfung der Signatur ist ein Fehler aufgetreten:\r\n" +
						"\r\n" +
						errorMessage + "\r\n" +
						"\r\n" +
						"Sollte es sich um ein vorübergehendes Problem handeln, können Sie den Signaturvorgang wiederholen.",
						"Signaturprüfung fehlgeschlagen",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
			} else {
				DisableSignButtons();
				CloseProgressForm();

				log.Info("Signatur erfolgreich abgegeben, beende die Anwendung");
				Application.Exit();
			}
		}


		/// <summary>
		/// Runs through OnUIThread so worker threads and connector callbacks can call it.
		/// </summary>
		private void EnableSignButtons()
		{
			OnUIThread(() => {
				btnSign.Enabled = true;
				btnDemoSign.Enabled = true;
			});
		}

		private void DisableSignButtons()
		{
			OnUIThread(() => {
				btnSign.Enabled = false;
				btnDemoSign.Enabled = false;
			});
		}

		/// <summary>
		/// Can be called any number of times; once progForm is null, later calls change nothing.
		/// </summary>
		private void CloseProgressForm()
		{
			// This can be called at process shutdown, when IsHandleCreated
			// is false and exceptions will be thrown if Invoke is called on form.
			if (!IsHandleCreated)
				return;

			OnUIThread(() => {
				if (progForm != null && !progForm.IsDisposed) {
					progForm.Close();
					progForm = null;
					Enabled = true;
					Focus();
				}
			});
		}

		private void connector_Progress(string message, int currentStep, int maxStep)
		{
			// Clamps the step into 0..maxStep before taking the percentage. For example, step 7 of
			// 5 becomes 5 of 5, which is 100; step 3 of 4 gives 75; maxStep 0 gives 0 and no
			// division.
			currentStep = Math.Max(0, Math.Min(currentStep, maxStep));
			ShowProgressForm(maxStep <= 0 ? 0 : (int)(((float)currentStep / (float)maxStep) * 100), message);
		}

		/// <summary>
		/// The first call opens the progress window owned by this form and disables the form. Later
		/// calls only bring the window to the front and update its value and text.
		/// </summary>
		private void ShowProgressForm(int progress, string message)
		{
			OnUIThread(() => {
				if (progForm == null) {
					Enabled = false;
					progForm = new FrmProgress();
					progForm.Show(this);
				} else {
					progForm.BringToFront();
				}

				progForm.Update(progress, message);
			});
		}

		/// <summary>
		/// Any connector error is shown and then ends the application.
		/// </summary>
		private void connector_Error(Exception error)
		{
			CloseProgressForm();
			Tools.ShowError(error);
			Application.Exit();
		}

		/// <summary>
		/// Does nothing without a loaded PDF. A GUID file name in the temp folder keeps repeated
		/// downloads from overwriting each other. Process.Start opens the file with the program
		/// associated with .pdf.
		/// </summary>
		private void btnDownload_Click(object sender, EventArgs e)
		{
			if (currentDocument != null && currentDocument.PdfDocument != null) {
				var filename = "Antrag_" + Guid.NewGuid().ToString() + ".pdf";
				var target = Path.Combine(Path.GetTempPath(), filename);
				currentDocument.PdfDocument.Save(target);
				Process.Start(target);
			}
		}

		/// <summary>
		/// A user close asks for confirmation: Yes reports the closing to the connector, No
		/// cancels. Any other close reason always reports it, and closes the progress window unless
		/// the close came from Application.Exit.
		/// </summary>
		private void FrmSign_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing) {
				if (Tools.MessageBox.ShowModal(this,
					"Der Antrag wurde noch nicht signiert. Ohne eine Signatur ist die Fortsetzung des Antragsprozesses nicht möglich.\n" +
					"\n" +
					"Sie können die Signaturanwendung jedoch später erneut über das Portal aufrufen.\n" +
					"\n" +
					"Wollen Sie die Signaturanwendung wirklich beenden?",
					"Signaturanwendung beenden",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					CloseProgressForm();
					connector.ReportAppClosed();
				} else {
					e.Cancel = true;
				}
			} else {
				if (e.CloseReason != CloseReason.ApplicationExitCall) {
					CloseProgressForm();
				}
				connector.ReportAppClosed();
			}

			// Once this is set, OnUIThread drops all further UI actions, so background callbacks
			// do not Invoke on a closing form. A cancelled close leaves the form working.
			signFormClose = !e.Cancel;
		}

		private void btnSign_Click(object sender, EventArgs e)
		{
			// false disables demo autoselect, so a missing smart card ends in the "no smart cards"
			// message rather than a demo signature.
			StartSignature(false);
		}

		private void btnDemoSign_Click(object sender, EventArgs e)
		{
			// Unlike StartSignature, this runs on the UI thread. An exception CreateDemoSignature
			// rethrows reaches this handler.
			CertificateSearcher certSearcher = CreateCertificateSearcher();
			CreateDemoSignature(certSearcher);
		}

		public void StartSignature(bool allowDemoAutoselect)
		{
			// The search and signing run off the UI thread so card access does not block the form;
			// UI steps they need go through OnUIThread.
			new Thread(() => {
				CertificateSearcher certSearcher = CreateCertificateSearcher();
				CreateSignature(allowDemoAutoselect, certSearcher);
			}).Start();
		}

		/// <summary>
		/// The first callback shows progress at 20%, the second shows an error box, and the third
		/// lets the user pick a certificate. The probe reports telemetry through the connector.
		/// </summary>
		private CertificateSearcher CreateCertificateSearcher()
		{
			return new CertificateSearcher(
				(message) => ShowProgressForm(20, message),
				(message) => Tools.MessageBox.ShowModal(this, message, SIG_IMPOSSIBLE, MessageBoxButtons.OK, MessageBoxIcon.Error),
				(holders) => {
					CertificateHolder selectedHolder = null;

					// Invoke waits until the dialog closes, so the worker thread gets the
					// selection back only after the user has chosen.
					OnUIThread(() => {
						CloseProgressForm();
						using (FrmSelectCert selectCertForm = new FrmSelectCert(holders)) {
							if (selectCertForm.ShowDialog(this) != DialogResult.OK)
								selectedHolder = null;
							selectedHolder = selectCertForm.SelectedHolder;
						}
					});

					return selectedHolder;
				},
				new CertificateSearcherConnectorReportingProbe(connector)
			);
		}

		/// <summary>
		/// allowDemoFallback is the inverse flag. Button path (false): no card, no Nexus update, so
		/// the no-cards message shows and the method returns. No-PDF demo path (true): no card
		/// leads to CreateDemoSignature. A Nexus update returns early in both cases.
		/// </summary>
		public void CreateSignature(bool allowDemoAutoselect, CertificateSearcher certSearcher)
		{
			var allowDemoFallback = !allowDemoAutoselect;
			var mySignatureStarted = false;

			try {
				CertificateSearchResult searchResult = null;
				var selectedCert = certSearcher.SelectSmartCardCertificate(out searchResult);
				if (selectedCert == null) {
					if (CheckNexusAndUpdateIfNecessary(null)) {
						// nexus has been updated, we are about to close the application
						CloseProgressForm();
						return;
					} else if (allowDemoFallback) {
						certSearcher.ShowNoSmartCardsFound(searchResult);
						CloseProgressForm();
						return;
					}
				}

				if (selectedCert == null && allowDemoAutoselect) {
					// No smart card certificate available, fall back to the demo signature
					CreateDemoSignature(certSearcher);
					return;
				}

				if (selectedCert == null) {
					// Probably cancel was clicked, do nothing
					CloseProgressForm();
					return;
				}

				var signatureProcess = new SignatureProcess(CreateSignatureWithSmartCard, selectedCert, connector);
				// True only when SignAndUpload reports success; the finally block then disables
				// the buttons until a failed signature check re-enables them.
				mySignatureStarted = TryExecuteSignature(signatureProcess);
			} catch (Exception ex) {
				// Also catches what CreateDemoSignature rethrows on the autoselect path; the
				// buttons stay enabled so the user can try again.
				CloseProgressForm();
				log.Error(ex);
				Tools.ShowError(ex);
			} finally {
				if (mySignatureStarted)
					DisableSignButtons();
			}
		}

		/// <summary>
		/// Does nothing outside demo mode. With no demo certificate the user is told and the
		/// progress window closes. Exceptions close the progress window and are rethrown for the
		/// caller to handle.
		/// </summary>
		public void CreateDemoSignature(CertificateSearcher certSearcher)
		{
			if (!connector.IsDemoMode)
				return;

			log.Info("Beginne Demo-Signatur");

			// Variable that decides whether to disable the buttons
			// once the signature has been started
			var mySignatureStarted = false;
			try {
				var demoCertHolder = certSearcher.SelectDemoCertificate();
				if (demoCertHolder == null) {
					certSearcher.ShowDemoCertificateNotFound();
					CloseProgressForm();
					return;
				}

				var signatureProcess = new SignatureProcess(CreateSignatureWithDemoCertificate, demoCertHolder, connector);
				mySignatureStarted = TryExecuteSignature(signatureProcess);
			} catch {
				CloseProgressForm();
				throw;
			} finally {
				if (mySignatureStarted)
					DisableSignButtons();
			}
		}


		/// <summary>
		/// Passed to SignatureProcess as its signing function. It shows a non-modal card info
		/// window and runs SmartCardSigner, whose callbacks update that window and notify the
		/// connector when a PIN is needed. Any failure is reported to the connector and shown, and
		/// then null is returned.
		/// </summary>
		private Signature CreateSignatureWithSmartCard(Hash input, CertificateHolder holder)
		{
			try {
				FrmCardInfo cardInfoForm = new FrmCardInfo();

				log.Debug("Zeige Informationen zum gewählten Zertifikat");

				OnUIThread(() => {
					log.Debug("Lese Informationen aus Zertifikat");
					cardInfoForm.ReadInfo(holder);
					log.Debug("Zeige Zertifikats-Info-Dialog");
					cardInfoForm.centerForm();
					cardInfoForm.Show(this);
					cardInfoForm.Update();
				});

				try {
					log.Debug("Starte Signatur");
					SmartCardSigner signer = new SmartCardSigner(holder,
						input.Value,
						(smartCardInfo) => { return !CheckNexusAndUpdateIfNecessary(smartCardInfo); },
						(pinRequired) => {
							if (pinRequired) {
								log.Info("PIN wird benötigt");
								connector.NotifySignatureStart();
							}
							OnUIThread(() => {
								cardInfoForm.ShowPinEingabeLabel(pinRequired);
								cardInfoForm.Refresh();
							});
						},
						(connecting) => {
							log.Info("Stelle Verbindung her");
							OnUIThread(() => {
								cardInfoForm.ShowVerbindeLabel(connecting);
								cardInfoForm.Refresh();
							});
						},
						() => {
							log.Info("Falscher PIN");

							/* The dialog still exists, but its disposal may have been ordered already. In a few
							 * cases in the past, it turned out that there are situations when this function gets
							 * called only moments before cardInfoForm is disposed. To guard against exceptions
							 * in situations where all these things are happening within milliseconds, we therefore
							 * check for Disposal again right before issuing the instruction. */
							var cardInfoBlocked = new Func<bool>(() => cardInfoForm.Disposing || cardInfoForm.IsDisposed);

							Action show = () => {
								if (cardInfoBlocked()) return;
								OnUIThread(() => {
									if (cardInfoBlocked()) return;
									cardInfoForm.ShowFalschePinLabel(true);
								});
							};

							Action hide = () => {
								if (cardInfoBlocked()) return;
								OnUIThread(() => {
									if (cardInfoBlocked()) return;
									cardInfoForm.ShowFalschePinLabel(false);
								});
							};

							new Thread(() => {
								// Runs on its own thread so the 700 ms and 300 ms waits between
								// show and hide do not hold up the signer's callback.
								Tools.ShowWithInitialFlashing(6, show, TimeSpan.FromMilliseconds(700), hide, TimeSpan.FromMilliseconds(300));
							}).Start();
						});

					return signer.SignWithRetries();
				} finally {
					// Runs whether signing returned or threw, so the progress window and card info
					// window never outlive the attempt.
					CloseProgressForm();
					OnUIThread(() => {
						cardInfoForm.Hide();
						cardInfoForm.Dispose();
					});
				}
			} catch (Net.Pkcs11Interop.Common.Pkcs11Exception ex) {
				log.Error("Durchführung der Signatur fehlgeschlagen", ex);

				// PKCS#11 errors are turned into a readable message first; other exceptions use
				// their own Message.
				var message = PKCS11ExceptionAnalyzer.GetErrorFromException(ex);
				connector.ReportClientError(message, false);
				ShowSigningError(holder, message);
			} catch (Exception ex) {
				log.Error("Durchführung der Signatur fehlgeschlagen", ex);

				var message = ex.Message;
				connector.ReportClientError(message, false);
				ShowSigningError(holder, message);
			}

			// Something within this method failed, return nothing
			return null;
		}

		/// <summary>
		/// Sends the installed Nexus version and the card info (null before a card is chosen) to
		/// the connector. It then evaluates the returned recommendations; callers treat true as an
		/// update that closes the application.
		/// </summary>
		private bool CheckNexusAndUpdateIfNecessary(SmartCardInfo smartCardInfo)
		{
			var nexusCheckSystemState = new NexusCheckSystemState() {
				InstalledVersion = nexusVersionService.GetVersionString(),
				SmartCardInfo = smartCardInfo
			};
			var recomm = connector.NexusCheck(nexusCheckSystemState);
			return ((VersionService<NexusUpdateDto, NexusCheckSystemState>)nexusVersionService).EvaluateInstallationRecommendations(recomm, nexusCheckSystemState);
		}

		private void ShowSigningError(CertificateHolder holder, string exceptionMessage)
		{
			var prompt = "Die Signatur konnte nicht durchgeführt werden.\n\n" +
				"Fehlermeldung: " + exceptionMessage;
			// Reading the subject is wrapped so that a holder without a readable certificate still
			// gives a message, with a warning in place of the subject.
			try {
				prompt += "\n\nZertifikat: " + holder.Certificate.Subject;
			} catch {
				prompt += "\n\nWarnung: Antragsteller konnte nicht ermittelt werden.";
			}

			Tools.MessageBox.ShowModal(this, prompt, SIG_IMPOSSIBLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Ignores the hash and holder. It reports the start to the connector and returns an empty
		/// value with algorithm "DEMO".
		/// </summary>
		private Signature CreateSignatureWithDemoCertificate(Hash input, CertificateHolder holder)
		{
			connector.NotifySignatureStart();

			return new Signature() {
				Algorithm = "DEMO",
				Value = new byte[0],
			};
		}

		/// <summary>
		/// Shows 40% while signing. On false it closes the progress window here; on true the window
		/// stays open until a connector event closes it. Exceptions close it and are rethrown.
		/// </summary>
		private bool TryExecuteSignature(SignatureProcess signatureProcess)
		{
			ShowProgressForm(40, "Signiere...");

			try {
				var signatureSuccess = signatureProcess.SignAndUpload(currentDocument);
				if (!signatureSuccess)
					CloseProgressForm();

				return signatureSuccess;
			} catch (Exception) {
				// In every exceptional case, close the progress form.
				CloseProgressForm();

				// Bubble-up to outer handler.
				throw;
			}
		}

		private void panelDocument_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Invoke runs the action on the UI thread and waits for it. Once the form is disposed or
		/// closing, the action is skipped, so a caller such as the certificate selector gets null.
		/// </summary>
		private void OnUIThread(Action action)
		{
			if (!IsDisposed && !signFormClose)
				Invoke(action);
		}
	}

	/// <summary>
	/// Reports through the connector's telemetry whether the direct certificate search found a new
	/// certificate.
	/// </summary>
	class CertificateSearcherConnectorReportingProbe : CertificateSearcherProbe
	{
		private static readonly string code_prefix = "NEW_CERT_SEARCH";
		private static readonly string code_useful = code_prefix + " USEFUL";
		private static readonly string code_useless = code_prefix + " USELESS";

		/// <summary>
		/// {0} is filled with one of two fixed phrases, giving the success and failure messages
		/// below.
		/// </summary>
		private static readonly string msg_template = "Das alternative Verfahren zur Ermittlung von Signaturzertifikaten (direkte Verbindung via Nexus) hat {0} neues Zertifikat ermittelt.";
		private static readonly string msg_useful = string.Format(msg_template, "erfolgreich ein");
		private static readonly string msg_useless = string.Format(msg_template, "leider kein");

		private readonly SignatureConnector connector;

		public CertificateSearcherConnectorReportingProbe(SignatureConnector connector)
		{
			this.connector = connector;
		}

		public void OnDirectCertificateSearchUsed(bool yieldedNewCertificate)
		{
			var code = yieldedNewCertificate ? code_useful : code_useless;
			var msg = yieldedNewCertificate ? msg_useful : msg_useless;
			connector.ReportTelemetricsAsync(code, msg);
		}
	}
}
