// Stand-in for the document library's Cells part, which cannot be had here. NPOI reads and writes
// .xlsx (XSSF) and .xls (HSSF), password-protected ones included. A sheet is held as its cells'
// text, row by row; saving as PDF is the plain renderer: one page a sheet, one line a row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    public enum LoadFormat { Auto, Unknown, CSV, Excel97To2003, Html, MHtml, Numbers, ODS, SpreadsheetML, TabDelimited, Xlsb, Xlsx }

    public enum SaveFormat { Xlsx, Pdf }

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

    public class FileFormatInfo
    {
        public LoadFormat LoadFormat { get; internal set; }
        public bool IsEncrypted { get; internal set; }
    }

    public static class FileFormatUtil
    {
        private static Dictionary<string, LoadFormat> m_formats = new Dictionary<string, LoadFormat>
        {
            ["application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml"] = LoadFormat.Xlsx,
            ["application/vnd.ms-excel.sheet.macroEnabled.main+xml"] = LoadFormat.Xlsx,
            ["application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml"] = LoadFormat.Xlsx,
        };

        /// <summary>
        /// Reads the format from the file's content; anything that is not a workbook, a missing
        /// file included, is Unknown.
        /// </summary>
        public static FileFormatInfo DetectFileFormat(string path)
        {
            OfficeFile file = new OfficeFile(path);
            FileFormatInfo info = new FileFormatInfo { LoadFormat = file.Format(m_formats, LoadFormat.Unknown), IsEncrypted = file.IsEncryptedPackage };
            if (file.HasStream("Workbook"))
            {
                // A protected .xls has a FILEPASS record (0x2F) before the globals' EOF (0x0A).
                info.LoadFormat = LoadFormat.Excel97To2003;
                BinaryReader records = new BinaryReader(file.m_root.CreateDocumentInputStream("Workbook"));
                for (int type = records.ReadUInt16(); type != 0x0A && !info.IsEncrypted; type = records.ReadUInt16())
                {
                    info.IsEncrypted = type == 0x2F;
                    records.ReadBytes(records.ReadUInt16());
                }
            }
            return info;
        }
    }

    public class Worksheet
    {
        public string Name { get; internal set; }

        internal List<List<string>> m_rows = new List<List<string>>();

        /// <summary>
        /// Copies the source sheet's cell values, which may come from another workbook.
        /// </summary>
        public void Copy(Worksheet source)
        {
            m_rows = source.m_rows.Select(r => new List<string>(r)).ToList();
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private List<Worksheet> m_sheets = new List<Worksheet>();

        public int Count
        {
            get { return m_sheets.Count; }
        }

        public Worksheet Add(string name)
        {
            m_sheets.Add(new Worksheet { Name = name });
            return m_sheets.Last();
        }

        public void RemoveAt(int index)
        {
            m_sheets.RemoveAt(index);
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return m_sheets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Workbook
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        /// <summary>
        /// One empty sheet.
        /// </summary>
        public Workbook()
        {
            Worksheets.Add("Sheet1");
        }

        /// <summary>
        /// One sheet a page, one row a line.
        /// </summary>
        internal Workbook(List<List<string>> pages)
        {
            for (int i = 0; i < pages.Count; i++)
            {
                Worksheets.Add("Sheet" + Convert.ToString(i + 1)).m_rows = pages[i].Select(l => new List<string> { l }).ToList();
            }
        }

        public Workbook(string path) : this(path, new LoadOptions())
        {
        }

        /// <summary>
        /// Opens an .xlsx or .xls, a protected one with its password; a wrong or missing password throws.
        /// </summary>
        public Workbook(string path, LoadOptions options)
        {
            DataFormatter formatter = new DataFormatter();
            using (FileStream fs = File.OpenRead(path))
            {
                IWorkbook wb = WorkbookFactory.Create(fs, options.Password, false);
                for (int s = 0; s < wb.NumberOfSheets; s++)
                {
                    ISheet sheet = wb.GetSheetAt(s);
                    Worksheet w = Worksheets.Add(sheet.SheetName);
                    for (int r = 0; r <= sheet.LastRowNum; r++)
                    {
                        IRow row = sheet.GetRow(r);
                        w.m_rows.Add(row == null ? new List<string>() : Enumerable.Range(0, Math.Max((int)row.LastCellNum, 0)).Select(c => formatter.FormatCellValue(row.GetCell(c))).ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Saves as .xls for an .xls path, as PDF for a .pdf path, else as .xlsx.
        /// </summary>
        public void Save(string path)
        {
            Save(path, Path.GetExtension(path).ToLower() == ".pdf" ? SaveFormat.Pdf : SaveFormat.Xlsx);
        }

        public void Save(string path, SaveFormat format)
        {
            if (format == SaveFormat.Pdf)
            {
                PlainPdf.Save(Worksheets.Select(w => w.m_rows.Select(r => String.Join(" ", r))), path);
                return;
            }
            IWorkbook wb = Path.GetExtension(path).ToLower() == ".xls" ? new HSSFWorkbook() : new XSSFWorkbook();
            foreach (Worksheet w in Worksheets)
            {
                ISheet sheet = wb.CreateSheet(w.Name);
                for (int r = 0; r < w.m_rows.Count; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < w.m_rows[r].Count; c++)
                    {
                        row.CreateCell(c).SetCellValue(w.m_rows[r][c]);
                    }
                }
            }
            using (FileStream fs = File.Create(path))
            {
                wb.Write(fs);
            }
        }
    }
}
