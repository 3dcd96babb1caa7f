namespace RalnoBex.Properties
{
    /// <summary>
    /// Help pages linked from error messages. The portal's help pages are not part of this code,
    /// so these are placeholder addresses.
    /// </summary>
    public static class UrlResource
    {
        public const string Faq = "https://hilfe.example.org/faq";
        public const string FaqFirewall = "https://hilfe.example.org/faq/firewall";
        public const string FaqProxy = "https://hilfe.example.org/faq/proxy";
        public const string FaqProxyOrFirewall = "https://hilfe.example.org/faq/proxy-firewall";
    }
}
