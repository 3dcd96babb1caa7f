/*
 * Selects the client's task: signing, one of three print modes, or system check.
 */
namespace RalnoBex
{
    public enum ClientMode
    {
        Signature,
        PaidPrint,
        DocumentPrint,
        AllDocumentPrint,
        SystemCheck
    }
}
