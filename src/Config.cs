using System;
using System.Collections.Specialized;
using RalnoBex.Services;
using log4net;
using RestSharp;

namespace RalnoBex
{
    public class EuzParameters
    {
        /**
         * URL for initialization
         */
        public Uri InitializationAddress;

        /**
         * Client Mode (CLIENT, VIEWER, PRINTER)
         */
        public ClientMode? Mode;

        /**
         * expiry of the session
         */
        public DateTime? Expiry;

        /**
         * enables the demo mode
         */
        public bool IsDemoMode;

        /**
         * @param token security token for the initial connection
         */
        public string Token;

        /**
         * Process name
         */
        public string Process;

        /**
         * All parameters
         */
        public NameValueCollection AllParameters;

        public bool IsLocalhost
        {
            // True only when an initialization address is set and it is a loopback address, such
            // as localhost or 127.0.0.1. A null address gives false instead of throwing.
            get { return InitializationAddress != null && InitializationAddress.IsLoopback; }
        }
    }

    public class AppConfiguration
    {
        public EuzParameters Parameters { get; set; }
        public IRestClient RestClient { get; set; }
        public MessageBoxProvider MessageBoxProvider { get; set; }
        public LinkOpener LinkOpener { get; set; }
    }
}
