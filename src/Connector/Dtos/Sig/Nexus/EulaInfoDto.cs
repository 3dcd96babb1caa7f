/*
 * Location and size of the EULA document offered for download.
 */
using System;

namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    public class EulaInfoDto
    {
        public Uri Link { get; set; }
        public int Size { get; set; }
    }
}
