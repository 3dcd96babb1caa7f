using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace RalnoBex.Tests
{
    /// <summary>
    /// Builds start links as the portal does: the query signed (RSA-SHA256, PKCS#1) with the
    /// development key, XORed with the signature, base64url of signature + data.
    /// </summary>
    static class TestLinks
    {
        private static readonly X509Certificate2 devKey = new X509Certificate2(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "euz_dev_server.pfx"), "", X509KeyStorageFlags.Exportable);

        public static byte[] SignedBytes(string query)
        {
            byte[] data = Encoding.UTF8.GetBytes(query);
            byte[] signature = ((RSA)devKey.PrivateKey).SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            byte[] result = new byte[signature.Length + data.Length];
            signature.CopyTo(result, 0);
            for (int i = 0; i < data.Length; i++)
            {
                // Each data byte is XORed with the signature byte at the same index, wrapping
                // around; with a 256-byte signature, data byte 300 uses signature byte 44.
                result[signature.Length + i] = (byte)(data[i] ^ signature[i % signature.Length]);
            }
            return result;
        }

        public static string Encode(byte[] bytes)
        {
            // This is base64url without padding: '=' is dropped, '+' becomes '-' and '/' becomes
            // '_'.
            return "euz://" + Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string Link(string query) => Encode(SignedBytes(query));
    }
}
