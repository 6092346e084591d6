// Stand-in for Syncfusion.Pdf's documents and pages (new, merged and loaded), handing on to PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf.IO;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    /// <summary>
    /// Each wrapper holds a PdfSharpCore document, and every page whose Graphics was used is ended
    /// by Save, Close or Dispose. Dispose releases nothing else, unlike Syncfusion's.
    /// </summary>
    public abstract class PdfDocumentBase : IDisposable
    {
        internal PdfSharpCore.Pdf.PdfDocument Doc;
        internal List<PdfPageBase> DrawnPages = new List<PdfPageBase>();

        // Appends every page of the PDF in the stream to the end of dest. A still empty dest takes
        // the first PDF whole, so that its embedded files and other document parts are kept.
        public static void Merge(PdfDocumentBase dest, Stream source)
        {
            if (dest.Doc.PageCount == 0 && dest.DrawnPages.Count == 0)
            {
                dest.Doc = PdfReader.Open(source, PdfDocumentOpenMode.Modify);
                return;
            }
            var src = PdfReader.Open(source, PdfDocumentOpenMode.Import);
            foreach (var page in src.Pages)
            {
                dest.Doc.AddPage(page);
            }
        }

        public void Save(Stream stream)
        {
            Dispose();
            Doc.Save(stream, false);
        }

        public void Close()
        {
            Dispose();
        }

        // Ends drawing on every page, which writes what was drawn into the page.
        public void Dispose()
        {
            foreach (var page in DrawnPages)
            {
                page.EndDrawing();
            }
        }
    }

    public class PdfDocument : PdfDocumentBase
    {
        public PdfDocument()
        {
            Doc = new PdfSharpCore.Pdf.PdfDocument();
            Pages = new PdfPageCollection(this);
        }

        public PdfPageCollection Pages { get; }
    }

    public class PdfPageCollection
    {
        private readonly PdfDocument owner;

        internal PdfPageCollection(PdfDocument owner)
        {
            this.owner = owner;
        }

        // A new A4 page whose drawing area lies inside 40-point margins.
        public PdfPage Add()
        {
            var inner = owner.Doc.AddPage();
            inner.Size = PageSize.A4;
            var page = new PdfPage(owner, inner, 40);
            owner.DrawnPages.Add(page);
            return page;
        }
    }

    public abstract class PdfPageBase
    {
        internal PdfSharpCore.Pdf.PdfPage Inner;
        internal double Margin;
        private PdfGraphics graphics;

        internal PdfPageBase(PdfSharpCore.Pdf.PdfPage inner, double margin)
        {
            Inner = inner;
            Margin = margin;
        }

        public PdfGraphics Graphics
        {
            get
            {
                if (graphics == null)
                {
                    var gfx = XGraphics.FromPdfPage(Inner, XGraphicsPdfPageOptions.Append);
                    gfx.TranslateTransform(Margin, Margin);
                    graphics = new PdfGraphics(gfx);
                }
                return graphics;
            }
        }

        internal void EndDrawing()
        {
            graphics?.Gfx.Dispose();
            graphics = null;
        }
    }

    public class PdfPage : PdfPageBase
    {
        internal PdfDocument Document;

        internal PdfPage(PdfDocument document, PdfSharpCore.Pdf.PdfPage inner, double margin) : base(inner, margin)
        {
            Document = document;
        }

        public SizeF GetClientSize()
        {
            return new SizeF((float)(Inner.Width.Point - 2 * Margin), (float)(Inner.Height.Point - 2 * Margin));
        }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument : PdfDocumentBase
    {
        public PdfLoadedDocument(byte[] data)
        {
            Doc = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Modify);
            foreach (var page in Doc.Pages)
            {
                DrawnPages.Add(new LoadedPage(page));
            }
        }

        public IList<PdfPageBase> Pages => DrawnPages;

        /// <summary>
        /// completely is ignored: the pages are only ended for drawing, and the document is not
        /// released.
        /// </summary>
        public void Close(bool completely)
        {
            Dispose();
        }

        private class LoadedPage : PdfPageBase
        {
            internal LoadedPage(PdfSharpCore.Pdf.PdfPage inner) : base(inner, 0)
            {
            }
        }
    }
}
