using System;
using System.IO;

namespace HFileConverterEXE
{
    /// <summary>
    /// Gives each part of the document library the licence file that lies beside the program. A
    /// refusal is written to the log, and the conversion goes on unlicensed.
    /// </summary>
    static class AsposeLicenseHelper
    {
        /// <summary>
        /// The licence file beside the program.
        /// </summary>
        private static string m_strLicensePath = Path.Combine(AppContext.BaseDirectory, "Aspose.Total.lic");

        public static void SetPdfLicense()
        {
            SetLicense("Pdf", () => new Aspose.Pdf.License().SetLicense(m_strLicensePath));
        }

        public static void SetWordsLicense()
        {
            SetLicense("Words", () => new Aspose.Words.License().SetLicense(m_strLicensePath));
        }

        public static void SetSlidesLicense()
        {
            SetLicense("Slides", () => new Aspose.Slides.License().SetLicense(m_strLicensePath));
        }

        public static void SetCellsLicense()
        {
            SetLicense("Cells", () => new Aspose.Cells.License().SetLicense(m_strLicensePath));
        }

        private static void SetLicense(string part, Action setLicense)
        {
            try
            {
                setLicense();
                Program.sf.WriteLogFile("Set " + part + " License Succeed!");
            }
            catch (Exception e)
            {
                Program.sf.WriteLogFile("Set " + part + " License Failed! " + e.Message);
            }
        }
    }
}
