/*
 * Starts the application by logging a start banner with the product version, building the
 * configuration from the command line and handing it to SigPrintApp.Execute. If building the
 * configuration throws, the error is logged and shown as an invalid-link message, and the program
 * ends without running the app.
 */
using System;
using System.Windows.Forms;
using RalnoBex.SystemAccess;
using log4net;
using RalnoBex.Services;

namespace RalnoBex
{
    /// <summary>
    /// Hauptklasse der Anwendung "FensaVo-Signatur-Anwendung"
    /// </summary>
    static class Program
    {
	private static readonly ILog log = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// Main entry point of the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            log.Info("=============================================================");
            log.InfoFormat("================= Start der Version {0} =================", Application.ProductVersion);
            log.Info("=============================================================");

		AppConfiguration appConfig = null;
		try
		{
			appConfig = BuildConfigurationFromParameters();
		}
		catch (Exception e)
		{
			log.Error("Fehler beim Erstellen der Konfiguration", e);
			SigPrintApp.ShowBadLinkException(e.Message);
			return;
		}

		SigPrintApp.Execute(appConfig);
	}

	private static AppConfiguration BuildConfigurationFromParameters()
	{
		AppConfigurationBuilder builder = new AppConfigurationBuilder(EUZProtocolHandler.GetReader());
		return builder.Build(Environment.GetCommandLineArgs());
	}
    }
}
