/*
 * Turns a signed link into EuzParameters. The reader strips the protocol prefix and one trailing
 * slash and base64url-decodes the rest. It then takes the first 256 bytes as the signature and
 * XORs the remaining bytes with that signature to recover a UTF-8 query string. The query is
 * parsed and validated for address scheme, token and expiry. Finally the SHA-256 RSA signature
 * over the recovered query is checked against an embedded certificate chosen by whether the
 * address is local. Every failure surfaces as an exception, so a returned object has passed all
 * checks.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using RalnoBex.Properties;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace RalnoBex.Services {
  public class EuzParametersReader : IEuzParametersReader {

    /// <summary>
    /// Set to true by the constructor; false skips only the expiry check.
    /// </summary>
    public bool TimeValidation { get; set; }

    /// <summary>
    /// Prefix the link must start with; it is removed before decoding.
    /// </summary>
    private string protocol = null;
    private const string PARAM_URL = "u";
    private const string PARAM_MODE = "m";
    private const string PARAM_EXPIRY = "x";
    private const string PARAM_DEMO = "d";
    private const string PARAM_TOKEN = "t";
    private const string PARAM_PROCESS = "p";

    /// <summary>
    /// 256 bytes is the signature length of a 2048-bit RSA key.
    /// </summary>
    private const int SIGNATURE_BYTES_LENGTH = 256;

    /// <summary>
    /// Unknown or absent mode values leave parameters.Mode at its default.
    /// </summary>
    private Dictionary<string, ClientMode> modeParamToClientMode = new Dictionary<string, ClientMode>() {
      { "Sig", ClientMode.Signature },
      { "PaidPrint", ClientMode.PaidPrint },
      { "DocumentPrint", ClientMode.DocumentPrint },
      { "AllDocumentPrint", ClientMode.AllDocumentPrint },
      { "SystemCheck", ClientMode.SystemCheck },
    };

    public EuzParametersReader(string protocol) {
      this.protocol = protocol;
      this.TimeValidation = true;
    }

    /// <summary>
    /// Extraction has to come before verification, because the certificate choice depends on the
    /// parsed address.
    /// </summary>
    public EuzParameters ReadLink(string encodedSignedLink) {
      var encodedParams = this.GetEncodedParams(encodedSignedLink);

      var paramData = this.DecodeParams(encodedParams);

      var data = this.SplitSignature(paramData);

      var parameters = this.ExtractParameters(data.QueryString);

      this.ValidateParameters(parameters);

      X509Certificate2 certificate = this.GetServerCertificate(parameters);

      this.VerifySignature(data, certificate);

      return parameters;
    }

    private string GetEncodedParams(string encodedSignedLink) {
      if (!encodedSignedLink.StartsWith(this.protocol))
        throw new ArgumentException(
          String.Format("Der übergebene Parameter ist ungültig. Er sollte mit '{0}' beginnen.", this.protocol));

      // bei einer URL kann am Schluss ein / stehen, das ist kein Teil des Parameters
      // daher wird dieses hier entfernt
      if (encodedSignedLink.EndsWith("/")) {
        // Only one trailing slash is removed.
        encodedSignedLink = encodedSignedLink.Substring(0, encodedSignedLink.Length - 1);
      }

      // E.g. protocol "abc:" and link "abc:XYZ/" yield "XYZ".
      return encodedSignedLink.Substring(protocol.Length);
    }

    /// <summary>
    ///   Decodes the encoded parameters for https://www.rfc-editor.org/rfc/rfc4648#section-5 base64url.
    /// </summary>
    private byte[] DecodeParams(string encoded) {
      return Tools.DecodeBase64UrlSafe(encoded);
    }

    private SignedQuery SplitSignature(byte[] signedParams) {
      // Exactly 256 bytes passes this check but is rejected below for having no data.
      if (signedParams.Length < SIGNATURE_BYTES_LENGTH) {
        throw new ArgumentException(String.Format("Der Link ist weniger als {0} Bytes lang und kann somit keine Signatur enthalten", SIGNATURE_BYTES_LENGTH));
      }

      // extrahiere Signatur
      byte[] signature = new byte[SIGNATURE_BYTES_LENGTH];
      Array.Copy(signedParams, signature, SIGNATURE_BYTES_LENGTH);

      // extrahiere Daten
      byte[] data = new byte[signedParams.Length - SIGNATURE_BYTES_LENGTH];
      if (data.Length == 0) {
        throw new ArgumentException("Es wurde nur eine Signatur und keine Parameterdaten übergeben");
      }

      Array.Copy(signedParams, SIGNATURE_BYTES_LENGTH, data, 0, signedParams.Length - SIGNATURE_BYTES_LENGTH);
      // Each data byte is XORed with the signature byte at i mod 256, e.g. data byte 300 with
      // signature[44]. The signature is then verified over these unmasked bytes.
      for (int i = 0; i < data.Length; i++) {
        byte signbyte = signature[i % signature.Length];
        data[i] ^= signbyte;
      }

      return new SignedQuery { QueryString = data, Signature = signature };
    }

    private EuzParameters ExtractParameters(byte[] queryStringBytes) {
      var queryString = Encoding.UTF8.GetString(queryStringBytes);
      // ParseQueryString URL-decodes values, and a repeated key reads back as its values joined by
      // commas.
      var paramsDict = HttpUtility.ParseQueryString(queryString);

      var parameters = new EuzParameters();
      // A relative or malformed address throws UriFormatException.
      if (paramsDict[PARAM_URL] != null)
        parameters.InitializationAddress = new Uri(paramsDict[PARAM_URL]);

      var mode = paramsDict[PARAM_MODE];
      if (mode != null && modeParamToClientMode.ContainsKey(mode))
        parameters.Mode = modeParamToClientMode[mode];

      // DateTime.Parse uses the current culture and throws FormatException on unreadable text.
      if (paramsDict[EuzParametersReader.PARAM_EXPIRY] != null)
        parameters.Expiry = DateTime.Parse(paramsDict[EuzParametersReader.PARAM_EXPIRY]);

      if (paramsDict[EuzParametersReader.PARAM_PROCESS] != null) {
        parameters.Process = paramsDict[PARAM_PROCESS];
      }

      // Only the exact value "1" enables demo mode.
      parameters.IsDemoMode = paramsDict[PARAM_DEMO] == "1";

      parameters.Token = paramsDict[PARAM_TOKEN];

      // The whole collection is kept so callers can read keys not mapped above.
      parameters.AllParameters = paramsDict;

      return parameters;
    }

    private void ValidateParameters(EuzParameters parameters) {
      if (parameters.InitializationAddress == null)
        throw new ArgumentException("Es wurde kein Server übergeben.");
      var scheme = parameters.InitializationAddress.Scheme.ToLower();
      // A local server may use http or https, while any other host must use https.
      if (parameters.IsLocalhost) {
        if (scheme != "http" && scheme != "https")
          throw new ArgumentException("Verbindung zum lokalen Server wird nur via HTTPS oder HTTP akzeptiert.");
      }
      else {
        if (scheme != "https")
          throw new ArgumentException("Verbindung zum Server wird nur via HTTPS akzeptiert.");
      }

      if (string.IsNullOrWhiteSpace(parameters.Token))
        throw new ArgumentException("Es wurde kein Token übergeben, der Signatur-Client kann somit nicht sicher mit dem Server kommunizieren.");

      // An expiry equal to the local time now already counts as expired; a missing expiry is never
      // checked.
      if (this.TimeValidation && parameters.Expiry != null)
        if (parameters.Expiry <= DateTime.Now)
          throw new ArgumentException("Der Link ist bereits abgelaufen.");
    }

    private X509Certificate2 GetServerCertificate(EuzParameters parameters) {
      byte[] cert;
      // Local addresses are verified against the development certificate resource and all others
      // against the server certificate resource.
      if (parameters.IsLocalhost)
        cert = Resources.euz_dev_server_public;
      else
        cert = Resources.euz_server_public;
      return new X509Certificate2(cert);
    }

    private void VerifySignature(SignedQuery signedQuery, X509Certificate2 certificate) {
      // The cast requires an RSACryptoServiceProvider key; any other key type throws
      // InvalidCastException.
      var rsa = (RSACryptoServiceProvider)certificate.PublicKey.Key;

      // VerifyData hashes the query bytes with SHA-256 and checks the signature with the
      // certificate's public key.
      bool isSignatureValid = rsa.VerifyData(signedQuery.QueryString, CryptoConfig.MapNameToOID("SHA256"), signedQuery.Signature);

      if (!isSignatureValid)
        throw new ArgumentException("Die Signatur ist nicht gültig");
    }

    /// <summary>
    /// Pairs the unmasked query bytes with the signature that both unmasked and signed them.
    /// </summary>
    private class SignedQuery {

      public byte[] QueryString { get; set; }

      public byte[] Signature { get; set; }

    }

  }

}
