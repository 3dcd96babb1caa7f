/*
 * Names why a PDF is absent: unavailable or unsupported.
 */
namespace RalnoBex
{
    enum MissingPdfReason
    {
        Unavailable, Unsupported
    }
}
