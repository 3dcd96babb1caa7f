using System;
using RalnoBex.Services;

namespace RalnoBex.SystemAccess
{
    
    public static class EUZProtocolHandler
    {
        /// <summary>
        /// Links must use this scheme prefix to be read as parameters.
        /// </summary>
        private static readonly String SCHEME = "euz";
        private static readonly String PROTOCOL = SCHEME + "://";

	    public static IEuzParametersReader GetReader()
	    {
		    return new EuzParametersReader(PROTOCOL);
	    }
    }
}
