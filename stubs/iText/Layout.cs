// Stand-in for iText's layout (Document, Canvas, Paragraph, Image), drawing with PdfSharpCore.
using System;
using PdfSharpCore.Drawing;
using iText.Kernel.Pdf;

namespace iText.Layout.Properties
{
    public enum TextAlignment
    {
        LEFT,
        RIGHT,
        CENTER,
        JUSTIFIED,
    }

    public enum VerticalAlignment
    {
        TOP,
        MIDDLE,
        BOTTOM,
    }
}

namespace iText.Layout.Element
{
    public class Paragraph
    {
        internal readonly string Text;
        internal Kernel.Font.PdfFont Font;
        internal float FontSize = 12;

        public Paragraph(string text)
        {
            Text = text;
        }

        public Paragraph SetFont(Kernel.Font.PdfFont font)
        {
            Font = font;
            return this;
        }

        public Paragraph SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }
    }

    public class Image
    {
        internal readonly IO.Image.ImageData Data;

        public Image(IO.Image.ImageData img)
        {
            Data = img;
        }
    }
}

namespace iText.Layout
{
    // Each added image goes on a new A4 page at the top-left margin, at 1 pixel to 1 point, shrunk to fit.
    public class Document
    {
        private const double Margin = 36;
        private readonly PdfDocument pdf;

        public Document(PdfDocument pdfDoc)
        {
            pdf = pdfDoc;
        }

        /// <summary>
        /// Unlike iText, whose Document places elements one after another and starts a new page
        /// only when the current one is full, this stub adds a new page for every image.
        /// </summary>
        public Document Add(Element.Image image)
        {
            byte[] bytes = image.Data.Bytes;
            using (XImage x = XImage.FromStream(() => new System.IO.MemoryStream(bytes)))
            {
                PdfSharpCore.Pdf.PdfPage page = pdf.Doc.AddPage();
                page.Width = Kernel.Geom.PageSize.A4.Width;
                page.Height = Kernel.Geom.PageSize.A4.Height;
                double scale = Math.Min(1, Math.Min((page.Width - 2 * Margin) / x.PixelWidth, (page.Height - 2 * Margin) / x.PixelHeight));
                using (XGraphics g = XGraphics.FromPdfPage(page))
                {
                    g.DrawImage(x, Margin, Margin, x.PixelWidth * scale, x.PixelHeight * scale);
                }
            }
            return this;
        }

        public void Close()
        {
            pdf.Close();
        }
    }

    public class Canvas
    {
        private readonly Kernel.Pdf.Canvas.PdfCanvas canvas;

        /// <summary>
        /// rootArea is ignored here, while iText lays out the canvas's content within that area.
        /// </summary>
        public Canvas(Kernel.Pdf.Canvas.PdfCanvas pdfCanvas, Kernel.Geom.Rectangle rootArea)
        {
            canvas = pdfCanvas;
        }

        // Draws the text anchored at (x, y) from the bottom-left, turned counter-clockwise by angle radians.
        public Canvas ShowTextAligned(Element.Paragraph p, float x, float y, int pageNumber, Properties.TextAlignment textAlign, Properties.VerticalAlignment vertAlign, float radAngle)
        {
            XGraphics g = canvas.Graphics;
            XColor c = canvas.Fill.Value;
            var brush = new XSolidBrush(XColor.FromArgb((int)(canvas.Opacity * 255), c.R, c.G, c.B));
            var font = new XFont(p.Font?.Family ?? "Helvetica", p.FontSize);
            var format = new XStringFormat
            {
                Alignment = textAlign == Properties.TextAlignment.CENTER ? XStringAlignment.Center
                    : textAlign == Properties.TextAlignment.RIGHT ? XStringAlignment.Far : XStringAlignment.Near,
                LineAlignment = vertAlign == Properties.VerticalAlignment.MIDDLE ? XLineAlignment.Center
                    : vertAlign == Properties.VerticalAlignment.BOTTOM ? XLineAlignment.Far : XLineAlignment.Near,
            };
            var at = new XPoint(x, canvas.PageHeight - y);
            XGraphicsState state = g.Save();
            g.RotateAtTransform(-radAngle * 180 / Math.PI, at);
            g.DrawString(p.Text, font, brush, at, format);
            g.Restore(state);
            return this;
        }
    }
}
