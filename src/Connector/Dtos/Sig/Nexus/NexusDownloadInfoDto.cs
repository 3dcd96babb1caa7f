/*
 * Whether a Nexus download exists, plus its EULA, setup file and download-counter link.
 */
using System;

namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    public class NexusDownloadInfoDto
    {
        public bool DownloadAvailable { get; set; }
        public EulaInfoDto Eula { get; set; }
        public Uri DownloadCountLink { get; set; }
        public SetupInfoDto Setup { get; set; }
    }
}
