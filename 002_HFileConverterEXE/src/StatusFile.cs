/*
 * Holds one conversion's settings and progress and mirrors them in a text status file with one
 * value per CRLF-separated line: percent, quit flag, error text, input path, output path, temp
 * path, log path, sub-format, password, page list, split flag and image quality. ReadStatusFile
 * loads all of them on the first call and only the quit flag afterwards. WriteStatusFile rewrites
 * the full set from the start of the file, and SetPercent updates progress and then calls it. An
 * optional log stream receives text lines until Dispose closes it.
 */
using System;
using System.Text;
using System.IO;
using Aspose;
using Aspose.Pdf;

namespace HFileConverterEXE
{
    class StatusFile
    {
        public string m_strInputFilePath = null;
        public string m_strOutputFilePath = null;
        public string m_strTempPath = null;
        public string m_strLogPath =null;
        public string m_strSubFormat = null;
        public string m_strPassword = null;
        public string m_strPages = null;
        public double m_lfPercent = 0;//0-100
        /// <summary>
        /// Written as a final line after the twelve values and never parsed by ReadStatusFile.
        /// </summary>
        public string m_strPaddingInfo = "12345678901234567890123456789012";
        public string m_strEnableSplit = null;
        public string m_strImgQuality = null;


        public string m_strQuit = null;
        public string m_strErrorInfo = null;
        public string m_strSelfFilePath = null;

        /// <summary>
        /// Sum of the bands already closed by SetPercent; the current percent is this baseline plus
        /// the running band's share.
        /// </summary>
        public double m_lfPrePercent = 0;
        /// <summary>
        /// Opened by the caller; null means logging is off.
        /// </summary>
        public FileStream m_log = null;
        /// <summary>
        /// Reads the whole file with read/write sharing so the other side can keep it open. A
        /// non-empty md5 must equal the helper's MD5 of the text wrapped in a fixed prefix and
        /// suffix, or the process exits with code 1. Returns false when the file is missing, has
        /// fewer than two CRLF lines, or parsing throws.
        /// </summary>
        public bool ReadStatusFile(string path, string md5)
        {
            try
            {
                if (File.Exists(path))
                {
                    FileStream fr = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    // Recorded before parsing; WriteStatusFile and the watcher thread reuse this
                    // path.
                    m_strSelfFilePath = path;
                    byte[] filecontent = new byte[fr.Length];
                    int index = 0;
                    do
                    {
                        index += fr.Read(filecontent, 0, (int)fr.Length);
                    } while (index < fr.Length);
                    
                    string fileText = new UTF8Encoding().GetString(filecontent);

                    if (md5.Length > 0 && md5 != ConverterHelper.GetMD5String("0123456789" + fileText + "9876543210"))
                    {
                        System.Environment.Exit(1);
                    }

                    string[] lineBreak = new string[] { "\r\n" };
                    string[] lines = fileText.Split(lineBreak, StringSplitOptions.None);
                    if (lines.Length >= 2)
                    {
                        // After the first full read, only the quit flag is refreshed, so progress
                        // and paths held in memory are not overwritten by the file.
                        if (this.m_bFistReadFinished)
                        {
                            m_strQuit = lines[1];
                        }
                        else
                        {
                            // On the first read a missing or non-numeric value throws, so the
                            // method returns false with only the earlier fields set.
                            this.m_lfPercent = Convert.ToDouble(lines[0]);
                            this.m_strQuit = lines[1];
                            this.m_strErrorInfo = lines[2];
                            this.m_strInputFilePath = lines[3];
                            this.m_strOutputFilePath = lines[4];
                            this.m_strTempPath = lines[5];
                            this.m_strLogPath = lines[6];
                            this.m_strSubFormat = lines[7];
                            this.m_strPassword = lines[8];
                            this.m_strPages = lines[9];
                            this.m_strEnableSplit = lines[10];
                            this.m_strImgQuality = lines[11];
                            m_bFistReadFinished = true;
                        }

                        fr.Close();
                        return true;
                    }
                    fr.Close();
                }
            }
            catch
            {
                ;
            }
            return false;
        }

        /// <summary>
        /// Writes all twelve values plus the padding line from offset 0 of the existing file;
        /// returns false if opening or writing throws.
        /// </summary>
        public bool WriteStatusFile()
        {
            try
            {

                UTF8Encoding utf8 = new UTF8Encoding();
                FileStream fr = new FileStream(m_strSelfFilePath, FileMode.Open);
                String statusContent = Convert.ToString(this.m_lfPercent) + "\r\n" + this.m_strQuit + "\r\n" + this.m_strErrorInfo +
                    "\r\n" + this.m_strInputFilePath + "\r\n" + this.m_strOutputFilePath + "\r\n" + this.m_strTempPath +
                    "\r\n" + this.m_strLogPath + "\r\n" + this.m_strSubFormat +
                    "\r\n" + this.m_strPassword + "\r\n" + this.m_strPages + "\r\n" + this.m_strEnableSplit + "\r\n" + this.m_strImgQuality + "\r\n" + m_strPaddingInfo + "\r\n";
                fr.Seek(0, SeekOrigin.Begin);
                var writebyte = utf8.GetBytes(statusContent);
                fr.Write(writebyte, 0, writebyte.Length);
                fr.Flush();
                fr.Close();

                return true;
            }
            catch
            {
                ;
            }
            return false;
        }

        /// <summary>
        /// Appends the text plus a newline in UTF-8 and flushes at once; does nothing when no log
        /// is open, and ignores write errors.
        /// </summary>
        public void WriteLogFile(String content)
        {
            try
            {
                if (this.m_log != null)
                {
                    content += "\n";
                    byte[] contentBytes = new UTF8Encoding().GetBytes(content);
                    this.m_log.Write(contentBytes, 0, contentBytes.Length);
                    this.m_log.Flush();
                }
            }
            catch
            {
                ;
            }
        }
        /// <summary>
        /// Set by the first full read; from then on ReadStatusFile updates only the quit flag.
        /// </summary>
        public bool m_bFistReadFinished = false;

        /// <summary>
        /// Percent is idx × itemPercent / idxCounts in integer arithmetic plus the baseline: idx 2
        /// of 3 with item 60 and baseline 20 gives 120 / 3 + 20 = 60. With updatePrePercent the
        /// baseline grows by itemPercent and becomes the percent, closing the band. Each call
        /// rewrites the status file.
        /// </summary>
        public void SetPercent(int idx, int idxCounts, int itemPercent, bool updatePrePercent = false)
        {
            m_lfPercent =  (idx * itemPercent / idxCounts) + m_lfPrePercent;

            if (updatePrePercent)
            {
                m_lfPrePercent += itemPercent;
                m_lfPercent = m_lfPrePercent;
            }
            WriteStatusFile();
        }

        /// <summary>
        /// Flushes and closes the log; m_log is then null, so a second call does nothing and later
        /// WriteLogFile calls are ignored.
        /// </summary>
        public void Dispose()
        {
            if (this.m_log != null)
            {
                this.m_log.Flush();
                this.m_log.Close();
                this.m_log = null;
            }
        }
    }
}
