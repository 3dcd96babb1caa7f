using System;

namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    /// <summary>
    /// Information über nötige SmartCard-Updates
    /// </summary>
    public class SmartCardVersionUpdateDto
    {
        /// <summary>
        /// Ist die Karte gar nicht unterstützt und keine valide Version?
        /// </summary>
        public bool Unsupported { get; set; }

        /// <summary>
        /// Das Datum, wann die verwendete Version ausläuft und sicherheitskritisch ist.
        /// </summary>
        public DateTime ExpiredDate { get; set; }

        /// <summary>
        /// Die mindest Versionsnummer (CHUID index 3+4)
        /// </summary>
        public string? MinimalVersion { get; set; }

        /// <summary>
        /// Ist das Update erforderlich?
        /// </summary>
        public bool UpdateRequired { get; set; }
    }
}
