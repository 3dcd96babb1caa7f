/*
 * The signature client's initialization response and related payloads. The response holds endpoint
 * links plus the signing template: process title, time, input hash and validity. The signature
 * payload pairs the input hash with the result and optional certificate bytes.
 */
using System;
using RalnoBex.Model;

namespace RalnoBex.Connector.Dtos.Sig
{
    public class SigClientInitializationDto : ClientInitializationDto
    {
        public SigClientEndpoints Endpoints { get; set; }
        public SigClientSignaturVorlageDto ToSign { get; set; }
    }

    public class SigClientSignaturVorlageDto
    {
        public string ProcessTitle { get; set; }
        public DateTime SigDateTime { get; set; }
        public Hash InputHash { get; set; }
        public DateTime ValidUntil { get; set; }
        /// <summary>
        /// When false, the connector uses size 0 instead of DocumentSize.
        /// </summary>
        public bool ShowDocument { get; set; }
        public int DocumentSize { get; set; }
    }

    public class SignaturDto
    {
        /// <summary>
        /// Einreichen
        /// </summary>
        public Hash Eingabe { get; set; }

        /// <summary>
        /// Bewilligen, Ablehnen, etc.
        /// </summary>
        public Signature Ergebnis { get; set; }

        public byte[]? Zertifikat { get; set; }
    }

    public enum SigClientAction
    {
        SIGNING,
        CLOSING
    }
}
