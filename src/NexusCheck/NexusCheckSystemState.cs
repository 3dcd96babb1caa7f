/*
 * Mutable holder for a detected installed version string and smart-card information.
 */
using RalnoBex.Crypto;

namespace RalnoBex.NexusCheck
{
    public class NexusCheckSystemState
    {
        public string InstalledVersion { get; set; }
        public SmartCardInfo SmartCardInfo { get; set; }
    }
}
