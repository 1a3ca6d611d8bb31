// Stand-in for the document library's Pdf part, which cannot be had here. PdfPig opens, copies and
// writes PDFs and reads their text. Saving to another format is a plain stand-in for the
// conversion engine: it writes each page's text, in reading order, one line a text line, in page
// order (Word, Excel and PowerPoint through the other parts' stand-ins; XPS pages show the page
// rendered as an image).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    public enum LoadFormat { CGM, EPUB, HTML, MHT, PCL, PS, SVG, TEX, XML, XPS, XSLFO }

    public enum SaveFormat { Pdf, Doc, DocX, Xps, Html, Xml, TeX, Svg, MobiXml, Excel, Epub, Pptx }

    public enum PasswordType { None, User, Owner }

    /// <summary>
    /// Always refuses: see LicenseRefusal.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Throws for every licence file, unlike Aspose.Pdf, whose License loads a valid licence
        /// and throws only for a missing or invalid one; callers such as the licence helper
        /// therefore always log a refusal and run unlicensed here.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw LicenseRefusal.For(licenseName);
        }
    }

    /// <summary>
    /// A PDF page: the document it comes from and its number there.
    /// </summary>
    public class Page
    {
        internal Document m_owner;
        internal int m_number;

        internal Page(Document owner, int number)
        {
            m_owner = owner;
            m_number = number;
        }

        /// <summary>
        /// The page's text lines in reading order.
        /// </summary>
        internal List<string> Lines()
        {
            string text = ContentOrderTextExtractor.GetText(m_owner.m_pdf.GetPage(m_number));
            return text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }

    /// <summary>
    /// The pages of a document, 1-based.
    /// </summary>
    public class PageCollection
    {
        private List<Page> m_pages = new List<Page>();

        public int Count
        {
            get { return m_pages.Count; }
        }

        public Page this[int index]
        {
            get { return m_pages[index - 1]; }
        }

        /// <summary>
        /// Adds a page, which may come from another document.
        /// </summary>
        public void Add(Page page)
        {
            m_pages.Add(page);
        }
    }

    public class Document : IDisposable
    {
        internal byte[] m_bytes;
        internal string m_password;
        internal PdfDocument m_pdf;

        public PageCollection Pages { get; } = new PageCollection();

        public Document()
        {
        }

        public Document(string path) : this(path, "")
        {
        }

        /// <summary>
        /// Opens a PDF; a missing or damaged file and a wrong or missing password throw.
        /// </summary>
        public Document(string path, string password)
        {
            m_bytes = File.ReadAllBytes(path);
            m_password = password;
            m_pdf = PdfDocument.Open(m_bytes, new ParsingOptions { Password = password });
            for (int i = 1; i <= m_pdf.NumberOfPages; i++)
            {
                Pages.Add(new Page(this, i));
            }
        }

        /// <summary>
        /// Releases the opened PDF.
        /// </summary>
        public void Dispose()
        {
            m_pdf?.Dispose();
        }

        public void Save(string path, SaveFormat format)
        {
            List<List<string>> pages = new List<List<string>>();
            for (int i = 1; i <= Pages.Count && format != SaveFormat.Pdf; i++)
            {
                pages.Add(Pages[i].Lines());
            }
            string body = String.Concat(pages.Select(p => "<div class=\"page\">" + String.Concat(p.Select(l => "<p>" + OfficeFile.Escape(l) + "</p>")) + "</div>\n"));
            string xhtml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>Document</title></head><body>\n" + body + "</body></html>";
            switch (format)
            {
                case SaveFormat.Pdf:
                    using (PdfDocumentBuilder builder = new PdfDocumentBuilder())
                    {
                        for (int i = 1; i <= Pages.Count; i++)
                        {
                            builder.AddPage(Pages[i].m_owner.m_pdf, Pages[i].m_number);
                        }
                        File.WriteAllBytes(path, builder.Build());
                    }
                    break;
                case SaveFormat.Doc:
                case SaveFormat.DocX:
                    new Aspose.Words.Document(pages).Save(path);
                    break;
                case SaveFormat.Excel:
                    new Aspose.Cells.Workbook(pages).Save(path);
                    break;
                case SaveFormat.Pptx:
                    new Aspose.Slides.Presentation(pages).Save(path, Aspose.Slides.Export.SaveFormat.Pptx);
                    break;
                case SaveFormat.Html:
                    File.WriteAllText(path, "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Document</title></head><body>\n" + body + "</body></html>");
                    break;
                case SaveFormat.MobiXml:
                    File.WriteAllText(path, xhtml.Replace("</div>\n<div", "</div>\n<mbp:pagebreak xmlns:mbp=\"urn:mobipocket\"/>\n<div"));
                    break;
                case SaveFormat.Xml:
                    File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Document>\n" + String.Concat(pages.Select(p =>
                        "<Page>" + String.Concat(p.Select(l => "<Line>" + OfficeFile.Escape(l) + "</Line>")) + "</Page>\n")) + "</Document>");
                    break;
                case SaveFormat.TeX:
                    File.WriteAllText(path, "\\documentclass{article}\n\\begin{document}\n" + String.Join("\\newpage\n", pages.Select(p =>
                        String.Concat(p.Select(l => TeX(l) + "\n\n")))) + "\\end{document}\n");
                    break;
                case SaveFormat.Svg:
                    StringBuilder svg = new StringBuilder("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"612\" height=\"" + Convert.ToString(792 * pages.Count) + "\">\n");
                    for (int n = 0; n < pages.Count; n++)
                    {
                        for (int l = 0; l < pages[n].Count; l++)
                        {
                            svg.Append("<text x=\"40\" y=\"" + Convert.ToString(792 * n + 50 + 14 * l) + "\" font-family=\"Helvetica\" font-size=\"11\">" + OfficeFile.Escape(pages[n][l]) + "</text>\n");
                        }
                    }
                    File.WriteAllText(path, svg + "</svg>");
                    break;
                case SaveFormat.Epub:
                    WriteZip(path, new Dictionary<string, string>
                    {
                        ["mimetype"] = "application/epub+zip",
                        ["META-INF/container.xml"] = "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>",
                        ["content.opf"] = "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:identifier id=\"id\">urn:uuid:" + Guid.NewGuid() +
                            "</dc:identifier><dc:title>Document</dc:title><dc:language>en</dc:language><meta property=\"dcterms:modified\">" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") +
                            "</meta></metadata><manifest><item id=\"nav\" href=\"nav.xhtml\" media-type=\"application/xhtml+xml\" properties=\"nav\"/><item id=\"text\" href=\"text.xhtml\" media-type=\"application/xhtml+xml\"/></manifest><spine><itemref idref=\"text\"/></spine></package>",
                        ["nav.xhtml"] = "<?xml version=\"1.0\"?><html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\"><head><title>Contents</title></head><body><nav epub:type=\"toc\"><ol><li><a href=\"text.xhtml\">Document</a></li></ol></nav></body></html>",
                        ["text.xhtml"] = xhtml,
                    });
                    break;
                case SaveFormat.Xps:
                    Dictionary<string, string> parts = new Dictionary<string, string>
                    {
                        ["[Content_Types].xml"] = "<?xml version=\"1.0\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/><Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/><Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/><Default Extension=\"png\" ContentType=\"image/png\"/></Types>",
                        ["_rels/.rels"] = "<?xml version=\"1.0\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"/FixedDocumentSequence.fdseq\"/></Relationships>",
                        ["FixedDocumentSequence.fdseq"] = "<FixedDocumentSequence xmlns=\"http://schemas.microsoft.com/xps/2005/06\"><DocumentReference Source=\"/Documents/1/FixedDocument.fdoc\"/></FixedDocumentSequence>",
                        ["Documents/1/FixedDocument.fdoc"] = "<FixedDocument xmlns=\"http://schemas.microsoft.com/xps/2005/06\">" + String.Concat(pages.Select((p, n) => "<PageContent Source=\"/Documents/1/Pages/" + Convert.ToString(n + 1) + ".fpage\"/>")) + "</FixedDocument>",
                    };
                    Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
                    for (int n = 1; n <= pages.Count; n++)
                    {
                        MemoryStream png = new MemoryStream();
                        new Devices.PngDevice(new Devices.Resolution(96)).Process(Pages[n], png);
                        SixLabors.ImageSharp.IImageInfo info = SixLabors.ImageSharp.Image.Identify(png.ToArray());
                        string size = Convert.ToString(info.Width) + "," + Convert.ToString(info.Height);
                        string image = "/Documents/1/Resources/" + Convert.ToString(n) + ".png";
                        images[image.TrimStart('/')] = png.ToArray();
                        parts["Documents/1/Pages/_rels/" + Convert.ToString(n) + ".fpage.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"R1\" Type=\"http://schemas.microsoft.com/xps/2005/06/required-resource\" Target=\"" + image + "\"/></Relationships>";
                        parts["Documents/1/Pages/" + Convert.ToString(n) + ".fpage"] = "<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" xml:lang=\"en-US\" Width=\"" + Convert.ToString(info.Width) + "\" Height=\"" + Convert.ToString(info.Height) +
                            "\"><Path Data=\"M 0,0 L " + Convert.ToString(info.Width) + ",0 " + size + " 0," + Convert.ToString(info.Height) + " Z\" AutomationProperties.Name=\"" + OfficeFile.Escape(String.Join("\n", pages[n - 1])) +
                            "\"><Path.Fill><ImageBrush ImageSource=\"" + image + "\" Viewbox=\"0,0," + size + "\" ViewboxUnits=\"Absolute\" Viewport=\"0,0," + size + "\" ViewportUnits=\"Absolute\"/></Path.Fill></Path></FixedPage>";
                    }
                    WriteZip(path, parts, images);
                    break;
            }
        }

        /// <summary>
        /// Escapes the characters that TeX reads as commands.
        /// </summary>
        private static string TeX(string line)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in line)
            {
                sb.Append(c == '\\' ? "\\textbackslash{}" : c == '~' ? "\\textasciitilde{}" : c == '^' ? "\\textasciicircum{}" : "&%$#_{}".IndexOf(c) >= 0 ? "\\" + c : Convert.ToString(c));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes a zip of text parts, in the order given and the first one stored, then binary parts.
        /// </summary>
        private static void WriteZip(string path, Dictionary<string, string> texts, Dictionary<string, byte[]> binaries = null)
        {
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> part in texts)
                {
                    using (Stream s = zip.CreateEntry(part.Key, part.Key == "mimetype" ? CompressionLevel.NoCompression : CompressionLevel.Optimal).Open())
                    {
                        s.Write(Encoding.UTF8.GetBytes(part.Value));
                    }
                }
                foreach (KeyValuePair<string, byte[]> part in binaries ?? new Dictionary<string, byte[]>())
                {
                    using (Stream s = zip.CreateEntry(part.Key).Open())
                    {
                        s.Write(part.Value);
                    }
                }
            }
        }
    }
}

namespace Aspose.Pdf.Facades
{
    /// <summary>
    /// What a file tells of itself as a PDF.
    /// </summary>
    public class PdfFileInfo : IDisposable
    {
        private string m_path;

        public PdfFileInfo(string path)
        {
            m_path = path;
        }

        /// <summary>
        /// Nothing stays open: each property opens and closes the file.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// True when the file starts with a PDF header; false, not a throw, for any other file.
        /// </summary>
        public bool IsPdfFile
        {
            get
            {
                try
                {
                    using (PdfDocument pdf = PdfDocument.Open(m_path))
                    {
                        return true;
                    }
                }
                catch (PdfDocumentEncryptedException)
                {
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsEncrypted
        {
            get { return PasswordType != PasswordType.None; }
        }

        /// <summary>
        /// User when an encrypted file opens without a password, Owner when it needs one; a file
        /// that is missing or not a PDF throws.
        /// </summary>
        public PasswordType PasswordType
        {
            get
            {
                try
                {
                    using (PdfDocument pdf = PdfDocument.Open(m_path))
                    {
                        return pdf.IsEncrypted ? PasswordType.User : PasswordType.None;
                    }
                }
                catch (PdfDocumentEncryptedException)
                {
                    return PasswordType.Owner;
                }
            }
        }
    }
}
