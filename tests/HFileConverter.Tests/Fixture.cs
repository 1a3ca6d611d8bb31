using System;
using System.Diagnostics;
using System.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace HFileConverter.Tests
{
    /// <summary>
    /// Inputs for the tests, and the built converter run as a process on a status file.
    /// </summary>
    static class Fixture
    {
        public static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "hfc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A PDF whose page i says "Page i text".
        /// </summary>
        public static string MakePdf(int pages)
        {
            string path = Path.Combine(NewDir(), "in.pdf");
            using (PdfDocumentBuilder builder = new PdfDocumentBuilder())
            {
                PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
                for (int i = 1; i <= pages; i++)
                {
                    builder.AddPage(PageSize.Letter).AddText("Page " + i + " text", 24, new PdfPoint(72, 700), font);
                }
                File.WriteAllBytes(path, builder.Build());
            }
            return path;
        }

        /// <summary>
        /// Writes the 12-line status file beside the output, runs the converter and returns its
        /// exit code, the status file's lines afterwards and the log, a new one unless log is given.
        /// </summary>
        public static (int Code, string[] Status, string Log) Convert(string input, string output, string subFormat = "", string password = "",
            string pages = "", string split = "1", string quality = "100", string md5 = "", string log = null)
        {
            string dir = NewDir();
            string status = Path.Combine(dir, "status.txt");
            log ??= Path.Combine(dir, "log.txt");
            File.WriteAllText(status, String.Join("\r\n", "0", "0", "", input, output, Path.Combine(dir, "tmp"), log, subFormat, password, pages, split, quality));
            string exe = typeof(HFileConverterEXE.ConverterHelper).Assembly.Location;
            using (Process p = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { exe, status, md5 } }))
            {
                p.WaitForExit(120000);
                return (p.ExitCode, File.ReadAllText(status).Split("\r\n"), File.Exists(log) ? File.ReadAllText(log) : "");
            }
        }
    }
}
