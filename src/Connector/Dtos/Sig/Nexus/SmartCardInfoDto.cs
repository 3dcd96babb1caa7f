using System;

namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    /// <summary>
    /// Enthält Information über die ausgelesende Seriennummer der Signaturkarte 
    /// </summary>
    public class SmartCardInfoDto
    {
        /// <summary>
        /// Seriennummer der Smartcard des Nutzers.
        /// </summary>
        public string Seriennummer { get; set; }

        /// <summary>
        /// Bezeichnung (Label) des Zertifikats auf der Smartcard des Nutzers
        /// </summary>
        public string? Label { get; set; }

        /// <summary>
        /// Datum, von dem das Zertifikat genutzt werden kann.
        /// </summary>
        public DateTime GueltigAb { get; set; }

        /// <summary>
        /// Datum, bis zu dem das Zertifikat genutzt werden kann.
        /// </summary>
        public DateTime GueltigBis { get; set; }
    }
}
