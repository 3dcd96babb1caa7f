/*
 * Dialog text from the server: title, body, and labels for both buttons.
 */
namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    public class MessageDto
    {
        public string? Title { get; set; }
        public string? Message { get; set; }
        public string? OkButton { get; set; }
        public string? CancelButton { get; set; }
    }
}
