using RalnoBex.Properties;
using System;

namespace RalnoBex.Connector
{
    /// <summary>
    /// Exception in case the local network does not allow connections to the server.
    /// 
    /// The types of exception might be different to find the reason for missing connections.
    /// Some have longer timeouts than others, for example.
    /// </summary>
    public class ConnectionConfigurationException : Exception
    {
        /// <summary>
        /// The message resource is a format string whose {0} placeholder takes the url.
        /// </summary>
        public ConnectionConfigurationException(string msg, string url, string helpLink) 
            : base(string.Format(msg, url)) 
        {
            Url = url;
            HelpLink = helpLink;
        }
        public string Url { get; private set; }
        public string HelpLink { get; private set; }
    }

    public class FirewallException : ConnectionConfigurationException
    {
        /// <summary>
        /// Each subclass pairs a message with its own help page, so the UI can link to the right
        /// help entry.
        /// </summary>
        public FirewallException(string url) : base(TextResource.FirewallException, url, UrlResource.FaqFirewall) { }
    }

    public class ProxyException : ConnectionConfigurationException
    {
        public ProxyException(string url) : base(TextResource.ProxyException, url, UrlResource.FaqProxy) { }
    }

    public class ProxyOrFirewallException: ConnectionConfigurationException
    {
        public ProxyOrFirewallException(string url) : base(TextResource.ProxyOrFirewall, url, UrlResource.FaqProxyOrFirewall) { }
    }
}
