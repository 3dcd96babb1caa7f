/*
 * Parses a PDF stream into a PdfiumViewer PdfDocument by passing it straight to PdfDocument.Load.
 */
using System.IO;
using RalnoBex.Model;
using PdfiumViewer;

namespace RalnoBex.Services
{
    public class PdfiumParser : PdfParser
    {
        public PdfDocument Parse(Stream stream)
        {
            return PdfDocument.Load(stream);
        }
    }
}
