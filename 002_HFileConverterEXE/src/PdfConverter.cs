/*
 * Converts a PDF either into one image per selected page or into another document format.
 * Pdf2Others must run first, because it fills the shared fields that Pdf2Img, SplitePdf2File and
 * MergeFile then read: the open document, the status object, the selected page set, the per-run
 * temp folder and the chunk size. For documents, selected pages are grouped into chunks that
 * SplitePdf2File saves to the temp folder in the target format, and MergeFile joins those files
 * into the output path. Progress goes through StatusFile.SetPercent in bands: 0–20 for opening,
 * then either 20–100 for images, or 20–80 for chunks and 80–100 for merging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Aspose.Pdf.Devices;
using Aspose;
using Aspose.Pdf;

namespace HFileConverterEXE
{
    class PdfConverter
    {
        /// <summary>
        /// Source document opened in Pdf2Others and read by Pdf2Img and SplitePdf2File.
        /// </summary>
        public Document m_pdf = null;
        /// <summary>
        /// Per-run subfolder of the status file's temp path, where chunk files are written.
        /// </summary>
        public String m_tempPath = null;
        /// <summary>
        /// Supplies all request settings and receives log lines and progress writes.
        /// </summary>
        public StatusFile m_sf = null;
        /// <summary>
        /// 1-based numbers of the pages to convert; pages not in the set are skipped by both
        /// conversion paths.
        /// </summary>
        public HashSet<int> m_stPages = new HashSet<int>();
        /// <summary>
        /// Pdf2Others replaces this with the total page count when splitting is off or the target
        /// is not Word, Excel or PowerPoint.
        /// </summary>
        public int m_pageSplitUnit = 10;//每多少页生成一个文件

        /// <summary>
        /// The page set needs the opened document's page count, so it is built only after the open
        /// succeeds.
        /// </summary>
        public void Pdf2Others(StatusFile sf)
        {
            m_sf = sf;

            //建立临时目录
            m_tempPath = Path.Combine(sf.m_strTempPath, Convert.ToString(DateTime.Now.ToFileTime()));
            // The current file time names the folder, so chunk names that restart at 0 on each run
            // land in a separate folder per run.
            Directory.CreateDirectory(this.m_tempPath);
            
            m_sf.WriteLogFile("Create TempPath Succeed!");

            //打开PDF文件
            if (m_sf.m_strPassword.Length > 0)
            {
                // Used only when the password line of the status file is non-empty.
                m_pdf = new Document(sf.m_strInputFilePath, sf.m_strPassword);
            }
            else
            {
                m_pdf = new Document(sf.m_strInputFilePath);
            }
            m_sf.WriteLogFile("Open Pdf Path Succeed!");

            //获取待处理页数集合
            m_stPages = ConverterHelper.GetPagesNumberSet(sf.m_strPages, this.m_pdf.Pages.Count);
            // With updatePrePercent the baseline moves from 0 to 20, so every later SetPercent
            // call adds its share to 20.
            m_sf.SetPercent(1, 1, 20, true);//0 - 20

            // Images need a non-empty sub-format that the helper accepts; otherwise the output
            // path's extension picks the document format.
            if (m_sf.m_strSubFormat.Length > 0 && ConverterHelper.IsSupportImgFormat(m_sf.m_strSubFormat))
            {
                //转换图片
                //百分比 20-100
                Pdf2Img();
                m_sf.WriteLogFile("Pdf2Img Succeed!");
            }
            else
            {
                // Only Word, Excel and PowerPoint chunks are merged; other formats convert in one piece.
                SaveFormat tfmt = GetTargetFileFormat(sf.m_strOutputFilePath);
                if (m_sf.m_strEnableSplit == "0" || (tfmt != SaveFormat.Doc && tfmt != SaveFormat.DocX && tfmt != SaveFormat.Excel && tfmt != SaveFormat.Pptx))
                {
                    // With this unit, a chunk fills only when every page is selected; otherwise
                    // the whole selection is flushed as one chunk when the loop reaches the last
                    // page.
                    m_pageSplitUnit = m_pdf.Pages.Count;
                }

                List<int> pages = new List<int>();
                int counter = 0;
                //分割转换后导出文件至临时目录
                int maxCounter = (m_stPages.Count / m_pageSplitUnit) + 1;
                List<String> splits = new List<string>();
                // Chunk files take the output's extension, for example "0.docx" and "1.docx".
                String strExt = Path.GetExtension(sf.m_strOutputFilePath).ToLower();
                // Pages are visited in document order, so each chunk holds its pages in ascending
                // order.
                for (int i = 1; i <= m_pdf.Pages.Count; i++)
                {
                    if (m_stPages.Contains(i))
                    {
                        pages.Add(i);
                        // Example: with unit 10 and 25 selected pages, chunks 0 and 1 fill here
                        // with 10 pages each, and the remaining 5 are flushed below as chunk 2.
                        if (pages.Count == m_pageSplitUnit)
                        {
                            string strFile = GenTempFilePathName(m_tempPath, counter, strExt);
                            int[] intPages = pages.ToArray();

                            // If the chunk save fails, one file per page comes back instead, so
                            // splits can hold more entries than there are chunks.
                            splits.AddRange(SplitePdf2File(strFile, intPages));
                            counter++;
                            // Progress divides by maxCounter; for 25 pages and unit 10 that is 25
                            // / 10 + 1 = 3, so the two full chunks report 20 + 60 / 3 = 40 and 20
                            // + 120 / 3 = 60.
                            pages.Clear();
                            //百分比 20-80
                            m_sf.SetPercent(counter, maxCounter, 60);
                        }
                    }
                    // Flushes the partial last chunk at the final page; when the last chunk was
                    // exactly full, pages is already empty and nothing more is written.
                    if (i == m_pdf.Pages.Count && pages.Count > 0)
                    {
                        string strFile = GenTempFilePathName(m_tempPath, counter, strExt);
                        int[] intPages = pages.ToArray();

                        splits.AddRange(SplitePdf2File(strFile, intPages));
                    }
                }
                // Closes the 20–80 band: the baseline becomes 80 whatever the per-chunk values
                // were.
                m_sf.SetPercent(1, 1, 60, true);//20-80
                m_sf.WriteLogFile("SplitePdf2File Succeed!");
                //合并临时文件至目标文件
                if (MergeFile(splits, sf.m_strOutputFilePath))
                {
                    // Reached only when MergeFile returns true; on failure progress stays below
                    // 100 and the exception is already in the log.
                    m_sf.SetPercent(1, 1, 20, true);//80-100
                    m_sf.WriteLogFile("MergeFile Succeed!");
                }
            }
        }

        /// <summary>
        /// 将PDF转换为图片
        /// </summary>
        public void Pdf2Img()
        {
            //创建目标文件夹
            string strFilePureName = Path.GetFileNameWithoutExtension(m_sf.m_strInputFilePath);
            // Lowercased with dots trimmed, so ".PNG" becomes "png" and matches the switch below.
            string strOFmt = m_sf.m_strSubFormat.ToLower().Trim('.');
            // For images the output path is a folder that receives one file per page.
            Directory.CreateDirectory(m_sf.m_strOutputFilePath);

            // Counts processed pages for progress, separately from the page number i.
            int counter = 1;

            // A non-numeric quality line throws here, outside the per-page try, so the exception
            // leaves Pdf2Img.
            int imgQuality = Convert.ToInt32(m_sf.m_strImgQuality);

            for (int i = 1; i <= m_pdf.Pages.Count; i++)
            {
                if (m_stPages.Contains(i))
                {
                    // Base name of the input plus the 1-based page number; for example, page 3 of
                    // report.pdf as PNG gives "report-3.png".
                    string strFilePath = Path.Combine(m_sf.m_strOutputFilePath, strFilePureName) + "-" + Convert.ToString(i) + "." + strOFmt;
                    // Each page has its own try, so a failed page is logged and the loop moves on.
                    try
                    {
                        // FileMode.Create replaces an existing file of the same name.
                        using (FileStream imageStream = new FileStream(strFilePath, FileMode.Create))
                        {

                            // Quality is a percentage of 300 DPI in integer arithmetic: 50 gives
                            // 150, and 33 gives 9900 / 100 = 99.
                            Resolution res = new Resolution(300 * imgQuality/ 100);

                            switch (strOFmt)
                            {
                                case "jpg":
                                    JpegDevice jpegDevice = new JpegDevice(res);
                                    jpegDevice.Process(m_pdf.Pages[i], imageStream);
                                    break;
                                case "png":
                                    PngDevice pngDevice = new PngDevice(res);
                                    pngDevice.Process(m_pdf.Pages[i], imageStream);
                                    break;
                                case "bmp":
                                    BmpDevice bmpDevice = new BmpDevice(res);
                                    bmpDevice.Process(m_pdf.Pages[i], imageStream);
                                    break;
                                case "gif":
                                    GifDevice gifDevice = new GifDevice(res);
                                    gifDevice.Process(m_pdf.Pages[i], imageStream);
                                    break;
                                case "emf":
                                    EmfDevice emfDevice = new EmfDevice(res);
                                    emfDevice.Process(m_pdf.Pages[i], imageStream);
                                    break;
                                case "tiff":
                                    TiffDevice tiffDevice = new TiffDevice(res);
                                    // TiffDevice takes an inclusive page range rather than a single
                                    // page, passed here as i to i.
                                    tiffDevice.Process(m_pdf, i, i, imageStream);
                                    break;
                                default:
                                    break;
                            }

                            imageStream.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        m_sf.WriteLogFile(e.ToString());
                    }
                    // Runs even after a failed page; with 4 selected pages the four calls report
                    // 20 + 80 / 4 = 40, then 60, 80 and 100.
                    m_sf.SetPercent(counter, m_stPages.Count, 80);
                    counter++;
                }
            }
        }

        /// <summary>
        /// Maps the output extension, lowercased and without the dot, to a save format; xls and
        /// xlsx share Excel, ppt and pptx share Pptx, and any other or missing extension keeps the
        /// initial Doc.
        /// </summary>
        private SaveFormat GetTargetFileFormat(String targetFilePath)
        {
            string strFmt = Path.GetExtension(targetFilePath).ToLower().Trim('.');

            SaveFormat tfmt = SaveFormat.Doc;
            switch (strFmt)
            {
                case "pdf":
                    tfmt = SaveFormat.Pdf;
                    break;
                case "doc":
                    tfmt = SaveFormat.Doc;
                    break;
                case "xps":
                    tfmt = SaveFormat.Xps;
                    break;
                case "html":
                    tfmt = SaveFormat.Html;
                    break;
                case "xml":
                    tfmt = SaveFormat.Xml;
                    break;
                case "tex":
                    tfmt = SaveFormat.TeX;
                    break;
                case "docx":
                    tfmt = SaveFormat.DocX;
                    break;
                case "svg":
                    tfmt = SaveFormat.Svg;
                    break;
                case "mobixml":
                    tfmt = SaveFormat.MobiXml;
                    break;
                case "xls":
                case "xlsx":
                    tfmt = SaveFormat.Excel;
                    break;
                case "epub":
                    tfmt = SaveFormat.Epub;
                    break;
                case "ppt":
                case "pptx":
                    tfmt = SaveFormat.Pptx;
                    break;
                default:
                    break;
            }
            return tfmt;
        }

        #region 分割PDF生成临时文件，合并文件

        /// <summary>
        /// Chunk index plus extension inside the temp folder; for example, index 2 and ".docx" give
        /// "2.docx".
        /// </summary>
        private string GenTempFilePathName(string tempPath, int idx, string ext)
        {
            return Path.Combine(tempPath, Convert.ToString(idx) + ext);
        }

        /// <summary>
        /// Saves one chunk in the target format and returns the paths written. When the chunk has
        /// as many pages as the source, the source is saved as is; otherwise its pages are copied
        /// into a new document. Any exception, including a failed reload below, switches to saving
        /// each page to its own file, and pages that still fail are logged and left out of the
        /// list.
        /// </summary>
        private List<String> SplitePdf2File(string filepath, int[] pages)
        {
            List<string> splitefiles = new List<string>();
            try
            {

                SaveFormat tfmt = GetTargetFileFormat(m_sf.m_strOutputFilePath);
                if (pages.Length == m_pdf.Pages.Count)
                {
                    this.m_pdf.Save(filepath, tfmt);
                }
                else
                {
                    Document doc = new Document();
                    foreach (var p in pages)
                    {
                        doc.Pages.Add(this.m_pdf.Pages[p]);
                    }
                    doc.Save(filepath, tfmt);
                }

                switch (tfmt)
                {
                    case SaveFormat.Doc:
                    case SaveFormat.DocX:
                        // The loaded object is not kept; the call matters only in whether loading
                        // the saved file throws, which sends control to the per-page fallback.
                        new Aspose.Words.Document(filepath);
                        break;
                    case SaveFormat.Pptx:
                        new Aspose.Slides.Presentation(filepath).Dispose();
                        break;
                    case SaveFormat.Excel:
                        new Aspose.Cells.Workbook(filepath);
                        break;
                    default:
                        break;
                }
                splitefiles.Add(filepath);
                return splitefiles;
            }
            catch
            {
                // A file already saved at the chunk path stays on disk but is not returned, so the
                // merge sees only the per-page files.
                splitefiles.Clear();
                SaveFormat tfmt = GetTargetFileFormat(m_sf.m_strOutputFilePath);
                foreach (var p in pages)
                {
                    try
                    {
                        Document doc = new Document();
                        doc.Pages.Add(this.m_pdf.Pages[p]);

                        string strFileDir = Path.GetDirectoryName(filepath);
                        string strFilenameNoExt = Path.GetFileNameWithoutExtension(filepath);
                        string strFileExt = Path.GetExtension(filepath);

                        // For example, chunk file "0.docx" and page 7 give "0-7.docx" in the same
                        // folder.
                        string strFilename = Path.Combine(strFileDir, strFilenameNoExt + "-" + Convert.ToString(p) + strFileExt);

                        doc.Save(strFilename, tfmt);

                        splitefiles.Add(strFilename);
                    }
                    catch (Exception ex)
                    {
                        // A page that fails here is absent from the returned list, so the merged
                        // output lacks it.
                        m_sf.WriteLogFile("Page:" + Convert.ToString(p) + ex.ToString());
                    }
                }
                return splitefiles;
            }
        }


        /// <summary>
        /// Joins the split files into the target by format and returns false only when an exception
        /// escapes the outer try; a split file that fails to load is logged and skipped. Each
        /// merged file advances progress from the 80 baseline; for example, 2 of 4 files reports 80
        /// + 40 / 4 = 90.
        /// </summary>
        private bool MergeFile(List<String> splits, string targetFilePath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                SaveFormat tfmt = GetTargetFileFormat(targetFilePath);
                int count = 0;
                switch (tfmt)
                {
                    case SaveFormat.Doc:
                    case SaveFormat.DocX:
                        Aspose.Words.Document docC = new Aspose.Words.Document();
                        foreach (String f in splits)
                        {
                            try
                            {
                                Aspose.Words.Document docx = new Aspose.Words.Document(f);
                                // KeepSourceFormatting keeps each chunk's own styles rather than
                                // mapping them to the combined document's styles.
                                docC.AppendDocument(docx, Aspose.Words.ImportFormatMode.KeepSourceFormatting);
                                count++;
                                m_sf.SetPercent(count, splits.Count, 20);//80-100
                            }
                            catch (Exception e)
                            {
                                m_sf.WriteLogFile(e.ToString());
                            }
                        }
                        // A new Words document starts with one empty section; it is removed only
                        // when the result has more than one page, so the appended content remains.
                        if (docC.PageCount > 1)
                            docC.RemoveChild(docC.FirstChild);
                        docC.Save(targetFilePath);
                        break;
                    case SaveFormat.Pptx:
                        Aspose.Slides.Presentation pptxC = new Aspose.Slides.Presentation();
                        foreach (String f in splits)
                        {
                            try
                            {
                                using Aspose.Slides.Presentation pptx = new Aspose.Slides.Presentation(f);

                                foreach (Aspose.Slides.ISlide s in pptx.Slides)
                                {
                                    // Each slide is cloned into pptxC, which keeps its copy after
                                    // the source presentation is disposed at the end of the using
                                    // block.
                                    pptxC.Slides.AddClone(s);
                                }
                                count++;
                                m_sf.SetPercent(count, splits.Count, 20);
                            }
                            catch (Exception e)
                            {
                                m_sf.WriteLogFile(e.ToString());
                            }
                        }
                        // A new presentation starts with one empty slide; index 0 is dropped once
                        // cloned slides follow it.
                        if (pptxC.Slides.Count > 1)
                            pptxC.Slides.RemoveAt(0);
                        pptxC.Save(targetFilePath, Aspose.Slides.Export.SaveFormat.Pptx);
                        pptxC.Dispose();
                        break;
                    case SaveFormat.Excel:
                        Aspose.Cells.Workbook xlsC = new Aspose.Cells.Workbook();
                        int sheetcount = 1;
                        foreach (String f in splits)
                        {
                            try
                            {
                                Aspose.Cells.Workbook xls = new Aspose.Cells.Workbook(f);

                                foreach (Aspose.Cells.Worksheet w in xls.Worksheets)
                                {

                                    // Sheets are named by a counter that runs across all files, so
                                    // files with 3 and 2 sheets give "1" to "5"; Copy fills each
                                    // new sheet from w.
                                    xlsC.Worksheets.Add(Convert.ToString(sheetcount)).Copy(w);
                                    sheetcount++;
                                }
                                count++;
                                m_sf.SetPercent(count, splits.Count, 20);
                            }
                            catch (Exception e)
                            {
                                m_sf.WriteLogFile(e.ToString());
                            }
                        }
                        // Removes the new workbook's default first sheet once copied sheets follow
                        // it.
                        if (xlsC.Worksheets.Count > 1)
                            xlsC.Worksheets.RemoveAt(0);
                        xlsC.Save(targetFilePath);
                        break;
                    default:
                        // Other formats arrive as one chunk, so the first entry is the chunk file,
                        // or the first per-page file if the chunk save failed; File.Copy does not
                        // overwrite an existing target.
                        File.Copy(splits[0], targetFilePath);
                        break;
                }
                return true;
            }
            catch (Exception e)
            {
                m_sf.WriteLogFile(e.ToString());
                return false;
            }
        }

        #endregion
    }
}
