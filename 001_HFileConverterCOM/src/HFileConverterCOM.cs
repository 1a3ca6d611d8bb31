using System;
using System.Collections.Generic;

namespace HFileConverterCOM
{
    /// <summary>
    /// The file converter com.
    /// </summary>
    public class HFileConverterCOM : IFileConverterCOM
    {
        /// <summary>
        /// The m_word dict.
        /// </summary>
        private Dictionary<Aspose.Words.LoadFormat, String> m_wordDict = new Dictionary<Aspose.Words.LoadFormat, String>();

        /// <summary>
        /// The m_cell dict.
        /// </summary>
        private Dictionary<Aspose.Cells.LoadFormat, String> m_cellDict = new Dictionary<Aspose.Cells.LoadFormat, String>();

        /// <summary>
        /// The m_pdf dict.
        /// </summary>
        private Dictionary<Aspose.Pdf.LoadFormat, String> m_pdfDict = new Dictionary<Aspose.Pdf.LoadFormat, String>();

        /// <summary>
        /// The m_slide dict.
        /// </summary>
        private Dictionary<Aspose.Slides.LoadFormat, String> m_slideDict = new Dictionary<Aspose.Slides.LoadFormat, String>();

        /// <summary>
        /// The m_has init.
        /// </summary>
        private bool m_hasInit = false;

        /// <summary>
        /// The init.
        /// </summary>
        public void Init()
        {
            // Init may be called more than once; without this guard a second call would add the
            // same keys again, and Dictionary.Add would throw on the duplicates.
            if (m_hasInit)
            {
                return;
            }
            //word
            m_wordDict.Add(Aspose.Words.LoadFormat.Doc, "Doc");
            // Each value is the enum member's name as a string, so the tables map a load format to
            // the same text its ToString gives.
            m_wordDict.Add(Aspose.Words.LoadFormat.Docm, "Docm");
            m_wordDict.Add(Aspose.Words.LoadFormat.DocPreWord60, "DocPreWord60");
            m_wordDict.Add(Aspose.Words.LoadFormat.Docx, "Docx");
            m_wordDict.Add(Aspose.Words.LoadFormat.Dot, "Dot");
            m_wordDict.Add(Aspose.Words.LoadFormat.Dotm, "Dotm");
            m_wordDict.Add(Aspose.Words.LoadFormat.Dotx, "Dotx");
            m_wordDict.Add(Aspose.Words.LoadFormat.FlatOpc, "FlatOpc");
            m_wordDict.Add(Aspose.Words.LoadFormat.FlatOpcMacroEnabled, "FlatOpcMacroEnabled");
            m_wordDict.Add(Aspose.Words.LoadFormat.FlatOpcTemplate, "FlatOpcTemplate");
            m_wordDict.Add(Aspose.Words.LoadFormat.FlatOpcTemplateMacroEnabled, "FlatOpcTemplateMacroEnabled");
            m_wordDict.Add(Aspose.Words.LoadFormat.Html, "Html");
            m_wordDict.Add(Aspose.Words.LoadFormat.Mhtml, "Mhtml");
            m_wordDict.Add(Aspose.Words.LoadFormat.Mobi, "Mobi");
            m_wordDict.Add(Aspose.Words.LoadFormat.Odt, "Odt");
            m_wordDict.Add(Aspose.Words.LoadFormat.Ott, "Ott");
            m_wordDict.Add(Aspose.Words.LoadFormat.Rtf, "Rtf");
            m_wordDict.Add(Aspose.Words.LoadFormat.Text, "Text");
            m_wordDict.Add(Aspose.Words.LoadFormat.WordML, "WordML");

            //cell
            m_cellDict.Add(Aspose.Cells.LoadFormat.CSV, "CSV");
            m_cellDict.Add(Aspose.Cells.LoadFormat.Excel97To2003, "Excel97To2003");
            m_cellDict.Add(Aspose.Cells.LoadFormat.Html, "Html");
            m_cellDict.Add(Aspose.Cells.LoadFormat.MHtml, "MHtml");
            m_cellDict.Add(Aspose.Cells.LoadFormat.Numbers, "Numbers");
            m_cellDict.Add(Aspose.Cells.LoadFormat.ODS, "ODS");
            m_cellDict.Add(Aspose.Cells.LoadFormat.SpreadsheetML, "SpreadsheetML");
            m_cellDict.Add(Aspose.Cells.LoadFormat.TabDelimited, "TabDelimited");
            m_cellDict.Add(Aspose.Cells.LoadFormat.Xlsb, "Xlsb");
            m_cellDict.Add(Aspose.Cells.LoadFormat.Xlsx, "Xlsx");

            //pdf
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.CGM, "CGM");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.EPUB, "EPUB");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.HTML, "HTML");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.MHT, "MHT");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.PCL, "PCL");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.PS, "PS");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.SVG, "SVG");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.TEX, "TEX");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.XML, "XML");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.XPS, "XPS");
            m_pdfDict.Add(Aspose.Pdf.LoadFormat.XSLFO, "XSLFO");

            //slide
            m_slideDict.Add(Aspose.Slides.LoadFormat.Odp, "Odp");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Otp, "Otp");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Potm, "Potm");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Potx, "Potx");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Pps, "Pps");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Ppsm, "Ppsm");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Ppsx, "Ppsx");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Ppt, "Ppt");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Ppt95, "Ppt95");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Pptm, "Pptm");
            m_slideDict.Add(Aspose.Slides.LoadFormat.Pptx, "Pptx");

            // The flag is set only after every table is filled, so if an Add throws, the flag
            // stays false and the next call starts adding again onto the partly filled
            // dictionaries, where Add throws on the keys already present.
            m_hasInit = true;
        }

        /// <summary>
        /// Gets the pdf pages count.
        /// </summary>
        /// <returns>
        /// The pdf pages count.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public int GetPdfPagesCount(string path, string password, out System.String error)
        {
            // The out parameter is set before any work, so on success callers receive an empty
            // string rather than an unassigned value.
            error = "";
            try
            {
                int count = 0;
                // An empty password selects the overload without one. A null password throws here,
                // and the catch turns that into -1 with the exception text in error.
                if (password.Length > 0)
                {
                    using Aspose.Pdf.Document doc = new Aspose.Pdf.Document(path, password);
                    count = doc.Pages.Count;
                }
                else
                {
                    using Aspose.Pdf.Document doc = new Aspose.Pdf.Document(path);
                    count = doc.Pages.Count;
                }
                return count;
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                // -1 marks failure, so a caller can tell it from a real count, which is never
                // negative.
                return -1;
            }
        }

        /// <summary>
        /// Gets the words pages count.
        /// </summary>
        /// <returns>
        /// The words pages count.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public int GetWordsPagesCount(string path, string password, out System.String error)
        {
            error = "";
            try
            {
                int count = 0;
                // A null password makes Length throw; the catch then reports -1 rather than
                // attempting an unprotected load.
                if (password.Length > 0)
                {
                    count = new Aspose.Words.Document(path, new Aspose.Words.LoadOptions(password)).PageCount;
                }
                else
                {
                    count = new Aspose.Words.Document(path).PageCount;
                }
                return count;
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                // -1 signals failure; error holds the full exception text, including the stack
                // trace.
                return -1;
            }
        }

        /// <summary>
        /// Gets the cells sheets count.
        /// </summary>
        /// <returns>
        /// The cells sheets count.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public int GetCellsSheetsCount(string path, string password, out System.String error)
        {
            error = "";

            try
            {
                // The password is set on the load options only when it is non-empty, so an empty
                // string loads the workbook with default options.
                if (password.Length > 0)
                {
                    Aspose.Cells.LoadOptions loadOptions = new Aspose.Cells.LoadOptions();
                    loadOptions.Password = password;

                    return new Aspose.Cells.Workbook(path, loadOptions).Worksheets.Count;
                }
                else
                {
                    return new Aspose.Cells.Workbook(path).Worksheets.Count;
                }
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                // -1 is the failure value; the out text carries the cause.
                return -1;
            }
        }

        /// <summary>
        /// Gets the slides presentaions count.
        /// </summary>
        /// <returns>
        /// The slides presentaions count.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public int GetSlidesPresentaionsCount(string path, string password, out System.String error)
        {
            error = "";
            try
            {
                // An empty password loads with default options; a null one fails here and returns
                // -1.
                if (password.Length > 0)
                {
                    Aspose.Slides.LoadOptions loadOptions = new Aspose.Slides.LoadOptions();
                    loadOptions.Password = password;

                    using Aspose.Slides.Presentation ppt = new Aspose.Slides.Presentation(path, loadOptions);
                    return ppt.Slides.Count;
                }
                else
                {
                    using Aspose.Slides.Presentation ppt = new Aspose.Slides.Presentation(path);
                    return ppt.Slides.Count;
                }
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                // -1 is returned on any failure, with the cause in error.
                return -1;
            }
        }

        /// <summary>
        /// Ises the pdf encrypted.
        /// </summary>
        /// <returns>
        /// The pdf encrypted.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsPdfEncrypted(string path, out System.String error)
        {
            error = "";
            try
            {
                using Aspose.Pdf.Facades.PdfFileInfo pdfInfo = new Aspose.Pdf.Facades.PdfFileInfo(path);
               
                if (pdfInfo.IsEncrypted)
                {
                    // A PDF protected only by a user password is reported as not encrypted, so
                    // true here means an owner-password type. A caller asking "does this need a
                    // password to open" gets false for the user-password case.
                    if (pdfInfo.PasswordType == Aspose.Pdf.PasswordType.User)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure to read the file counts as encrypted, so an unreadable or missing
                // file is treated like a protected one. The error text tells the two apart.
                error = ex.ToString();
                return true;
            }
        }

        /// <summary>
        /// Ises the pdf password correct.
        /// </summary>
        /// <returns>
        /// The pdf password correct.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsPdfPasswordCorrect(string path, string password, out System.String error)
        {
            error = "";
            try
            {
                // Success is judged only by the constructor not throwing. Any load failure, not
                // just a wrong password, comes back as false, with the cause in error.
                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(path, password);
                doc.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Ises the word encrypted.
        /// </summary>
        /// <returns>
        /// The word encrypted.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsWordEncrypted(string path, out System.String error)
        {
            error = "";
            try
            {
                return Aspose.Words.FileFormatUtil.DetectFileFormat(path).IsEncrypted;
            }
            catch(Exception ex)
            {
                // A failed detection counts as encrypted, so callers must check error to tell a
                // protected file from an unreadable one.
                error = ex.ToString();
                return true;
            }
        }

        /// <summary>
        /// Ises the word password correct.
        /// </summary>
        /// <returns>
        /// The word password correct.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsWordPasswordCorrect(string path, string password, out System.String error)
        {
            error = "";
            try
            {
                // The document is built only to see whether loading throws; the instance is
                // discarded.
                new Aspose.Words.Document(path, new Aspose.Words.LoadOptions(password));
                return true;
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Ises the cells encrypted.
        /// </summary>
        /// <returns>
        /// The cells encrypted.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsCellsEncrypted(string path, out System.String error)
        {
            error = "";
            try
            {
                return Aspose.Cells.FileFormatUtil.DetectFileFormat(path).IsEncrypted;
            }
            catch (Exception ex)
            {
                // As with the other encryption checks, a failed detection returns true and the
                // exception text goes to error.
                error = ex.ToString();
                return true;
            }
        }

        /// <summary>
        /// Ises the cells password correct.
        /// </summary>
        /// <returns>
        /// The cells password correct.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsCellsPasswordCorrect(string path, string password, out System.String error)
        {
            error = "";
            try
            {
                Aspose.Cells.LoadOptions loadOptions = new Aspose.Cells.LoadOptions();
                loadOptions.Password = password;

                // Construction is the check: a missing file or unsupported format also gives
                // false, indistinguishable from a wrong password except through error.
                new Aspose.Cells.Workbook(path, loadOptions);
                return true;
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Ises the slides encrypted.
        /// </summary>
        /// <returns>
        /// The slides encrypted.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsSlidesEncrypted(string path, out System.String error)
        {
            error = "";
            try
            {
                return Aspose.Slides.PresentationFactory.Instance.GetPresentationInfo(path).IsEncrypted;
            }
            catch (Exception ex)
            {
                // A failed lookup returns true, and the reason is left in error.
                error = ex.ToString();
                return true;
            }
        }

        /// <summary>
        /// Ises the slides password correct.
        /// </summary>
        /// <returns>
        /// The slides password correct.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public bool IsSlidesPasswordCorrect(string path, string password, out System.String error)
        {
            error = "";
            try
            {
                Aspose.Slides.LoadOptions loadOptions = new Aspose.Slides.LoadOptions();
                loadOptions.Password = password;

                // The presentation is opened only to test the password; any exception, whatever
                // its cause, yields false.
                new Aspose.Slides.Presentation(path, loadOptions).Dispose();
                return true;
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Detects the file format.
        /// </summary>
        /// <returns>
        /// The file format.
        /// </returns>
        /// <param name='path'>
        /// Path.
        /// </param>
        /// <param name='error'>
        /// Error.
        /// </param>
        public String DetectFileFormat(string path, out System.String error)
        {
            error = "";
            // "Unknown" is returned both when no library recognises the file and when detection
            // throws; only error tells these cases apart.
            string defualtVal = "Unknown";
            try
            {
                Aspose.Words.FileFormatInfo wordFileInfo = Aspose.Words.FileFormatUtil.DetectFileFormat(path);
                // Auto and Unknown both mean Words did not recognise the file, so only a concrete
                // format stops the search here. The result is the enum name, for example "Docx",
                // not a value from m_wordDict.
                if (wordFileInfo.LoadFormat != Aspose.Words.LoadFormat.Auto && wordFileInfo.LoadFormat != Aspose.Words.LoadFormat.Unknown)
                {
                    return wordFileInfo.LoadFormat.ToString();
                }
                Aspose.Cells.FileFormatInfo cellFileInfo = Aspose.Cells.FileFormatUtil.DetectFileFormat(path);
                if (cellFileInfo.LoadFormat != Aspose.Cells.LoadFormat.Auto && cellFileInfo.LoadFormat != Aspose.Cells.LoadFormat.Unknown)
                {
                    return cellFileInfo.LoadFormat.ToString();
                }
                using Aspose.Pdf.Facades.PdfFileInfo pdfInfo = new Aspose.Pdf.Facades.PdfFileInfo(path);
                // PDF has no load-format name here, so the fixed text "Pdf" is returned.
                if (pdfInfo.IsPdfFile)
                {
                    return "Pdf";
                }

                // Presentation detection runs last, so a file that an earlier Words, Cells or PDF
                // check claims is reported under that library's name and never reaches this check.
                // An exception thrown by any earlier check skips the remaining ones and yields
                // "Unknown".
                Aspose.Slides.IPresentationInfo slideInfo = Aspose.Slides.PresentationFactory.Instance.GetPresentationInfo(path);
                if(slideInfo.LoadFormat != Aspose.Slides.LoadFormat.Unknown && slideInfo.LoadFormat != Aspose.Slides.LoadFormat.Auto)
                {
                    return slideInfo.LoadFormat.ToString();
                }
                return defualtVal;
            }
            catch(Exception ex)
            {
                error = ex.ToString();
                return defualtVal;
            }
        }
    }
}
