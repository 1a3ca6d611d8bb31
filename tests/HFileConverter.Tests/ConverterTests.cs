using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using NPOI.SS.UserModel;
using SixLabors.ImageSharp;
using UglyToad.PdfPig;
using Xunit;

namespace HFileConverter.Tests
{
    /// <summary>
    /// The built converter run as a process on a status file, one job a test.
    /// </summary>
    public class ConverterTests
    {
        private HFileConverterCOM.HFileConverterCOM m_com = new HFileConverterCOM.HFileConverterCOM();
        private string m_error;

        [Fact]
        public void StatusFileProtocol()
        {
            string pdf = Fixture.MakePdf(3), dir = Fixture.NewDir(), output = Path.Combine(dir, "o.html");
            // With an md5 argument supplied, the run must end with code 1 and write no output,
            // while the same job without it, on the next line, exits 0.
            Assert.Equal(1, Fixture.Convert(pdf, output, md5: new string('0', 32)).Code);
            Assert.False(File.Exists(output));
            Assert.Equal(0, Fixture.Convert(pdf, output).Code);
            string log = Path.Combine(dir, "log.txt");
            Assert.Equal(Path.Combine(dir, "o(2).html"), Fixture.Convert(pdf, output, log: log).Status[4]);
            // This run and the one before share log.txt, so splitting it on the start marker must
            // give three pieces, one start for each run.
            var third = Fixture.Convert(pdf, output, log: log);
            Assert.Equal(Path.Combine(dir, "o(3).html"), third.Status[4]);
            Assert.True(File.Exists(Path.Combine(dir, "o(3).html")));
            // A second run on the same log adds to it.
            Assert.Equal(3, third.Log.Split("HFileConverterExe Start").Length);

            var failed = Fixture.Convert(pdf + ".missing", Path.Combine(dir, "x.html"));
            Assert.Equal(255, failed.Code);
            Assert.Contains("FileNotFoundException", failed.Status[2]);
            Assert.EndsWith("HFileConverterExe Exception Exit", failed.Log.TrimEnd());
        }

        [Fact]
        public void PdfToSingleFileFormats()
        {
            string dir = Fixture.NewDir();
            foreach (string ext in new[] { "html", "xml", "tex", "svg", "epub", "xps", "mobixml" })
            {
                string output = Path.Combine(dir, "o." + ext);
                // aes.pdf is opened with its user password and only pages 1 and 3 are asked for,
                // so page 2's text must appear in no format.
                var result = Fixture.Convert(Fixture.Data("aes.pdf"), output, password: "user1", pages: "1,3");
                Assert.Equal("100", result.Status[0]);
                // EPUB and XPS outputs are zip packages, so the text of all their entries is read
                // and joined before searching.
                string text = ext == "epub" || ext == "xps" ? String.Concat(ZipFile.OpenRead(output).Entries.Select(e => new StreamReader(e.Open()).ReadToEnd())) : File.ReadAllText(output);
                Assert.Contains("Page 1 text here", text);
                Assert.Contains("Page 3 text here", text);
                Assert.DoesNotContain("Page 2", text);
            }
        }

        [Fact]
        public void PdfToImages()
        {
            // The img folder is not created here; the output path names the folder the images go
            // into, each named after the input's base name and page, as in-3.jpg.
            string pdf = Fixture.MakePdf(3), dir = Path.Combine(Fixture.NewDir(), "img");
            foreach (string ext in new[] { "jpg", "png", "bmp", "gif", "emf", "tiff" })
            {
                Assert.Equal(0, Fixture.Convert(pdf, dir, subFormat: ext, pages: "1,3", quality: "50").Code);
                Assert.False(File.Exists(Path.Combine(dir, "in-2." + ext)));
                string image = Path.Combine(dir, "in-3." + ext);
                if (ext == "emf")
                {
                    // EMF is not loaded as an image; only its header signature, four ASCII bytes
                    // at offset 40, is checked.
                    Assert.Equal(" EMF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(image), 40, 4));
                    continue;
                }
                using (Image loaded = Image.Load(image))
                {
                    Assert.Equal(ext == "jpg" ? "JPEG" : ext.ToUpper(), Image.DetectFormat(image).Name);
                    // A Letter page is 612 by 792 points, and scaling by 150/72 gives 1275 by
                    // 1650, in a single frame even for GIF and TIFF.
                    Assert.Equal((1275, 1650, 1), (loaded.Width, loaded.Height, loaded.Frames.Count));
                }
            }
        }

        [Fact]
        public void PdfToWordMergesChunks()
        {
            string pdf = Fixture.MakePdf(25), dir = Fixture.NewDir();
            // Split 1 writes docx and split 0 writes doc; both must hold all 25 pages and open as
            // an Open XML package starting with page 1's text.
            foreach (string split in new[] { "1", "0" })
            {
                string output = Path.Combine(dir, split == "1" ? "o.docx" : "o.doc");
                Assert.Equal(0, Fixture.Convert(pdf, output, split: split).Code);
                Assert.Equal(25, m_com.GetWordsPagesCount(output, "", out m_error));
                using (WordprocessingDocument doc = WordprocessingDocument.Open(output, false))
                {
                    Assert.Equal("Page 1 text", doc.MainDocumentPart.Document.Body.InnerText.Substring(0, 11));
                }
            }
        }

        [Fact]
        public void PdfToCellsMergesSheets()
        {
            string pdf = Fixture.MakePdf(25), dir = Fixture.NewDir();
            foreach (string ext in new[] { "xlsx", "xls" })
            {
                string output = Path.Combine(dir, "o." + ext);
                Assert.Equal(0, Fixture.Convert(pdf, output).Code);
                IWorkbook book = WorkbookFactory.Create(output);
                // Each PDF page becomes a sheet named by its page number, in order from 1 to 25,
                // and the last sheet's first cell holds page 25's text.
                Assert.Equal(Enumerable.Range(1, 25).Select(i => Convert.ToString(i)), Enumerable.Range(0, book.NumberOfSheets).Select(i => book.GetSheetName(i)));
                Assert.Equal("Page 25 text", book.GetSheetAt(24).GetRow(0).GetCell(0).StringCellValue);
            }
        }

        [Fact]
        public void PdfToSlidesMergesSlides()
        {
            string pdf = Fixture.MakePdf(25), dir = Fixture.NewDir();
            foreach (string ext in new[] { "pptx", "ppt" })
            {
                string output = Path.Combine(dir, "o." + ext);
                Assert.Equal(0, Fixture.Convert(pdf, output).Code);
                Assert.Equal(25, m_com.GetSlidesPresentaionsCount(output, "", out m_error));
                using (PresentationDocument doc = PresentationDocument.Open(output, false))
                {
                    // Slide order is checked through the part named slide1.xml, whose text must be
                    // page 1's.
                    Assert.Equal("Page 1 text", doc.PresentationPart.SlideParts.Single(s => s.Uri.ToString().EndsWith("slide1.xml")).Slide.InnerText);
                }
            }
        }

        [Fact]
        public void OfficeToPdf()
        {
            string dir = Fixture.NewDir();
            foreach (string input in new[] { "d3.docx", "d3enc.docx", "x3.xlsx", "x3.xls", "x3enc.xlsx", "s3.pptx", "s3enc.pptx" })
            {
                string output = Path.Combine(dir, input + ".pdf");
                // Sample names containing enc are the encrypted ones and take the password secret;
                // the rest get an empty password.
                Assert.Equal(0, Fixture.Convert(Fixture.Data(input), output, password: input.Contains("enc") ? "secret" : "").Code);
                using (PdfDocument pdf = PdfDocument.Open(output))
                {
                    Assert.Equal(3, pdf.NumberOfPages);
                    Assert.Contains("Page 2 text here", pdf.GetPage(2).Text);
                }
            }
            var wrong = Fixture.Convert(Fixture.Data("d3enc.docx"), Path.Combine(dir, "wrong.pdf"), password: "wrong");
            Assert.Equal(255, wrong.Code);
            Assert.Contains("password", wrong.Status[2]);
        }
    }
}
