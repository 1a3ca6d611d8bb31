/*
 * Converts one Word, Excel or PowerPoint file to PDF for the job that a StatusFile describes. The
 * input path, password and output path come from that StatusFile, and progress and log lines go
 * back to it. All three format detections run first, and the first part that recognises the file
 * is chosen. That part opens the file into a save delegate, so the PDF is written only after the
 * open has succeeded and been logged.
 */
using System;
using System.IO;

namespace HFileConverterEXE
{
    class OfficeConverter
    {
        /// <summary>
        /// Converts a Word, Excel or PowerPoint file to PDF with the part that recognises it, tried
        /// in the order that format detection uses: Words, Cells, then Slides. Progress bands are
        /// 0-20 open, 20-100 save.
        /// </summary>
        public void Other2Pdf(StatusFile sf)
        {
            string path = sf.m_strInputFilePath;
            // An empty password means the file is opened without one; any other value is handed to
            // whichever part opens the file.
            bool hasPassword = sf.m_strPassword.Length > 0;
            Action<string> save;
            Aspose.Words.LoadFormat wordFormat = Aspose.Words.FileFormatUtil.DetectFileFormat(path).LoadFormat;
            Aspose.Cells.LoadFormat cellFormat = Aspose.Cells.FileFormatUtil.DetectFileFormat(path).LoadFormat;
            Aspose.Slides.LoadFormat slideFormat = Aspose.Slides.PresentationFactory.Instance.GetPresentationInfo(path).LoadFormat;
            // Auto and Unknown both count as "not recognised", so only a concrete format makes
            // this part take the file.
            if (wordFormat != Aspose.Words.LoadFormat.Auto && wordFormat != Aspose.Words.LoadFormat.Unknown)
            {
                Aspose.Words.Document doc = hasPassword ? new Aspose.Words.Document(path, new Aspose.Words.LoadOptions(sf.m_strPassword)) : new Aspose.Words.Document(path);
                save = p => doc.Save(p, Aspose.Words.SaveFormat.Pdf);
            }
            else if (cellFormat != Aspose.Cells.LoadFormat.Auto && cellFormat != Aspose.Cells.LoadFormat.Unknown)
            {
                Aspose.Cells.LoadOptions loadOptions = new Aspose.Cells.LoadOptions();
                // Null rather than "" is given when there is no password, so Cells treats the
                // workbook as unprotected.
                loadOptions.Password = hasPassword ? sf.m_strPassword : null;
                Aspose.Cells.Workbook xls = new Aspose.Cells.Workbook(path, loadOptions);
                save = p => xls.Save(p, Aspose.Cells.SaveFormat.Pdf);
            }
            else if (slideFormat != Aspose.Slides.LoadFormat.Auto && slideFormat != Aspose.Slides.LoadFormat.Unknown)
            {
                Aspose.Slides.LoadOptions loadOptions = new Aspose.Slides.LoadOptions();
                loadOptions.Password = hasPassword ? sf.m_strPassword : null;
                Aspose.Slides.Presentation ppt = new Aspose.Slides.Presentation(path, loadOptions);
                save = p => ppt.Save(p, Aspose.Slides.Export.SaveFormat.Pdf);
            }
            else
            {
                // Reached before any log line or progress, so a file that no part recognises
                // leaves the output path untouched.
                throw new NotSupportedException("Unknown File Format: " + path);
            }
            sf.WriteLogFile("Open File Succeed!");
            sf.SetPercent(1, 1, 20, true);//0 - 20

            // GetFullPath is applied first because a bare name such as "out.pdf" has an empty
            // directory name, which CreateDirectory rejects; the full path gives the current
            // directory instead.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(sf.m_strOutputFilePath)));
            save(sf.m_strOutputFilePath);
            sf.SetPercent(1, 1, 80, true);//20 - 100
            sf.WriteLogFile("Save Pdf Succeed!");
        }
    }
}
