// Stand-in for NeoSmart.Utils.UrlBase64 (package not served here): base64url of RFC 4648
// section 5, padding optional.
using System;

namespace NeoSmart.Utils
{
    public static class UrlBase64
    {
        public static byte[] Decode(string encoded)
        {
            string base64 = encoded.Replace('-', '+').Replace('_', '/').TrimEnd('=');
            switch (base64.Length % 4)
            {
                case 2: base64 += "=="; break;
                case 3: base64 += "="; break;
            }
            return Convert.FromBase64String(base64);
        }
    }
}
