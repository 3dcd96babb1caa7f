using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using RalnoBex.Connector;
using RalnoBex.Properties;
using RalnoBex.Services;
using NeoSmart.Utils;
using System.Threading.Tasks;

namespace RalnoBex
{
    /// <summary>
    /// Klasse mit allgemeinen Hilfsfunktionen
    /// </summary>
    public class Tools
    {
	    private static LinkOpener _linkOpener;
	    private static MessageBoxProvider _messageBox;
	    private static PdfParser pdfParser;
	    private static ClientVersionService _clientVersionService;
	    private static NexusVersionService _nexusVersionService;

	    public static void InitLinkOpener(LinkOpener linkOpener)
	    {
		    _linkOpener = linkOpener;
	    }

	    public static void InitMessageBoxProvider(MessageBoxProvider messageBox)
	    {
		    _messageBox = messageBox;
	    }

	    public static MessageBoxProvider MessageBox => _messageBox;

	    public static void InitPdfParser(PdfParser parser)
	    {
		    pdfParser = parser;
	    }

	    public static PdfParser PdfParser => pdfParser;

	    public static void InitClientVersionService(ClientVersionService clientVersionService)
	    {
		    _clientVersionService = clientVersionService;
	    }

	    public static ClientVersionService ClientVersionService => _clientVersionService;

	    public static void InitNexusVersionService(NexusVersionService nexusVersionService)
	    {
		    _nexusVersionService = nexusVersionService;
	    }

	    public static NexusVersionService NexusVersionService => _nexusVersionService;

	    /// <summary>
	    /// Reads two hex characters per byte; an odd trailing character is ignored, for example
	    /// "abc" gives one byte.
	    /// </summary>
	    public static byte[] StringToByteArray(string hex)
        {
            int NumberChars = (int)(hex.Length / 2);
            Byte[] bytes = new Byte[NumberChars];
            using (StringReader sr = new StringReader(hex))
            {
                for (int i = 0; i < NumberChars; i++)
                    bytes[i] =
                      Convert.ToByte(new string(new char[2] { (char)sr.Read(), (char)sr.Read() }), 16);
            }
            return bytes;
        }
        public static byte[] DecodeBase64UrlSafe(String encoded)
        {
            return UrlBase64.Decode(encoded);
        }

		/// <summary>
		/// Wandelt einen Hex-String (ohne '0x'-Prefix) in einen UTF8-String um.
		/// </summary>
		public static String HexToUTF8String(String hex)
		{
			byte[] barr = StringToByteArray(hex);
			String str = Encoding.UTF8.GetString(barr);
			return str;
		}

		/// <summary>
		/// Wandelt ein ByteArray in eine HEX-Drstellung (als String) um.
		/// </summary>
		public static String ByteArrayToHexString(byte[] ba)
		{
			// Emits two lowercase hex digits per byte.
			StringBuilder hex = new StringBuilder(ba.Length * 2);
			foreach (byte b in ba)
				hex.AppendFormat("{0:x2}", b);
			return hex.ToString();
		}

		private static char[] _base62chars =
			"0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz"
				.ToCharArray();
		private static RandomNumberGenerator _random = RandomNumberGenerator.Create();

		/// <summary>
		/// Erzeugt eine zufällige base62-kodierte Zeichenkette fester Länge.
		/// </summary>
		public static String GetRandomBase62(int length)
		{
			var sb = new StringBuilder(length);
			var buffer = new byte[1];
			for (int i = 0; i < length; i++)
			{
				do
				{
					_random.GetBytes(buffer);
				}
				while (buffer[0] >= 248);
				sb.Append(_base62chars[buffer[0] % 62]);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Bringt das angegebene Fenster in den Vordergrund.
		/// </summary>
		/// <param name="form">Window welches in den Vordergrund soll</param>
		public static void BringWindowToFront(Form form)
		{
			Action handler = new Action(() =>
			{
				if (form.WindowState == FormWindowState.Minimized)
				{
					form.WindowState = FormWindowState.Normal;
				}

				form.Activate();
				form.BringToFront();
			});

			if (form.InvokeRequired)
			{
				form.Invoke(handler);
			}
			else
			{
				handler();
			}
		}

		/// <summary>
		/// Zeigt einen Fehler in einer Dialogbox an
		/// </summary>
		/// <param name="error">Exception</param>
		public static void ShowError(Exception error)
		{
			// Spezialbehandlung IncompatibleClientException
			if (error is IncompatibleClientException e && ClientVersionService != null)
			{
				ClientVersionService.NotifyUserAboutIncompatibleClient(e);
				return;
			}

			// Spezialbehandlung für fehlerhafte Serverkonfiguration, da hier eigene Hilfeseite linkbar ist.
			if (error is ConnectionConfigurationException configException)
			{
				ShowConnectionError(configException);
				return;
			}

			// The provider's OK result is bound to the "Hilfe" button here, so it opens the help
			// page.
			if (_messageBox.ShowError(
				null,
				"Es ist ein Fehler aufgetreten: " + error.Message + "\r\n\r\n" +
				"Versuchen Sie es ggf. erneut, nutzen Sie die Hilfe oder wenden Sie sich an Ihre VELDAZA, um Unterstützung zu erhalten.",
				"Fehler",
				"Hilfe",
				"OK"
			) == DialogResult.OK)
			{
				_linkOpener.Open(new Uri(UrlResource.Faq));
			}
		}

		/// <summary>
		/// Zeigt eine Verbindungsfehlermeldung an.
		/// </summary>
		/// <param name="exception">Exception mit URl des Hilfelinks</param>
		public static void ShowConnectionError(ConnectionConfigurationException exception)
		{
			string msg = string.Format(TextResource.ConnectionConfigurationException, exception.Message);
			if (_messageBox.ShowError(
				null,
				msg,
				TextResource.ConnectionConfigurationExceptionTitle,
				"Hilfe",
				"OK"
			) == DialogResult.OK)
			{
				_linkOpener.Open(new Uri(exception.HelpLink));
			}
		}

		/// <summary>
		/// Erstellt einen Task welcher mit Rückgabewert <code>true</code> sofort completed.
		/// </summary>
		public static Task GetCompletedTask()
		{
			var tcs = new TaskCompletionSource<bool>();
			tcs.SetResult(true);
			return tcs.Task;
		}

		/// <summary>
		/// Erstellt einen Task welcher sofort mit Exception beendet wird.
		/// </summary>
		public static Task GetFailedTask(Exception e)
		{
			// Lets callers get a faulted task without throwing synchronously.
			var tcs = new TaskCompletionSource<bool>();
			tcs.SetException(e);
			return tcs.Task;
		}

		/// <summary>
		/// Shows a window and hides it again
		/// <paramref name="times"/> times with some delay in between.
		/// </summary>
		public static void ShowWithInitialFlashing(int times, Action show, TimeSpan showDuration, Action hide, TimeSpan hideDuration)
		{
			// Sleeps on the calling thread; the hide pause is skipped after the last pass, for
			// example 3 passes give 2 hide pauses.
			for (int i = 1; i <= times; i++)
			{
				show();
				System.Threading.Thread.Sleep(showDuration);
				hide();
				if (i < times)
				{
					System.Threading.Thread.Sleep(hideDuration);
				}
			}
		}
	}
}
