namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    /// <summary>
    /// Informationen über die Nexus-Installation, wird zum Zählen von Downloads verwendet.
    /// </summary>
    public class NexusDownloadCountDto
    {
        /// <summary>
        /// Versionsnummer der Anwendung, die geprüft werden soll. <c>null</c>, wenn nicht installiert.
        /// </summary>
        public string? InstallierteVersion { get; set; }

        /// <summary>
        /// Smartcard-Seriennummer.
        /// </summary>
        public string? SigKarteSeriennummer { get; set; }
    }
}
