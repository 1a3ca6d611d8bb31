/*
 * A console example that calls the converter's COM object for one file. It detects the format and
 * then, by the format's name, picks the Pdf, Words, Cells or Slides family of calls. For that
 * family it asks whether the file is encrypted, whether the given password is correct, and how
 * many pages, sheets or slides it has, printing each result with its error text.
 */
using System;

namespace HFileConverterCOMExample
{
    /// <summary>
    /// Prints what the library tells of a file: HFileConverterCOMExample PATH [PASSWORD]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // The path is required: with no arguments this index throws before anything is
            // printed.
            string path = args[0];
            // A missing second argument becomes the empty password, which is what the
            // password-check and count calls receive.
            string password = args.Length > 1 ? args[1] : "";
            HFileConverterCOM.HFileConverterCOM com = new HFileConverterCOM.HFileConverterCOM();
            // Init is called once, before any query on this object.
            com.Init();
            string error;
            string format = com.DetectFileFormat(path, out error);
            Print("DetectFileFormat", format, error);
            bool encrypted, correct;
            int count;
            // A name that no case lists, an empty one from a failed detection included, prints
            // only the detection line.
            switch (format)
            {
                case "Pdf":
                    encrypted = com.IsPdfEncrypted(path, out error);
                    Print("IsPdfEncrypted", encrypted, error);
                    correct = com.IsPdfPasswordCorrect(path, password, out error);
                    Print("IsPdfPasswordCorrect", correct, error);
                    count = com.GetPdfPagesCount(path, password, out error);
                    Print("GetPdfPagesCount", count, error);
                    break;
                case "Doc": case "Docm": case "DocPreWord60": case "Docx": case "Dot": case "Dotm": case "Dotx": case "Rtf":
                    encrypted = com.IsWordEncrypted(path, out error);
                    Print("IsWordEncrypted", encrypted, error);
                    correct = com.IsWordPasswordCorrect(path, password, out error);
                    Print("IsWordPasswordCorrect", correct, error);
                    count = com.GetWordsPagesCount(path, password, out error);
                    Print("GetWordsPagesCount", count, error);
                    break;
                case "Xlsx": case "Excel97To2003": case "Xlsb": case "CSV": case "ODS":
                    encrypted = com.IsCellsEncrypted(path, out error);
                    Print("IsCellsEncrypted", encrypted, error);
                    correct = com.IsCellsPasswordCorrect(path, password, out error);
                    Print("IsCellsPasswordCorrect", correct, error);
                    count = com.GetCellsSheetsCount(path, password, out error);
                    Print("GetCellsSheetsCount", count, error);
                    break;
                case "Ppt": case "Pptx": case "Pptm": case "Ppsx": case "Ppsm": case "Potx": case "Potm": case "Pps": case "Odp":
                    encrypted = com.IsSlidesEncrypted(path, out error);
                    Print("IsSlidesEncrypted", encrypted, error);
                    correct = com.IsSlidesPasswordCorrect(path, password, out error);
                    Print("IsSlidesPasswordCorrect", correct, error);
                    count = com.GetSlidesPresentaionsCount(path, password, out error);
                    Print("GetSlidesPresentaionsCount", count, error);
                    break;
            }
        }

        /// <summary>
        /// One line a call, then its error's first line when there is one.
        /// </summary>
        static void Print(string name, object value, string error)
        {
            // Convert.ToString turns the bool or int result into text, e.g. True or 3.
            Console.WriteLine(name + ": " + Convert.ToString(value));
            if (error.Length > 0)
            {
                // Only the first line is shown, trimmed: an error "Bad file\n   at ..." prints as
                // "  error: Bad file".
                Console.WriteLine("  error: " + error.Split('\n')[0].Trim());
            }
        }
    }
}
