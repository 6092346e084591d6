// Stand-in for Syncfusion.Pdf.Graphics (drawing, fonts, pens, brushes, flowing text), handing on to PdfSharpCore.
using System;
using System.Collections.Generic;
using PdfSharpCore.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>
    /// Every color drawn through this class is faded by the last SetTransparency value. That value
    /// reaches only pen and brush colors of strings drawn afterwards, not everything drawn on the
    /// page.
    /// </summary>
    public class PdfGraphics
    {
        internal XGraphics Gfx;
        private double alpha = 1;

        internal PdfGraphics(XGraphics gfx)
        {
            Gfx = gfx;
        }

        public PdfGraphicsState Save()
        {
            return new PdfGraphicsState(Gfx.Save());
        }

        public void SetTransparency(float value)
        {
            alpha = value;
        }

        public void RotateTransform(float angle)
        {
            Gfx.RotateTransform(angle);
        }

        public void DrawString(string text, PdfFont font, PdfPen pen, PdfBrush brush, PointF point)
        {
            if (pen != null)
            {
                var path = new XGraphicsPath();
                path.AddString(text, font.Font.FontFamily, font.Font.Style, font.Font.Size, new XPoint(point.X, point.Y), XStringFormats.TopLeft);
                // The outline is stroked 0.5 points wide, whereas a Syncfusion pen defaults to 1
                // point.
                Gfx.DrawPath(new XPen(Fade(pen.Color), 0.5), path);
            }
            if (brush != null)
            {
                Gfx.DrawString(text, font.Font, new XSolidBrush(Fade(brush.Color)), point.X, point.Y, XStringFormats.TopLeft);
            }
        }

        internal void DrawLine(string text, PdfFont font, double x, double y)
        {
            Gfx.DrawString(text, font.Font, new XSolidBrush(Fade(XColors.Black)), x, y, XStringFormats.TopLeft);
        }

        private XColor Fade(XColor color)
        {
            return XColor.FromArgb((int)(alpha * color.A * 255), color.R, color.G, color.B);
        }
    }

    public class PdfGraphicsState
    {
        internal XGraphicsState State;

        internal PdfGraphicsState(XGraphicsState state)
        {
            State = state;
        }
    }

    public enum PdfFontFamily
    {
        Helvetica
    }

    public abstract class PdfFont
    {
        internal XFont Font;
    }

    public class PdfStandardFont : PdfFont
    {
        // The standard Helvetica is drawn with DejaVu Sans, the sans-serif face installed here.
        public PdfStandardFont(PdfFontFamily family, float size)
        {
            Font = new XFont("DejaVu Sans", size);
        }
    }

    public class PdfPen
    {
        internal XColor Color;

        internal PdfPen(XColor color)
        {
            Color = color;
        }
    }

    public class PdfBrush
    {
        internal XColor Color;

        internal PdfBrush(XColor color)
        {
            Color = color;
        }
    }

    public static class PdfPens
    {
        public static PdfPen Red => new PdfPen(XColors.Red);
    }

    public static class PdfBrushes
    {
        public static PdfBrush Red => new PdfBrush(XColors.Red);
    }

    public enum PdfLayoutType
    {
        Paginate
    }

    public enum PdfLayoutBreakType
    {
        FitPage
    }

    /// <summary>
    /// Layout and Break are never read: Draw always continues onto new pages when one is full.
    /// </summary>
    public class PdfLayoutFormat
    {
        public PdfLayoutType Layout { get; set; }
        public PdfLayoutBreakType Break { get; set; }
    }

    public class PdfTextElement
    {
        private readonly string text;
        private readonly PdfFont font;

        public PdfTextElement(string text, PdfFont font)
        {
            this.text = text;
            this.font = font;
        }

        // Wraps the text to the width of bounds and continues on new pages of the same document
        // when a page is full.
        public void Draw(PdfPage page, RectangleF bounds, PdfLayoutFormat format)
        {
            double lineHeight = font.Font.GetHeight();
            double y = bounds.Y;
            double bottom = Math.Min(bounds.Y + bounds.Height, page.GetClientSize().Height);
            foreach (var line in Wrap(page.Graphics.Gfx, bounds.Width))
            {
                if (y + lineHeight > bottom && y > 0)
                {
                    page = page.Document.Pages.Add();
                    y = 0;
                    bottom = page.GetClientSize().Height;
                }
                page.Graphics.DrawLine(line, font, bounds.X, y);
                y += lineHeight;
            }
        }

        private IEnumerable<string> Wrap(XGraphics gfx, double width)
        {
            foreach (var paragraph in text.Replace("\r", "").Replace("\t", "    ").Split('\n'))
            {
                string line = "";
                foreach (var word in paragraph.Split(' '))
                {
                    string next = line.Length == 0 ? word : line + " " + word;
                    if (gfx.MeasureString(next, font.Font).Width <= width)
                    {
                        line = next;
                        continue;
                    }
                    if (line.Length > 0)
                    {
                        yield return line;
                        line = "";
                    }
                    foreach (char c in word)
                    {
                        if (line.Length > 0 && gfx.MeasureString(line + c, font.Font).Width > width)
                        {
                            yield return line;
                            line = "";
                        }
                        line += c;
                    }
                }
                yield return line;
            }
        }
    }
}
