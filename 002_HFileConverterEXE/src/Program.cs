/*
 * Runs one conversion described by a status file whose path is the first argument and whose
 * expected hash is the second. Main loads the settings, opens the optional log, chooses an output
 * name not yet on disk, writes the settings back and starts a thread that polls the same file for
 * a quit flag. It then loads the library licenses and runs OfficeConverter when the output ends in
 * .pdf, or PdfConverter otherwise. Main, the converter and the watcher thread all use the static
 * StatusFile instance.
 */
using System;
using System.IO;
using System.Threading;

namespace HFileConverterEXE
{
    class Program
    {
        /// <summary>
        /// Used by Main, by the converter it is passed to and by the watcher thread.
        /// </summary>
        public static StatusFile sf = new StatusFile();
        /// <summary>
        /// Set after the conversion so the watcher's loop ends on its next check.
        /// </summary>
        public static bool bQuit = false;
        /// <summary>
        /// Rereads the status file every 100 ms with an empty hash, which skips the check; after
        /// the first read only the quit line is refreshed, so writing "1" there from outside ends
        /// this process with exit code 1.
        /// </summary>
        static void WatchQuitFlag()
        {
            while (true)
            {
                sf.ReadStatusFile(sf.m_strSelfFilePath, "");
                if (sf.m_strQuit == "1")
                {
                    sf.WriteLogFile("HFileConverterExe Manual Exit");
                    Environment.Exit(1);
                }
                else if (bQuit)
                {
                    break;
                }
                Thread.Sleep(100);
            }
        }

        static void Main(string[] args)
        {
            try
            {
                // Any argument count other than two returns at once, before any file is touched.
                if (args.Length != 2)
                {
                    return;
                }

                sf.ReadStatusFile(args[0], args[1]);

                if (sf.m_strLogPath.Length > 0)
                {
                    try
                    {
                        // Appends to an existing log; if opening fails, m_log stays null and
                        // WriteLogFile writes nothing.
                        sf.m_log = new FileStream(sf.m_strLogPath, FileMode.Append);
                    }
                    catch
                    {
                        ;
                    }
                }


                #region 修改输出路径，添加序号
                try
                {
                    if (!ConverterHelper.IsSupportImgFormat(sf.m_strSubFormat))
                    {
                        string dstdir = Path.GetDirectoryName(sf.m_strOutputFilePath);
                        string dstfilename = Path.GetFileNameWithoutExtension(sf.m_strOutputFilePath);
                        string dstext = Path.GetExtension(sf.m_strOutputFilePath);
                        String trgname = sf.m_strOutputFilePath; int idx = 2;
                        // Example: if out.docx exists, out(2).docx is tried, then out(3).docx,
                        // until a free name turns up; image output skips this because its path is
                        // used as a folder.
                        while (true)
                        {
                            if (File.Exists(trgname))
                            {
                                trgname = Path.Combine(dstdir, dstfilename + "(" + Convert.ToString(idx) + ")" + dstext);
                                idx++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        sf.m_strOutputFilePath = trgname;
                    }
                }
                catch (Exception e)
                {
                    sf.WriteLogFile(e.ToString());
                }
                #endregion

                // Writes the chosen output name back into the status file, using the path recorded
                // by the read above.
                sf.WriteStatusFile();

                Thread t = new Thread(WatchQuitFlag);
                t.Start();


                try
                {
                    sf.WriteLogFile("HFileConverterExe Start");

                    AsposeLicenseHelper.SetPdfLicense();
                    AsposeLicenseHelper.SetWordsLicense();
                    AsposeLicenseHelper.SetSlidesLicense();
                    AsposeLicenseHelper.SetCellsLicense();

                    if (Path.GetExtension(sf.m_strOutputFilePath).ToLower().Trim('.') == "pdf")
                    {
                        OfficeConverter oc = new OfficeConverter();
                        oc.Other2Pdf(sf);
                    }
                    else
                    {
                        PdfConverter pc = new PdfConverter();
                        pc.Pdf2Others(sf);
                    }

                    sf.Dispose();

                    try
                    {
                        bQuit = true;
                        t.Abort();
                    }
                    catch { ;}
                }
                catch (Exception e)
                {
                    // The exception text goes both to the log and to the error line of the status
                    // file before the process exits with -1.
                    sf.WriteLogFile( e.ToString());
                    sf.m_strErrorInfo = e.ToString();
                    sf.WriteStatusFile();
                    sf.WriteLogFile("HFileConverterExe Exception Exit");
                    Environment.Exit(-1);
                }
            }
            catch
            {
                Environment.Exit(-1);
            }
        }
    }
}
