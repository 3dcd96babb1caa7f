// Stand-in for PdfiumViewer (package not served here): loads, renders and saves PDF documents
// through the native libpdfium (package bblanchon.PDFium.Linux), with only the members the
// program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
    [Flags]
    public enum PdfRenderFlags
    {
        None = 0,
        Annotations = 0x01,
        ForPrinting = 0x800,
        /// <summary>Sets the rendered image's resolution to the requested dpi.</summary>
        CorrectFromDpi = 0x1000000,
    }

    public class PdfDocument : IDisposable
    {
        private static readonly object pdfiumLock = new object();
        private static bool initialized;

        private readonly byte[] data;
        private GCHandle pinned;
        private IntPtr document;

        public int PageCount { get; }

        /// <summary>Page sizes in points (1/72 inch).</summary>
        public IList<SizeF> PageSizes { get; }

        private PdfDocument(byte[] data)
        {
            this.data = data;
            lock (pdfiumLock)
            {
                if (!initialized)
                {
                    Native.FPDF_InitLibrary();
                    initialized = true;
                }
                pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
                document = Native.FPDF_LoadMemDocument(pinned.AddrOfPinnedObject(), data.Length, null);
                if (document == IntPtr.Zero)
                {
                    pinned.Free();
                    // On a load failure this stub throws an IOException with a German message and
                    // PDFium's error number, while PdfiumViewer throws its own PdfException, which
                    // carries the error as a value.
                    throw new IOException("Die PDF-Datei konnte nicht geladen werden (PDFium-Fehler " + Native.FPDF_GetLastError() + ").");
                }
                PageCount = Native.FPDF_GetPageCount(document);
                var sizes = new List<SizeF>();
                for (int i = 0; i < PageCount; i++)
                {
                    Native.FPDF_GetPageSizeByIndex(document, i, out double width, out double height);
                    sizes.Add(new SizeF((float)width, (float)height));
                }
                PageSizes = sizes.AsReadOnly();
            }
        }

        public static PdfDocument Load(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return new PdfDocument(buffer.ToArray());
            }
        }

        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            SizeF size = PageSizes[page];
            var image = RenderBitmap(page, (int)(size.Width * dpiX / 72f), (int)(size.Height * dpiY / 72f), flags);
            if ((flags & PdfRenderFlags.CorrectFromDpi) != 0)
            {
                image.SetResolution(dpiX, dpiY);
            }
            return image;
        }

        /// <summary>
        /// Draws the page into bounds, given in device pixels of the graphics (dpiX, dpiY).
        /// </summary>
        public void Render(int page, Graphics graphics, float dpiX, float dpiY, Rectangle bounds, PdfRenderFlags flags)
        {
            using (var image = RenderBitmap(page, bounds.Width, bounds.Height, flags))
            {
                GraphicsState state = graphics.Save();
                try
                {
                    graphics.PageUnit = GraphicsUnit.Inch;
                    graphics.DrawImage(image, new RectangleF(bounds.X / dpiX, bounds.Y / dpiY, bounds.Width / dpiX, bounds.Height / dpiY));
                }
                finally
                {
                    graphics.Restore(state);
                }
            }
        }

        private Bitmap RenderBitmap(int page, int width, int height, PdfRenderFlags flags)
        {
            if (page < 0 || page >= PageCount)
            {
                throw new ArgumentOutOfRangeException(nameof(page));
            }
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData bits = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                lock (pdfiumLock)
                {
                    // PDFium's BGRA layout is the same as GDI+'s 32bppArgb, so it renders straight into the bitmap.
                    IntPtr bitmap = Native.FPDFBitmap_CreateEx(width, height, 4, bits.Scan0, bits.Stride);
                    IntPtr pdfPage = Native.FPDF_LoadPage(document, page);
                    try
                    {
                        Native.FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
                        Native.FPDF_RenderPageBitmap(bitmap, pdfPage, 0, 0, width, height, 0, (int)(flags & ~PdfRenderFlags.CorrectFromDpi));
                    }
                    finally
                    {
                        Native.FPDF_ClosePage(pdfPage);
                        Native.FPDFBitmap_Destroy(bitmap);
                    }
                }
            }
            finally
            {
                result.UnlockBits(bits);
            }
            return result;
        }

        /// <summary>The document is never changed, so saving writes the loaded bytes.</summary>
        public void Save(Stream stream)
        {
            stream.Write(data, 0, data.Length);
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, data);
        }

        public void Dispose()
        {
            lock (pdfiumLock)
            {
                if (document != IntPtr.Zero)
                {
                    Native.FPDF_CloseDocument(document);
                    document = IntPtr.Zero;
                    pinned.Free();
                }
            }
        }

        private static class Native
        {
            private const string Lib = "pdfium";

            [DllImport(Lib)] public static extern void FPDF_InitLibrary();
            [DllImport(Lib)] public static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string password);
            [DllImport(Lib)] public static extern uint FPDF_GetLastError();
            [DllImport(Lib)] public static extern int FPDF_GetPageCount(IntPtr document);
            [DllImport(Lib)] public static extern int FPDF_GetPageSizeByIndex(IntPtr document, int index, out double width, out double height);
            [DllImport(Lib)] public static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
            [DllImport(Lib)] public static extern void FPDF_ClosePage(IntPtr page);
            [DllImport(Lib)] public static extern void FPDF_CloseDocument(IntPtr document);
            [DllImport(Lib)] public static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr buffer, int stride);
            [DllImport(Lib)] public static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
            [DllImport(Lib)] public static extern void FPDFBitmap_Destroy(IntPtr bitmap);
            [DllImport(Lib)] public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
        }
    }
}
