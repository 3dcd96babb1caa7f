/*
 * Runs the application for a built configuration. It installs global error handlers, fills Tools'
 * shared services and picks the window to run from the link's mode. Signature and print modes
 * create a ServerConnector kept in a static field, which error handling reports through and
 * GetConnector hands out typed. Unrecoverable errors end in a message and Application.Exit, and
 * the Quit event lets listeners react when the process exits.
 */
using RalnoBex.Connector;
using RalnoBex.Services;
using RalnoBex.Services.Nexus;
using log4net;
using RestSharp;
using System;
using System.Threading;
using System.Windows.Forms;

namespace RalnoBex
{
	public static class SigPrintApp
	{
		private static readonly ILog log = log4net.LogManager.GetLogger(typeof(SigPrintApp));

		// Siegelserver welcher angesprochen werden soll.
		private static ServerConnector connector;

		public delegate void ApplicationQuit();

		/// <summary>
		/// Raised from NotifyQuit on process exit; subscribers are dropped after a call that
		/// doesn't throw.
		/// </summary>
		public static event ApplicationQuit Quit;

		public static void ShowBadLinkException(string msg)
		{
			// A null message is replaced by an empty one so it can be appended to the fixed text.
			msg = msg == null ? "" : msg;
			MessageBox.Show("Die Anwendung konnte nicht gestartet werden, weil der verwendete Link ungültig ist. "+msg
					, "FensaVo Signatur- und Druckanwendung: Start nicht möglich"
					, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void Execute(AppConfiguration appConfig)
		{
			// Registered before any window is built, so unhandled errors during setup also reach
			// the error handler.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
			{
				NotifyQuit();
			};

			EuzParameters param = appConfig.Parameters;
			// The configuration may supply its own REST client and message box provider; otherwise
			// defaults are created.
			IRestClient restClient = appConfig.RestClient ?? new RestClient();
			MessageBoxProvider messageBoxProvider = appConfig.MessageBoxProvider ?? new WindowsMessageBoxProvider();
			LinkOpener linkOpener = appConfig.LinkOpener;
			ClientNotifyingVersionService clientNotifyingVersionService = new ClientNotifyingVersionService(linkOpener, messageBoxProvider);
			NexusNotifyingVersionService nexusNotifyingVersionService = new NexusNotifyingVersionService(messageBoxProvider);

			// Tools keeps these in static fields; they must be set before any form uses
			// Tools.MessageBox, ShowError or the version services.
			Tools.InitLinkOpener(linkOpener);
			Tools.InitMessageBoxProvider(messageBoxProvider);
			Tools.InitPdfParser(new PdfiumParser());
			Tools.InitClientVersionService(clientNotifyingVersionService);
			Tools.InitNexusVersionService(nexusNotifyingVersionService);

			// Standard-Aktionen
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// CatchException routes UI-thread exceptions to Application_ThreadException instead of
			// the AppDomain handler.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

			Form form = null;

			// Without link parameters the setup window opens. A link without a mode, or in
			// system-check mode, only shows a newer-version notice and runs no window.
			if (param == null)
			{
				form = new FrmSetup();
			}
			else if (!param.Mode.HasValue)
			{
				ShowNotYetImplementedSystemCheckDialog();
			}
			else if (param.Mode == ClientMode.Signature)
			{
				connector = new SignatureConnector(restClient, param);
				form = new FrmSign(connector as SignatureConnector);
			}
			else if (param.Mode == ClientMode.SystemCheck)
			{
				ShowNotYetImplementedSystemCheckDialog();
			}
			else
			{
				// Every remaining mode uses a PrintConnector. A mode not listed below leaves form
				// null, so the method returns without a window.
				connector = new PrintConnector(restClient, param);

				if (param.Mode == ClientMode.DocumentPrint)
				{
					form = new FrmDocPrint((PrintConnector)connector, null);
				}
				else if (param.Mode == ClientMode.AllDocumentPrint)
				{
					form = new FrmAllDocPrint((PrintConnector)connector);
				}
				else if (param.Mode == ClientMode.PaidPrint)
				{
					form = new FrmDualPrint((PrintConnector)connector);
				}
			}

			// Application.Run blocks until the chosen form closes.
			if (form != null)
			{
				Application.Run(form);
			}
		}

		private static void ShowNotYetImplementedSystemCheckDialog()
		{
			var productVersion = AppName.GetProductVersion(4);
			MessageBox.Show(string.Join("\n", new[]
			{
				$"Sie haben versucht eine in dieser Version des Signatur- und Druckclients ({productVersion}) noch nicht verfügbare Funktion zu verwenden.",
				"\nBitte installieren Sie die aktuelle Version, um die Funktion verwenden zu können."
			}),
			"Neue Version erforderlich", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Wird aufgerufen, wenn ein nicht gefangener Fehler auftritt, welcher zum sofortigen Ende der Anwendung führt.
		/// </summary>
		/// <param name="sender">Auslöser des Events</param>
		/// <param name="e">Event Informationen</param>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// An object that isn't an Exception is logged only by its text, and a generic
			// exception with a fixed message is reported in its place.
			if (e.ExceptionObject is Exception)
			{
				log.Error("Unhandled Exception", e.ExceptionObject as Exception);
				KillAppAfterError(e.ExceptionObject as Exception);
			}
			else
			{
				log.ErrorFormat("Unhandled Exception: {0}", e.ExceptionObject?.ToString());
				KillAppAfterError(new Exception("Keine weiteren Informationen"));
			}
		}

		/// <summary>
		/// Wird aufgerufen, wenn ein nicht gefangener Fehler auftritt, welcher zum sofortigen Ende der Anwendung führt.
		/// </summary>
		/// <param name="sender">Auslöser des Events</param>
		/// <param name="e">Event Informationen</param>
		public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			log.Error("Thread Exception", e.Exception);
			KillAppAfterError(e.Exception);
		}

		private static void NotifyQuit()
		{
			// A failing listener is logged and swallowed so process exit continues; Quit then
			// stays set.
			try
			{
				Quit?.Invoke();
				Quit = null;
			}
			catch (Exception e)
			{
				log.Error("Error on notifying listeners about error", e);
			}
		}

		/// <summary>
		/// Zeigt eine Fehlermeldung und Beendet anschließend die Anwendung.
		/// </summary>
		/// <param name="e">Fehler welcher zum Beenden der Anwendung führte</param>
		private static void KillAppAfterError(Exception e)
		{
			// The error is sent to the server before the dialog, as long as this mode created a
			// connector.
			if (connector != null)
			{
				connector.ReportClientError(e, true);
			}
			var msg = e.Message;

			// A NotSupportedException gets a hint that .NET Framework 4.5 or later is required.
			if (e is NotSupportedException)
			{
				msg += "\n\nEs wird das .NET-Framework in der Version 4.5 oder höher benötigt. Bitte wenden Sie sich ggf. an den IT - Ansprechpartner Ihres Unternehmens.";
			}

			WindowsMessageBoxProvider.ShowModal("Es ist ein unbehandelter Fehler aufgetreten und die Anwendung wird nun geschlossen:\n\n" + msg, "Fehler",
					MessageBoxButtons.OK, MessageBoxIcon.Error);

			Application.Exit();
		}

		public static T GetConnector<T>() where T : ServerConnector
		{
			// Throws NullReferenceException both when no connector exists and when the stored one
			// isn't a T.
			if (!(connector is T myConnector))
			{
				throw new System.NullReferenceException("Der Connector für die Kommunikation zum Server ist nicht gesetzt.");
			}

			return myConnector;
		}
	}
}
