/*
 * Calls the COM library's counting, encryption, password and format-detection methods on sample
 * files and on PDFs built by Fixture. A count that cannot open the file returns -1, and a wrong
 * password also leaves a non-empty error string. Encryption and password checks return booleans,
 * and detection returns a format name.
 */
using Xunit;

namespace HFileConverter.Tests
{
    /// <summary>
    /// The COM library's checks, one part a test.
    /// </summary>
    public class LibraryTests
    {
        private HFileConverterCOM.HFileConverterCOM m_com = new HFileConverterCOM.HFileConverterCOM();
        private string m_error;

        /// <summary>
        /// xUnit builds a new instance for every test, so Init runs before each one.
        /// </summary>
        public LibraryTests()
        {
            m_com.Init();
        }

        [Fact]
        public void PdfCountEncryptionAndPassword()
        {
            string plain = Fixture.MakePdf(3), aes = Fixture.Data("aes.pdf");
            Assert.Equal(3, m_com.GetPdfPagesCount(plain, "", out m_error));
            // aes.pdf opens with either its user or its owner password, while a wrong password, an
            // empty one or a missing file each gives -1.
            Assert.Equal(3, m_com.GetPdfPagesCount(aes, "user1", out m_error));
            Assert.Equal(3, m_com.GetPdfPagesCount(aes, "owner1", out m_error));
            Assert.Equal(-1, m_com.GetPdfPagesCount(aes, "wrong", out m_error));
            Assert.NotEqual("", m_error);
            Assert.Equal(-1, m_com.GetPdfPagesCount(aes, "", out m_error));
            Assert.Equal(-1, m_com.GetPdfPagesCount(plain + ".missing", "", out m_error));
            Assert.True(m_com.IsPdfEncrypted(aes, out m_error));
            Assert.False(m_com.IsPdfEncrypted(plain, out m_error));
            // ownonly.pdf must report false, the same as the plain PDF.
            Assert.False(m_com.IsPdfEncrypted(Fixture.Data("ownonly.pdf"), out m_error));
            Assert.True(m_com.IsPdfPasswordCorrect(aes, "user1", out m_error));
            Assert.False(m_com.IsPdfPasswordCorrect(aes, "wrong", out m_error));
            // Format detection still names the encrypted PDF as Pdf without any password.
            Assert.Equal("Pdf", m_com.DetectFileFormat(aes, out m_error));
        }

        [Fact]
        public void WordsCountEncryptionAndPassword()
        {
            string docx = Fixture.Data("d3.docx"), enc = Fixture.Data("d3enc.docx");
            Assert.Equal(3, m_com.GetWordsPagesCount(docx, "", out m_error));
            // The encrypted document counts its pages only with the password secret.
            Assert.Equal(3, m_com.GetWordsPagesCount(enc, "secret", out m_error));
            Assert.Equal(-1, m_com.GetWordsPagesCount(enc, "wrong", out m_error));
            Assert.NotEqual("", m_error);
            Assert.True(m_com.IsWordEncrypted(enc, out m_error));
            Assert.False(m_com.IsWordEncrypted(docx, out m_error));
            Assert.True(m_com.IsWordPasswordCorrect(enc, "secret", out m_error));
            Assert.False(m_com.IsWordPasswordCorrect(enc, "wrong", out m_error));
            Assert.Equal("Docx", m_com.DetectFileFormat(docx, out m_error));
            // Detection must tell Docx apart from the other zip-based Office samples and from a
            // PDF.
            foreach (string other in new[] { "x3.xlsx", "s3.pptx", "aes.pdf" })
            {
                Assert.NotEqual("Docx", m_com.DetectFileFormat(Fixture.Data(other), out m_error));
            }
        }

        [Fact]
        public void CellsCountEncryptionAndPassword()
        {
            string xlsx = Fixture.Data("x3.xlsx"), xls = Fixture.Data("x3.xls"), enc = Fixture.Data("x3enc.xlsx");
            Assert.Equal(3, m_com.GetCellsSheetsCount(xlsx, "", out m_error));
            // The binary xls sample is counted and reported unencrypted like xlsx, and is detected
            // as Excel97To2003 rather than Xlsx.
            Assert.Equal(3, m_com.GetCellsSheetsCount(xls, "", out m_error));
            // The encrypted workbook counts its sheets only with the password secret.
            Assert.Equal(3, m_com.GetCellsSheetsCount(enc, "secret", out m_error));
            Assert.Equal(-1, m_com.GetCellsSheetsCount(enc, "wrong", out m_error));
            Assert.NotEqual("", m_error);
            Assert.True(m_com.IsCellsEncrypted(enc, out m_error));
            Assert.False(m_com.IsCellsEncrypted(xlsx, out m_error));
            Assert.False(m_com.IsCellsEncrypted(xls, out m_error));
            Assert.True(m_com.IsCellsPasswordCorrect(enc, "secret", out m_error));
            Assert.False(m_com.IsCellsPasswordCorrect(enc, "wrong", out m_error));
            Assert.Equal("Xlsx", m_com.DetectFileFormat(xlsx, out m_error));
            Assert.Equal("Excel97To2003", m_com.DetectFileFormat(xls, out m_error));
        }

        [Fact]
        public void SlidesCountEncryptionAndPassword()
        {
            string pptx = Fixture.Data("s3.pptx"), enc = Fixture.Data("s3enc.pptx");
            Assert.Equal(3, m_com.GetSlidesPresentaionsCount(pptx, "", out m_error));
            // As with the other formats, the encrypted deck counts only with secret, and a wrong
            // password gives -1 and an error.
            Assert.Equal(3, m_com.GetSlidesPresentaionsCount(enc, "secret", out m_error));
            Assert.Equal(-1, m_com.GetSlidesPresentaionsCount(enc, "wrong", out m_error));
            Assert.NotEqual("", m_error);
            Assert.True(m_com.IsSlidesEncrypted(enc, out m_error));
            Assert.False(m_com.IsSlidesEncrypted(pptx, out m_error));
            Assert.True(m_com.IsSlidesPasswordCorrect(enc, "secret", out m_error));
            Assert.False(m_com.IsSlidesPasswordCorrect(enc, "wrong", out m_error));
            Assert.Equal("Pptx", m_com.DetectFileFormat(pptx, out m_error));
        }
    }
}
