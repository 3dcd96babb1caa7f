using RalnoBex.Properties;
using System;

namespace RalnoBex.Crypto
{
    /// <summary>
    ///Interface für das Auslesen einer Smartcard
    ///
    ///
    /// </summary>
    public class SmartCardInfo
    {
        /// <summary>
        /// Seriennummer der SmartCard, falls die eine ist ;)
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Zeitpunkt der Gültigkeit
        /// </summary>
        public DateTime ValidSince { get; set; }

        /// <summary>
        /// Zeitpunkt des Gültigkeitsende
        /// </summary>
        public DateTime ValidUntil { get; set; }

        /// <summary>
        /// Ist das Zertifikat noch gültig?
        /// </summary>
        public bool StillValid()
        {
            // Both bounds are inclusive; DateTime.Now is read twice, so a call right at a boundary
            // can compare against two slightly different instants.
            return DateTime.Now >= ValidSince && DateTime.Now <= ValidUntil;
        }

        /// <summary>
        /// Label des gewählten Zertifikats falls vergeben
        /// </summary>
        public String Label { get; set; }  

        /// <summary>
        /// This is an alias of Label; both names read and write the same value.
        /// </summary>
        public string TokenNumer { get { return Label; } set { Label = value; } }

        public override string ToString()
        {
            // An expired or not yet valid certificate shows only its validity range, without the
            // serial number.
            if ((DateTime.Now < ValidSince) ||
                (DateTime.Now > ValidUntil))
            {
                return string.Format(TextResource.CertValiditiy, ValidSince, ValidUntil);
            }
            return string.Format(TextResource.CertNumberAndValid, SerialNumber, ValidSince, ValidUntil);
        }
    }
}
