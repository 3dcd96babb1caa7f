using System;

namespace RalnoBex.Connector.Dtos.Sig.Nexus
{

    /// <summary>
    /// Enthält Informationen über die Nexus-Version, Smartcard, die Nexus aus der KI erwerten will.
    /// </summary>
    public class NexusCheckDto
    {
        /// <summary>
        /// Versionsnummer der Anwendung, die geprüft werden soll. <c>null</c>, wenn nicht installiert.
        /// </summary>
        public string? Versionsnummer { get; set; }

        /// <summary>
        /// Smartcard-Infos zur Prüfung der Karte
        /// </summary>
        public SmartCardInfoDto? SmartCardCheck { get; set; }
    }
}
