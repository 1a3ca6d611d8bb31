// Stand-in for the document library's Slides part, which cannot be had here. DocumentFormat.OpenXml
// reads and writes .pptx, and NPOI opens password-protected packages. A slide is held as its
// paragraphs' text; saving writes a plain .pptx (one master, layout and theme, each slide's text in
// a text box) or, as PDF, the plain renderer: one page a slide. No served package reads or writes
// the old binary .ppt: its format and encryption are read from its compound-file streams, and
// loading one throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    /// <summary>
    /// PresentationFactory reads a file's kind through OfficeFile, the path constructor takes each
    /// slide's paragraph text from a .pptx opened through OfficeFile.OpenPackage, and
    /// SlideCollection keeps and copies those text lists. Save then rebuilds a package from nothing
    /// but those lists. On the presentation part, rId1 is the master and rId2 the theme, so slide
    /// parts take rId3 upward while slide ids count up from 256.
    /// </summary>
    public enum LoadFormat { Auto, Unknown, Odp, Otp, Potm, Potx, Pps, Ppsm, Ppsx, Ppt, Ppt95, Pptm, Pptx }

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
        public string Password { get; set; }
    }

    public interface IPresentationInfo
    {
        LoadFormat LoadFormat { get; }
        bool IsEncrypted { get; }
    }

    internal class PresentationInfo : IPresentationInfo
    {
        public LoadFormat LoadFormat { get; set; }
        public bool IsEncrypted { get; set; }
    }

    public class PresentationFactory
    {
        private static Dictionary<string, LoadFormat> m_formats = new Dictionary<string, LoadFormat>
        {
            ["application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml"] = LoadFormat.Pptx,
            ["application/vnd.ms-powerpoint.presentation.macroEnabled.main+xml"] = LoadFormat.Pptm,
            ["application/vnd.openxmlformats-officedocument.presentationml.slideshow.main+xml"] = LoadFormat.Ppsx,
            ["application/vnd.ms-powerpoint.slideshow.macroEnabled.main+xml"] = LoadFormat.Ppsm,
            ["application/vnd.openxmlformats-officedocument.presentationml.template.main+xml"] = LoadFormat.Potx,
            ["application/vnd.ms-powerpoint.template.macroEnabled.main+xml"] = LoadFormat.Potm,
        };

        public static PresentationFactory Instance { get; } = new PresentationFactory();

        /// <summary>
        /// Reads the format from the file's content; anything that is not a presentation, a
        /// missing file included, is Unknown.
        /// </summary>
        public IPresentationInfo GetPresentationInfo(string path)
        {
            OfficeFile file = new OfficeFile(path);
            if (file.HasStream("PowerPoint Document"))
            {
                return new PresentationInfo { LoadFormat = LoadFormat.Ppt, IsEncrypted = file.HasStream("EncryptedSummary") };
            }
            return new PresentationInfo { LoadFormat = file.Format(m_formats, LoadFormat.Unknown), IsEncrypted = file.IsEncryptedPackage };
        }
    }

    public interface ISlide
    {
    }

    internal class Slide : ISlide
    {
        internal List<string> m_lines = new List<string>();
    }

    public class SlideCollection : IEnumerable<ISlide>
    {
        internal List<Slide> m_slides = new List<Slide>();

        public int Count
        {
            get { return m_slides.Count; }
        }

        /// <summary>
        /// Adds a copy of the slide, which may come from another presentation.
        /// </summary>
        public ISlide AddClone(ISlide slide)
        {
            // Only the text lines are copied; the library's clone also brings the slide's shapes,
            // pictures, formatting and layout.
            m_slides.Add(new Slide { m_lines = new List<string>(((Slide)slide).m_lines) });
            return m_slides.Last();
        }

        public void RemoveAt(int index)
        {
            m_slides.RemoveAt(index);
        }

        public IEnumerator<ISlide> GetEnumerator()
        {
            return m_slides.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Presentation : IDisposable
    {
        private const string m_ns = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";
        private const string m_tree = "<p:cSld><p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";

        public SlideCollection Slides { get; } = new SlideCollection();

        /// <summary>
        /// One blank slide.
        /// </summary>
        public Presentation()
        {
            Slides.m_slides.Add(new Slide());
        }

        /// <summary>
        /// One slide a page.
        /// </summary>
        internal Presentation(List<List<string>> pages)
        {
            Slides.m_slides.AddRange(pages.Select(p => new Slide { m_lines = p }));
        }

        public Presentation(string path) : this(path, new LoadOptions())
        {
        }

        /// <summary>
        /// Opens a .pptx, a protected one with its password; a wrong or missing password throws,
        /// and so does a format that the stand-in cannot read.
        /// </summary>
        public Presentation(string path, LoadOptions options)
        {
            using (PresentationDocument doc = PresentationDocument.Open(OfficeFile.OpenPackage(path, options.Password), false))
            {
                PresentationPart part = doc.PresentationPart;
                foreach (P.SlideId id in part.Presentation.SlideIdList?.Elements<P.SlideId>() ?? Enumerable.Empty<P.SlideId>())
                {
                    SlidePart slide = (SlidePart)part.GetPartById(id.RelationshipId);
                    Slides.m_slides.Add(new Slide { m_lines = slide.Slide.Descendants<A.Paragraph>().Select(p => String.Concat(p.Descendants<A.Text>().Select(t => t.Text))).ToList() });
                }
            }
        }

        /// <summary>
        /// Nothing stays open: the file is read whole when it is loaded.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Only each slide's text survives a save here; anything else a loaded file held is
        /// dropped, unlike the library, which keeps the full slide content.
        /// </summary>
        public void Save(string path, Export.SaveFormat format)
        {
            if (format == Export.SaveFormat.Pdf)
            {
                PlainPdf.Save(Slides.m_slides.Select(s => s.m_lines), path);
                return;
            }
            string fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>", font = "<a:latin typeface=\"Arial\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/>";
            string colors = String.Concat("dk1 lt1 dk2 lt2 accent1 accent2 accent3 accent4 accent5 accent6 hlink folHlink".Split(' ').Select(c =>
                "<a:" + c + "><a:srgbClr val=\"" + (c.StartsWith("lt") ? "FFFFFF" : "000000") + "\"/></a:" + c + ">"));
            using (PresentationDocument doc = PresentationDocument.Create(path, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                PresentationPart pres = doc.AddPresentationPart();
                SlideMasterPart master = pres.AddNewPart<SlideMasterPart>("rId1");
                SlideLayoutPart layout = master.AddNewPart<SlideLayoutPart>("rId1");
                layout.AddPart(master, "rId1");
                ThemePart theme = master.AddNewPart<ThemePart>("rId2");
                pres.AddPart(theme, "rId2");
                Feed(master, "<p:sldMaster " + m_ns + ">" + m_tree + "</p:spTree></p:cSld><p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/><p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rId1\"/></p:sldLayoutIdLst></p:sldMaster>");
                Feed(layout, "<p:sldLayout " + m_ns + ">" + m_tree + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sldLayout>");
                Feed(theme, "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Plain\"><a:themeElements><a:clrScheme name=\"Plain\">" + colors +
                    "</a:clrScheme><a:fontScheme name=\"Plain\"><a:majorFont>" + font + "</a:majorFont><a:minorFont>" + font + "</a:minorFont></a:fontScheme><a:fmtScheme name=\"Plain\"><a:fillStyleLst>" + fill + fill + fill +
                    "</a:fillStyleLst><a:lnStyleLst>" + String.Concat(Enumerable.Repeat("<a:ln w=\"9525\">" + fill + "</a:ln>", 3)) + "</a:lnStyleLst><a:effectStyleLst>" + String.Concat(Enumerable.Repeat("<a:effectStyle><a:effectLst/></a:effectStyle>", 3)) +
                    "</a:effectStyleLst><a:bgFillStyleLst>" + fill + fill + fill + "</a:bgFillStyleLst></a:fmtScheme></a:themeElements></a:theme>");
                StringBuilder ids = new StringBuilder();
                for (int i = 0; i < Slides.Count; i++)
                {
                    SlidePart slide = pres.AddNewPart<SlidePart>("rId" + Convert.ToString(i + 3));
                    slide.AddPart(layout, "rId1");
                    string box = Slides.m_slides[i].m_lines.Count == 0 ? "" : "<p:sp><p:nvSpPr><p:cNvPr id=\"2\" name=\"Text\"/><p:cNvSpPr txBox=\"1\"/><p:nvPr/></p:nvSpPr><p:spPr><a:xfrm><a:off x=\"457200\" y=\"457200\"/><a:ext cx=\"8229600\" cy=\"5943600\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr><p:txBody><a:bodyPr wrap=\"square\"/><a:lstStyle/>" +
                        String.Concat(Slides.m_slides[i].m_lines.Select(l => "<a:p><a:r><a:rPr lang=\"en-US\" sz=\"1200\"/><a:t>" + OfficeFile.Escape(l) + "</a:t></a:r></a:p>")) + "</p:txBody></p:sp>";
                    Feed(slide, "<p:sld " + m_ns + ">" + m_tree + box + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>");
                    ids.Append("<p:sldId id=\"" + Convert.ToString(256 + i) + "\" r:id=\"rId" + Convert.ToString(i + 3) + "\"/>");
                }
                Feed(pres, "<p:presentation " + m_ns + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rId1\"/></p:sldMasterIdLst><p:sldIdLst>" + ids +
                    "</p:sldIdLst><p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
            }
        }

        /// <summary>
        /// Writes a part's XML.
        /// </summary>
        private static void Feed(OpenXmlPart part, string xml)
        {
            part.FeedData(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }
    }
}

namespace Aspose.Slides.Export
{
    /// <summary>
    /// Only two targets exist in this stub; the library's SaveFormat offers many more, such as Ppt,
    /// Odp and Xps.
    /// </summary>
    public enum SaveFormat { Pptx, Pdf }
}
