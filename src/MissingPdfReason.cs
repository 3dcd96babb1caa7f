namespace RalnoBex
{
    /// <summary>
    /// Explains why no PDF preview is available.
    /// </summary>
    enum MissingPdfReason
    {
        DEACTIVATED, NOT_FOUND
    }
}
