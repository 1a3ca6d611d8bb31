using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace HFileConverterEXE
{
    /// <summary>
    /// Helpers for the status file and the page selection.
    /// </summary>
    static class ConverterHelper
    {
        /// <summary>
        /// True for the image sub-formats that Pdf2Img renders; case and a leading dot are ignored.
        /// </summary>
        public static bool IsSupportImgFormat(string format)
        {
            switch (format.ToLower().Trim('.'))
            {
                case "jpg":
                case "png":
                case "bmp":
                case "gif":
                case "emf":
                case "tiff":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// MD5 of the string's UTF-8 bytes as 32 lowercase hex digits.
        /// </summary>
        public static string GetMD5String(string str)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str))).ToLower();
        }

        /// <summary>
        /// The pages that pages selects: "" means every page 1..count, otherwise comma-separated
        /// numbers and ranges such as "1,3-5"; numbers outside 1..count are left out.
        /// </summary>
        public static HashSet<int> GetPagesNumberSet(string pages, int count)
        {
            HashSet<int> set = new HashSet<int>();
            if (pages.Trim().Length == 0)
            {
                pages = "1-" + Convert.ToString(count);
            }
            foreach (string part in pages.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] range = part.Split('-');
                int from = Convert.ToInt32(range[0].Trim());
                int to = Convert.ToInt32(range[range.Length - 1].Trim());
                for (int i = Math.Max(from, 1); i <= Math.Min(to, count); i++)
                {
                    set.Add(i);
                }
            }
            return set;
        }
    }
}
