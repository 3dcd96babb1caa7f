/*
 * Holds a downloadable file together with its parsed PDF: ReadPDF turns a stream into PdfDocument,
 * and Save writes that document back out.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PdfiumViewer;

namespace RalnoBex
{
    public class AntragDokument : Model.File
    {
        public AntragDokument(long fileSize, Uri download) : base(fileSize, download)
        {
        }

        public PdfDocument PdfDocument { get; private set; }

        /*
         * loads document from stream
         */
        public void ReadPDF(Stream stream)
        {
            PdfDocument = Tools.PdfParser.Parse(stream);
        }

        /*
         * saves the document to the stream
         */
        public override void Save(Stream stream)
        {
            // ReadPDF must have run first, because PdfDocument is set only there.
            this.PdfDocument.Save(stream);
        }
    }
}
