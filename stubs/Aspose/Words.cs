// Stand-in for the document library's Words part, which cannot be had here. DocumentFormat.OpenXml
// reads and writes .docx, and NPOI opens password-protected packages. Page layout is plain: a page
// ends at an explicit page break or a section break, and nothing else starts one. No served package
// reads or writes the old binary .doc: its format and encryption are read from its compound-file
// streams, loading one throws, and saving to a .doc path writes .docx content, which Word opens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum LoadFormat
    {
        Auto, Unknown, Doc, Docm, DocPreWord60, Docx, Dot, Dotm, Dotx, FlatOpc, FlatOpcMacroEnabled, FlatOpcTemplate,
        FlatOpcTemplateMacroEnabled, Html, Mhtml, Mobi, Odt, Ott, Rtf, Text, WordML
    }

    public enum SaveFormat { Docx, Pdf }

    public enum ImportFormatMode { KeepSourceFormatting }

    /// <summary>
    /// Always refuses: see LicenseRefusal.
    /// </summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw LicenseRefusal.For(licenseName);
        }
    }

    public class LoadOptions
    {
        internal string m_password;

        public LoadOptions(string password)
        {
            m_password = password;
        }
    }

    public class FileFormatInfo
    {
        public LoadFormat LoadFormat { get; internal set; }
        public bool IsEncrypted { get; internal set; }
    }

    public static class FileFormatUtil
    {
        private static Dictionary<string, LoadFormat> m_formats = new Dictionary<string, LoadFormat>
        {
            ["application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml"] = LoadFormat.Docx,
            ["application/vnd.ms-word.document.macroEnabled.main+xml"] = LoadFormat.Docm,
            ["application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml"] = LoadFormat.Dotx,
            ["application/vnd.ms-word.template.macroEnabledTemplate.main+xml"] = LoadFormat.Dotm,
        };

        /// <summary>
        /// Reads the format from the file's content; anything that is not a Word file, a missing
        /// file included, is Unknown.
        /// </summary>
        public static FileFormatInfo DetectFileFormat(string path)
        {
            OfficeFile file = new OfficeFile(path);
            FileFormatInfo info = new FileFormatInfo { LoadFormat = file.Format(m_formats, LoadFormat.Unknown), IsEncrypted = file.IsEncryptedPackage };
            if (file.HasStream("WordDocument"))
            {
                // The FIB's flags at offset 10 hold fEncrypted (0x0100).
                byte[] fib = new byte[12];
                file.m_root.CreateDocumentInputStream("WordDocument").ReadExactly(fib, 0, 12);
                info.LoadFormat = LoadFormat.Doc;
                info.IsEncrypted = (BitConverter.ToUInt16(fib, 10) & 0x0100) != 0;
            }
            else if (file.m_head.StartsWith("{\\rtf", StringComparison.Ordinal))
            {
                info.LoadFormat = LoadFormat.Rtf;
            }
            return info;
        }
    }

    /// <summary>
    /// A section: its pages, each a list of paragraphs' text.
    /// </summary>
    public class Section
    {
        internal List<List<string>> m_pages = new List<List<string>> { new List<string>() };
    }

    public class Document
    {
        private List<Section> m_sections = new List<Section>();

        /// <summary>
        /// One empty section.
        /// </summary>
        public Document()
        {
            m_sections.Add(new Section());
        }

        /// <summary>
        /// One section holding the given pages.
        /// </summary>
        internal Document(List<List<string>> pages)
        {
            m_sections.Add(new Section { m_pages = pages });
        }

        public Document(string path) : this(path, new LoadOptions(null))
        {
        }

        /// <summary>
        /// Loads a .docx, a protected one with its password; a wrong or missing password throws,
        /// and so does a format that the stand-in cannot read.
        /// </summary>
        public Document(string path, LoadOptions options)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Open(OfficeFile.OpenPackage(path, options.m_password), false))
            {
                Section section = new Section();
                foreach (W.Paragraph p in doc.MainDocumentPart.Document.Body.Descendants<W.Paragraph>())
                {
                    StringBuilder text = new StringBuilder();
                    foreach (OpenXmlElement e in p.Descendants())
                    {
                        if (e is W.Text)
                        {
                            text.Append(((W.Text)e).Text);
                        }
                        else if (e is W.TabChar)
                        {
                            text.Append('\t');
                        }
                        else if (e is W.Break && ((W.Break)e).Type != null && ((W.Break)e).Type.Value == W.BreakValues.Page)
                        {
                            if (text.Length > 0)
                            {
                                section.m_pages.Last().Add(text.ToString());
                            }
                            text.Clear();
                            section.m_pages.Add(new List<string>());
                        }
                    }
                    section.m_pages.Last().Add(text.ToString());
                    if (p.ParagraphProperties != null && p.ParagraphProperties.SectionProperties != null)
                    {
                        m_sections.Add(section);
                        section = new Section();
                    }
                }
                m_sections.Add(section);
            }
        }

        public int PageCount
        {
            get { return m_sections.Sum(s => s.m_pages.Count); }
        }

        public Section FirstChild
        {
            get { return m_sections.FirstOrDefault(); }
        }

        public void RemoveChild(Section section)
        {
            m_sections.Remove(section);
        }

        /// <summary>
        /// Appends the source document's sections.
        /// </summary>
        public void AppendDocument(Document src, ImportFormatMode mode)
        {
            m_sections.AddRange(src.m_sections);
        }

        /// <summary>
        /// Saves as PDF for a .pdf path, else as .docx content.
        /// </summary>
        public void Save(string path)
        {
            Save(path, Path.GetExtension(path).ToLower() == ".pdf" ? SaveFormat.Pdf : SaveFormat.Docx);
        }

        public void Save(string path, SaveFormat format)
        {
            if (format == SaveFormat.Pdf)
            {
                PlainPdf.Save(m_sections.SelectMany(s => s.m_pages), path);
                return;
            }
            W.Body body = new W.Body();
            foreach (Section section in m_sections)
            {
                W.Paragraph last = null;
                for (int i = 0; i < section.m_pages.Count; i++)
                {
                    List<string> lines = section.m_pages[i];
                    for (int l = 0; l < Math.Max(lines.Count, i > 0 ? 1 : 0); l++)
                    {
                        W.Run run = new W.Run(new W.Text(l < lines.Count ? OfficeFile.XmlChars(lines[l]) : "") { Space = SpaceProcessingModeValues.Preserve });
                        if (i > 0 && l == 0)
                        {
                            run.PrependChild(new W.Break { Type = W.BreakValues.Page });
                        }
                        last = body.AppendChild(new W.Paragraph(run));
                    }
                }
                if (section != m_sections.Last())
                {
                    (last ?? body.AppendChild(new W.Paragraph())).PrependChild(new W.ParagraphProperties(new W.SectionProperties()));
                }
            }
            body.AppendChild(new W.SectionProperties());
            using (WordprocessingDocument doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                doc.AddMainDocumentPart().Document = new W.Document(body);
            }
        }
    }
}
