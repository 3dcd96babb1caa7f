/*
 * Compares the running client's assembly version with the server's recommendations and explains
 * the result to the user in German modal dialogs through the injected MessageBoxProvider.
 * EvaluateInstallationRecommendations is the entry point. A recommended downgrade is checked
 * instead of any updates, and only the first update entry is compared. A dialog appears only when
 * the version check calls for one. When a download link exists, the dialog offers Yes/No and opens
 * the link through the LinkOpener on Yes. After an accepted update, a second dialog lists the
 * release notes. Incompatible-client errors are reported the same way without any version
 * comparison.
 */
using System;
using System.Linq;
using RalnoBex.Connector.Dtos;
using System.Collections.Generic;
using RalnoBex.Connector;
using log4net;

namespace RalnoBex.Services {

  /// <summary>
  /// The recommendation type is ClientUpdateDto, and the object argument of the interface method is
  /// not read here.
  /// </summary>
  public class ClientNotifyingVersionService : ClientVersionService, VersionService<ClientUpdateDto, object> {

    // The creator of these is responsible for them staying alive
    // as long as THIS client notifier lives.
    private readonly LinkOpener linkOpener;
    private readonly MessageBoxProvider messageBox;

    /// <summary>
    /// Both collaborators are checked here so every dialog and link path can use the fields without
    /// null checks.
    /// </summary>
    public ClientNotifyingVersionService(LinkOpener linkOpener, MessageBoxProvider messageBox) {
      if (linkOpener == null) {
        throw new ArgumentNullException("linkOpener");
      }

      if (messageBox == null) {
        throw new ArgumentNullException("messageBox");
      }

      this.linkOpener = linkOpener;
      this.messageBox = messageBox;
    }

    public Version GetVersion() {
      // The version comes from the assembly that defines ClientVersionService, so all four
      // components of that assembly version take part in comparisons.
      return typeof(ClientVersionService).Assembly.GetName().Version;
    }

    public string GetVersionString() {
      return this.GetVersion().ToString();
    }

    public void NotifyUserAboutIncompatibleClient(IncompatibleClientException exception) {
      Uri installLink = exception.InstallLink;

      // Yes/No is offered only when an install link exists; otherwise only OK is shown, so the Yes
      // branch below never passes a null link.
      var result = messageBox.ShowModal(null,
        "Die installierte Version des " + AppName.GetProductName() + " ist nicht mit dem Server kompatibel.\r\n\r\n" +
        "    Installiert:\t" + exception.FoundVersion + "\r\n" +
        "    Benötigt:\t" + exception.RequiredVersion + "\r\n\r\n" +
        "Diese Anwendung wird nun geschlossen.\r\n" +
        (installLink != null ? "Möchten Sie die Version " + exception.RequiredVersion + " jetzt herunterladen?" : "Kontaktieren Sie ihren Administrator, um die benötigte Version " + exception.RequiredVersion + " zu installieren."),
        "Version der Anwendung nicht kompatibel",
          installLink != null ? System.Windows.Forms.MessageBoxButtons.YesNo :   System.Windows.Forms.MessageBoxButtons.OK,
          System.Windows.Forms.MessageBoxIcon.Error);

      if (result == System.Windows.Forms.DialogResult.Yes) {
        linkOpener.Open(installLink);
      }

    }

    /// <summary>
    /// Any parse failure, such as null or a single number like "3", is rethrown as a
    /// FormatException carrying the offending text.
    /// </summary>
    private Version ParseVersion(string version) {
      try {
        return Version.Parse(version);
      }
      catch (Exception e) {
        throw new FormatException(string.Format("Fehler beim Parsen der Version '{0}'", version), e);
      }
    }

    /// <summary>
    /// updateDto must not be null. The result is false on every path, and the dialogs are the only
    /// effect.
    /// </summary>
    public bool EvaluateInstallationRecommendations(ClientUpdateDto updateDto, object additionalData) {
      if (updateDto.RecommendedDowngrade != null) {
        EvaluateDowngrade(updateDto.RecommendedDowngrade);
      }
      else {
        if (updateDto.AvailableUpdates != null && updateDto.AvailableUpdates.Count > 0) {
          EvaluateUpdates(updateDto.AvailableUpdates);
        }
      }
      return false;
    }

    private void EvaluateDowngrade(ClientVersionDto downgrade) {
      Version downgradeVersion = ParseVersion(downgrade.SemVersion);
      Version clientVersion = this.GetVersion();
      if (downgradeVersion >= clientVersion)
        return;
      NotifyUserAboutDowngrade(downgrade);
    }

    private void EvaluateUpdates(List<ClientVersionDto> updates) {
      Version latestVersion = ParseVersion(updates[0].SemVersion);
      Version clientVersion = this.GetVersion();
      if (latestVersion <= clientVersion)
        return;
      NotifyUserAboutUpdate(updates);
    }

    protected void NotifyUserAboutUpdate(List<ClientVersionDto> updates) {
      // The dialog shows VersionString, while the comparison above uses SemVersion.
      ClientVersionDto latestUpdate = updates[0];
      Uri updateLink = latestUpdate.Link;
      log.InfoFormat("Ein Update der Software von {0} (installiert) auf {1} (verfügbar) wird empfohlen.", GetVersionString(), latestUpdate.VersionString);
      var result = messageBox.ShowModal(null,
        "Es steht ein Update für den " + AppName.GetProductName() + " bereit.\r\n\r\n" +
        "    Installiert:\t" + GetVersionString() + "\r\n" +
        "    Empfohlen:\t" + latestUpdate.VersionString + "\r\n\r\n" +
        "Mit der Installation erhalten Sie neue Features und Bugfixes.\r\n" +
        "\r\n" +
        (updateLink != null ? "Möchten Sie das Update " + latestUpdate.VersionString + " jetzt herunterladen?" : "Kontaktieren Sie ihren Administrator, um das Update " + latestUpdate.VersionString + " zu installieren."),
        "Update verfügbar",
        updateLink != null ? System.Windows.Forms.MessageBoxButtons.YesNo : System.Windows.Forms.MessageBoxButtons.OK,
        System.Windows.Forms.MessageBoxIcon.Information);

      // The change history follows only after the user accepts, and only if at least one update
      // has non-blank notes.
      if (result == System.Windows.Forms.DialogResult.Yes) {
        linkOpener.Open(updateLink);
        if (updates.Select(u => u.Notes).Any(note => !string.IsNullOrWhiteSpace(note))) {
          NotifyUserAboutChanges(updates);
        }
      }
    }

    protected void NotifyUserAboutChanges(List<ClientVersionDto> updates) {
      // Entries keep the list order and are separated by a blank line.
      string versionHistory = string.Join("\r\n\r\n", updates.Select(GetUpdateText));

      messageBox.ShowModal(null,
        "Folgende Änderungen sind seit der aktuell installierten Version " + GetVersionString() + " an der Anwendung durchgeführt worden:\r\n\r\n" +
        versionHistory,
        "Änderungshistorie",
        System.Windows.Forms.MessageBoxButtons.OK,
        System.Windows.Forms.MessageBoxIcon.Information);
    }

    /// <summary>
    /// E.g. VersionString "2.1" with notes "Fix A\nFix B" becomes "2.1:\r\n    Fix A\r\n    Fix B";
    /// blank notes leave only the version.
    /// </summary>
    private static string GetUpdateText(ClientVersionDto update) {
      var updateText = update.VersionString;
      if (!string.IsNullOrWhiteSpace(update.Notes)) {
        updateText += ":\r\n" + ClientNotifyingVersionService.IndentEachLine(update.Notes);
      }
      return updateText;
    }

    private static string IndentEachLine(string notes) {
      // "\r\n" is listed first so a CRLF pair splits once rather than twice.
      // StringSplitOptions.None keeps empty lines, which become four spaces.
      return string.Join("\r\n", notes.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Select(line => "    " + line));
    }

    protected void NotifyUserAboutDowngrade(ClientVersionDto downgrade) {
      log.InfoFormat("Ein Downgrade der Software von {0} (installiert) nach {1} wird empfohlen.", GetVersionString(), downgrade.VersionString);
      Uri downgradeLink = downgrade.Link;

      var result = messageBox.ShowModal(null,
        "Ein Downgrade des " + AppName.GetProductName() + " wird empfohlen. " +
        "Entweder wurde die aktuell installierte Version zurückgezogen oder Sie verwenden eine Pilot-Version im Produktivbetrieb.\r\n\r\n" +
        "    Installiert:\t" + GetVersionString() + "\r\n" +
        "    Empfohlen:\t" + downgrade.VersionString + "\r\n\r\n" +
        (downgradeLink != null ? "Möchten Sie die Version " + downgrade.VersionString + " jetzt herunterladen?" : "Kontaktieren Sie ihren Administrator, um die frühere Version " + downgrade.VersionString + " zu installieren."),
        "Downgrade empfohlen",
        downgradeLink != null ? System.Windows.Forms.MessageBoxButtons.YesNo : System.Windows.Forms.MessageBoxButtons.OK,
        System.Windows.Forms.MessageBoxIcon.Information);

      // The Yes result is possible only when a download link exists, because otherwise only OK is
      // offered.
      if (result == System.Windows.Forms.DialogResult.Yes) {
        linkOpener.Open(downgradeLink);
      }
    }

    /// <summary>
    /// The logger is named after ServerConnector, so these messages appear under that logger's
    /// name.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(typeof(ServerConnector));

  }

}
