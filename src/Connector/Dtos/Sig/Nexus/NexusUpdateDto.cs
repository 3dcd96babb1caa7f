/*
 * The server's answer to NexusCheck: whether an update is needed, a message to show, download
 * details, card serial.
 */
namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    public class NexusUpdateDto
    {
        public MessageDto? UpdateMessage { get; set; }
        public bool UpdateRequired { get; set; }
        public NexusDownloadInfoDto? NexusDownloadInfo { get; set; }
        public string? SmartCardSerialNumber { get; set; }
    }
}
