/*
 * Two LinkOpener implementations pass the absolute URI to the shell for opening. The HTTP variant
 * first rejects every scheme other than http and https with an ArgumentException.
 */
using System;
using log4net;
using System.Windows.Forms;

namespace RalnoBex.Services {
  /**
   * For non-evil links.
   */
  public class UncheckedLinkOpener : LinkOpener {
    public void Open(Uri link) {
      NativeLinkOpener.Open(link);
    }
  }

  /**
   * Restricts opening to HTTP and HTTPS links.
   */
  public class HttpLinkOpener : LinkOpener {
    public void Open(Uri link) {
      if(link.Scheme != "http" && link.Scheme != "https")
        throw new System.ArgumentException(string.Format("Es können nur Web-Links (HTTP, HTTPS) geöffnet werden; der Link {0} ist nicht sicher.", link.AbsoluteUri));
      NativeLinkOpener.Open(link);
    }
  }

  internal static class NativeLinkOpener {
    public static void Open(Uri uri) {
      var uriString = uri.AbsoluteUri;
      log.InfoFormat("Öffne Link {0}", uriString);
      // The URI string is started as a process, so the shell's registered handler opens it; the
      // returned handle is disposed at once without waiting.
      using (var p = System.Diagnostics.Process.Start(uriString)) { }
    }

    private static readonly ILog log = LogManager.GetLogger(typeof(NativeLinkOpener));
  }

}
