// Stand-in for iText's kernel (PdfDocument, reader/writer, pages, file specs, canvas, colours, fonts), over PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf.Advanced;
using Sharp = PdfSharpCore.Pdf;

namespace iText.Kernel.Pdf
{
    public class PdfVersion
    {
        public static readonly PdfVersion PDF_2_0 = new PdfVersion("2.0");

        internal readonly string Text;

        private PdfVersion(string text)
        {
            Text = text;
        }
    }

    public class WriterProperties
    {
        internal PdfVersion Version;

        public WriterProperties SetPdfVersion(PdfVersion version)
        {
            Version = version;
            return this;
        }
    }

    public class PdfReader
    {
        internal readonly string Path;

        public PdfReader(string filename)
        {
            Path = filename;
        }
    }

    public class PdfWriter
    {
        internal readonly string Path;
        internal readonly WriterProperties Properties;

        public PdfWriter(string filename) : this(filename, new WriterProperties())
        {
        }

        public PdfWriter(string filename, WriterProperties properties)
        {
            Path = filename;
            Properties = properties;
        }
    }

    public class PdfResources
    {
    }

    public class PdfStream
    {
    }

    public class PdfPage
    {
        internal readonly Sharp.PdfPage Page;
        internal readonly PdfDocument Document;

        internal PdfPage(Sharp.PdfPage page, PdfDocument document)
        {
            Page = page;
            Document = document;
        }

        // The new (empty) stream is drawn under the page's content; nothing is ever drawn into it here.
        public PdfStream NewContentStreamBefore()
        {
            return new PdfStream();
        }
    }

    public class PdfDocument
    {
        internal readonly Sharp.PdfDocument Doc;
        internal readonly List<XGraphics> OpenGraphics = new List<XGraphics>();
        private readonly PdfWriter writer;
        private readonly SortedDictionary<string, Filespec.PdfFileSpec> attachments = new SortedDictionary<string, Filespec.PdfFileSpec>(StringComparer.Ordinal);

        public PdfDocument(PdfWriter writer)
        {
            this.writer = writer;
            Doc = new Sharp.PdfDocument();
        }

        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            this.writer = writer;
            Doc = Sharp.IO.PdfReader.Open(reader.Path, Sharp.IO.PdfDocumentOpenMode.Modify);
        }

        public PdfPage GetFirstPage()
        {
            return GetPage(1);
        }

        public PdfPage GetPage(int pageNum)
        {
            return new PdfPage(Doc.Pages[pageNum - 1], this);
        }

        public int GetNumberOfPages()
        {
            return Doc.PageCount;
        }

        public Geom.PageSize GetDefaultPageSize()
        {
            return Geom.PageSize.A4;
        }

        // The first file added under a name is kept, as for any name tree entry.
        public void AddFileAttachment(string key, Filespec.PdfFileSpec fs)
        {
            attachments.TryAdd(key, fs);
        }

        public void Close()
        {
            foreach (XGraphics g in OpenGraphics)
            {
                g.Dispose();
            }
            OpenGraphics.Clear();
            if (attachments.Count > 0)
            {
                WriteEmbeddedFiles();
            }
            if (writer.Properties.Version != null)
            {
                // PdfSharpCore writes 1.x headers only; the catalog's /Version raises the file to the later version.
                Doc.Internals.Catalog.Elements.SetName("/Version", "/" + writer.Properties.Version.Text);
            }
            Doc.Save(writer.Path);
        }

        // Catalog /Names /EmbeddedFiles: a flat name tree of (name, /Filespec) pairs, sorted by name.
        private void WriteEmbeddedFiles()
        {
            Sharp.PdfDictionary names = Doc.Internals.Catalog.Elements.GetDictionary("/Names");
            if (names == null)
            {
                names = new Sharp.PdfDictionary(Doc);
                Doc.Internals.Catalog.Elements["/Names"] = names;
            }
            var entries = new SortedDictionary<string, Sharp.PdfItem>(StringComparer.Ordinal);
            Sharp.PdfArray old = names.Elements.GetDictionary("/EmbeddedFiles")?.Elements.GetArray("/Names");
            for (int i = 0; old != null && i + 1 < old.Elements.Count; i += 2)
            {
                entries.TryAdd(old.Elements.GetString(i), old.Elements[i + 1]);
            }
            foreach (KeyValuePair<string, Filespec.PdfFileSpec> a in attachments)
            {
                entries.TryAdd(a.Key, a.Value.Dictionary.Reference);
            }
            var array = new Sharp.PdfArray(Doc);
            foreach (KeyValuePair<string, Sharp.PdfItem> e in entries)
            {
                array.Elements.Add(new Sharp.PdfString(e.Key, Sharp.PdfStringEncoding.Unicode));
                array.Elements.Add(e.Value);
            }
            var tree = new Sharp.PdfDictionary(Doc);
            tree.Elements["/Names"] = array;
            names.Elements["/EmbeddedFiles"] = tree;
        }
    }
}

namespace iText.Kernel.Pdf.Filespec
{
    public class PdfFileSpec
    {
        internal readonly Sharp.PdfDictionary Dictionary;

        private PdfFileSpec(Sharp.PdfDictionary dictionary)
        {
            Dictionary = dictionary;
        }

        // A /Filespec dictionary whose /EF points at an /EmbeddedFile stream holding fileStore.
        public static PdfFileSpec CreateEmbeddedFileSpec(PdfDocument doc, byte[] fileStore, string description, string fileDisplay, string mimeType, object fileParameter, string afRelationshipValue)
        {
            Sharp.PdfDocument d = doc.Doc;
            var file = new Sharp.PdfDictionary(d);
            file.Elements.SetName("/Type", "/EmbeddedFile");
            if (mimeType != null)
            {
                file.Elements.SetName("/Subtype", "/" + mimeType);
            }
            // The fileParameter argument is ignored, and /Params gets only /Size, whereas iText
            // stores the given parameter dictionary as the embedded file's /Params.
            var par = new Sharp.PdfDictionary(d);
            par.Elements.SetInteger("/Size", fileStore.Length);
            file.Elements["/Params"] = par;
            file.CreateStream(fileStore);
            d.Internals.AddObject(file);

            var ef = new Sharp.PdfDictionary(d);
            ef.Elements["/F"] = file.Reference;
            ef.Elements["/UF"] = file.Reference;
            var spec = new Sharp.PdfDictionary(d);
            spec.Elements.SetName("/Type", "/Filespec");
            spec.Elements["/F"] = new Sharp.PdfString(fileDisplay);
            spec.Elements["/UF"] = new Sharp.PdfString(fileDisplay, Sharp.PdfStringEncoding.Unicode);
            if (description != null)
            {
                spec.Elements["/Desc"] = new Sharp.PdfString(description, Sharp.PdfStringEncoding.Unicode);
            }
            if (afRelationshipValue != null)
            {
                spec.Elements.SetName("/AFRelationship", "/" + afRelationshipValue);
            }
            spec.Elements["/EF"] = ef;
            d.Internals.AddObject(spec);
            return new PdfFileSpec(spec);
        }
    }
}

namespace iText.Kernel.Pdf.Extgstate
{
    public class PdfExtGState
    {
        internal float FillOpacity = 1;

        public PdfExtGState SetFillOpacity(float fillingAlphaConstant)
        {
            FillOpacity = fillingAlphaConstant;
            return this;
        }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    // Draws over the page's content with an XGraphics, opened on first use and closed with the document.
    public class PdfCanvas
    {
        internal Colors.Color Fill = Colors.ColorConstants.BLACK;
        internal float Opacity = 1;
        private readonly PdfPage page;
        private readonly Stack<(Colors.Color, float)> states = new Stack<(Colors.Color, float)>();
        private XGraphics graphics;

        public PdfCanvas(PdfPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// All three arguments are ignored, unlike iText, which draws into the given content
        /// stream. page stays null, so anything that reaches Graphics or PageHeight through this
        /// canvas throws a NullReferenceException.
        /// </summary>
        public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document)
        {
        }

        internal XGraphics Graphics
        {
            get
            {
                if (graphics == null)
                {
                    graphics = XGraphics.FromPdfPage(page.Page, XGraphicsPdfPageOptions.Append);
                    page.Document.OpenGraphics.Add(graphics);
                }
                return graphics;
            }
        }

        internal double PageHeight => page.Page.Height.Point;

        public PdfCanvas SetFillColor(Colors.Color color)
        {
            Fill = color;
            return this;
        }

        public PdfCanvas SetExtGState(Extgstate.PdfExtGState extGState)
        {
            Opacity = extGState.FillOpacity;
            return this;
        }

        /// <summary>
        /// Only the fill colour and opacity are kept on an in-memory stack; unlike iText, SaveState
        /// and RestoreState write no q/Q operators to the page.
        /// </summary>
        public PdfCanvas SaveState()
        {
            states.Push((Fill, Opacity));
            return this;
        }

        public PdfCanvas RestoreState()
        {
            (Fill, Opacity) = states.Pop();
            return this;
        }
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        internal readonly XColor Value;

        internal Color(XColor value)
        {
            Value = value;
        }
    }

    public static class ColorConstants
    {
        public static readonly Color BLACK = new Color(XColors.Black);
        public static readonly Color RED = new Color(XColors.Red);
    }
}

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        internal readonly float Width;
        internal readonly float Height;

        internal Rectangle(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public class PageSize : Rectangle
    {
        public static readonly PageSize A4 = new PageSize(595, 842);

        private PageSize(float width, float height) : base(width, height)
        {
        }
    }
}

namespace iText.IO.Font
{
    public class FontProgram
    {
        internal readonly string Name;

        internal FontProgram(string name)
        {
            Name = name;
        }
    }

    public static class FontProgramFactory
    {
        // The font file is read by its path; a missing file throws. PdfSharpCore then finds it through FileFontResolver.
        public static FontProgram CreateFont(string fontProgram)
        {
            string path = Path.GetFullPath(fontProgram);
            FileFontResolver.Add(path, File.ReadAllBytes(path));
            return new FontProgram(path);
        }
    }

    // Serves font files read by FontProgramFactory to PdfSharpCore; other families go to the resolver it wraps.
    internal class FileFontResolver : IFontResolver
    {
        private static readonly Dictionary<string, byte[]> Fonts = new Dictionary<string, byte[]>();
        private readonly IFontResolver next;

        private FileFontResolver(IFontResolver next)
        {
            this.next = next;
        }

        public string DefaultFontName => next.DefaultFontName;

        internal static void Add(string name, byte[] data)
        {
            lock (Fonts)
            {
                Fonts[name] = data;
                if (!(GlobalFontSettings.FontResolver is FileFontResolver))
                {
                    GlobalFontSettings.FontResolver = new FileFontResolver(GlobalFontSettings.FontResolver);
                }
            }
        }

        public byte[] GetFont(string faceName)
        {
            lock (Fonts)
            {
                return Fonts.TryGetValue(faceName, out byte[] data) ? data : next.GetFont(faceName);
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            lock (Fonts)
            {
                return Fonts.ContainsKey(familyName) ? new FontResolverInfo(familyName) : next.ResolveTypeface(familyName, isBold, isItalic);
            }
        }
    }
}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal readonly string Family;

        internal PdfFont(string family)
        {
            Family = family;
        }
    }

    public static class PdfFontFactory
    {
        public static PdfFont CreateFont(IO.Font.FontProgram fontProgram)
        {
            return new PdfFont(fontProgram.Name);
        }
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly byte[] Bytes;

        internal ImageData(byte[] bytes)
        {
            Bytes = bytes;
        }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes)
        {
            if (SixLabors.ImageSharp.Image.Identify(bytes) == null)
            {
                throw new ArgumentException("Image type not supported.");
            }
            return new ImageData(bytes);
        }
    }
}
