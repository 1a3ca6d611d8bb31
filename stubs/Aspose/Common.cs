// Stand-in for the document library, which cannot be had here: helpers that its four parts share.
// PlainPdf is a plain renderer, not a layout engine: it writes each page's lines of text, top to
// bottom, in Helvetica through PdfPig. OfficeFile reads what an Office file's content says about
// its format (the package's main content type, the compound file's streams) and opens password
// protected packages through NPOI's decryption.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using NPOI.POIFS.Crypt;
using NPOI.POIFS.FileSystem;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Aspose
{
    /// <summary>
    /// Writes pages of text lines as a PDF, one PDF page a page.
    /// </summary>
    internal static class PlainPdf
    {
        /// <summary>
        /// Saves the pages; characters that Helvetica can't show become '?', long lines wrap.
        /// </summary>
        public static void Save(IEnumerable<IEnumerable<string>> pages, string path)
        {
            using (PdfDocumentBuilder builder = new PdfDocumentBuilder())
            {
                PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
                foreach (IEnumerable<string> lines in pages)
                {
                    PdfPageBuilder page = builder.AddPage(PageSize.A4);
                    double y = page.PageSize.Height - 50;
                    foreach (string line in lines)
                    {
                        string text = new string(line.Select(c => c == '\t' ? ' ' : c < ' ' || c > '~' ? '?' : c).ToArray());
                        for (int i = 0; i < text.Length; i += 95)
                        {
                            page.AddText(text.Substring(i, Math.Min(95, text.Length - i)), 11, new PdfPoint(50, y), font);
                            y -= 14;
                        }
                        if (text.Length == 0)
                        {
                            y -= 14;
                        }
                    }
                }
                File.WriteAllBytes(path, builder.Build());
            }
        }
    }

    /// <summary>
    /// What an Office file's content tells of its format.
    /// </summary>
    internal class OfficeFile
    {
        /// <summary>
        /// The package's main content type, "" for anything that is not a package.
        /// </summary>
        public string m_contentType = "";

        /// <summary>
        /// The compound file's root, null for anything that is not a compound file.
        /// </summary>
        public DirectoryNode m_root = null;

        /// <summary>
        /// The file's first bytes as text.
        /// </summary>
        public string m_head = "";

        /// <summary>
        /// The file's extension, lower case, without the dot.
        /// </summary>
        public string m_extension;

        /// <summary>
        /// Reads the file; a missing or unreadable file gives an OfficeFile that matches nothing.
        /// </summary>
        public OfficeFile(string path)
        {
            m_extension = Path.GetExtension(path).ToLower().Trim('.');
            try
            {
                byte[] head = new byte[5];
                using (FileStream fs = File.OpenRead(path))
                {
                    fs.ReadAtLeast(head, 5, false);
                    fs.Position = 0;
                    m_head = Encoding.Latin1.GetString(head);
                    if (m_head.StartsWith("\xD0\xCF\x11\xE0", StringComparison.Ordinal))
                    {
                        m_root = new POIFSFileSystem(fs).Root;
                    }
                }
                if (m_head.StartsWith("PK", StringComparison.Ordinal))
                {
                    using (ZipArchive zip = ZipFile.OpenRead(path))
                    using (Stream types = zip.GetEntry("[Content_Types].xml").Open())
                    {
                        m_contentType = XDocument.Load(types).Root.Elements().Select(e => (string)e.Attribute("ContentType") ?? "")
                            .FirstOrDefault(t => t.EndsWith("main+xml")) ?? "";
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A compound file that holds an encrypted package, as Office writes a password-protected file.
        /// </summary>
        public bool IsEncryptedPackage
        {
            get { return HasStream("EncryptionInfo") && HasStream("EncryptedPackage"); }
        }

        /// <summary>
        /// True for a compound file with a stream of that name.
        /// </summary>
        public bool HasStream(string name)
        {
            return m_root != null && m_root.HasEntry(name);
        }

        /// <summary>
        /// The format that formats gives for the package's content type. An encrypted package hides
        /// its content type, so there the file's extension is matched against the formats' names.
        /// </summary>
        public T Format<T>(Dictionary<string, T> formats, T unknown)
        {
            foreach (KeyValuePair<string, T> f in formats)
            {
                if (IsEncryptedPackage ? m_extension == f.Value.ToString().ToLower() : m_contentType == f.Key)
                {
                    return f.Value;
                }
            }
            return unknown;
        }

        /// <summary>
        /// Opens an Office package, decrypting it with password when it is protected. A protected
        /// package with a missing or wrong password throws, and so does a binary Office file,
        /// which no served package reads.
        /// </summary>
        public static MemoryStream OpenPackage(string path, string password)
        {
            OfficeFile file = new OfficeFile(path);
            MemoryStream ms = new MemoryStream();
            if (file.IsEncryptedPackage)
            {
                // NPOI finds the agile decryptor by name, in NPOI.OOXML, which must be loaded first.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(NPOI.POIFS.Crypt.Agile.AgileEncryptionInfoBuilder).TypeHandle);
                EncryptionInfo info = new EncryptionInfo(file.m_root);
                Decryptor decryptor = Decryptor.GetInstance(info);
                if (String.IsNullOrEmpty(password) || !decryptor.VerifyPassword(password))
                {
                    throw new UnauthorizedAccessException("The password is missing or incorrect: " + path);
                }
                // NPOI's data stream garbles an agile package's last partial block, so the 4096-byte
                // segments are decrypted here with the key that NPOI verified; the size comes first.
                MemoryStream data = new MemoryStream();
                file.m_root.CreateDocumentInputStream("EncryptedPackage").CopyTo(data);
                byte[] bytes = data.ToArray();
                using (Aes aes = Aes.Create())
                using (IncrementalHash hash = IncrementalHash.CreateHash(new HashAlgorithmName(info.Header.HashAlgorithm.jceId.Replace("-", ""))))
                {
                    aes.Key = decryptor.GetSecretKey().GetEncoded();
                    for (int i = 0, offset = 8; offset < bytes.Length; i++, offset += 4096)
                    {
                        hash.AppendData(info.Header.KeySalt);
                        hash.AppendData(BitConverter.GetBytes(i));
                        byte[] iv = hash.GetHashAndReset().Take(info.Header.BlockSize).ToArray();
                        ms.Write(aes.DecryptCbc(bytes.AsSpan(offset, Math.Min(4096, bytes.Length - offset)), iv, PaddingMode.None));
                    }
                }
                ms.SetLength(BitConverter.ToInt64(bytes, 0));
            }
            else if (file.m_root != null)
            {
                throw new NotSupportedException("The binary Office format cannot be read by this stand-in: " + path);
            }
            else
            {
                ms.Write(File.ReadAllBytes(path));
            }
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Drops the characters that XML can't hold.
        /// </summary>
        public static string XmlChars(string text)
        {
            return new string(text.Where(XmlConvert.IsXmlChar).ToArray());
        }

        /// <summary>
        /// Escapes text for an XML element or attribute.
        /// </summary>
        public static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(XmlChars(text));
        }
    }

    /// <summary>
    /// The refusal that every part's License gives: the stand-in can verify no licence.
    /// </summary>
    internal static class LicenseRefusal
    {
        public static Exception For(string licenseName)
        {
            return new InvalidOperationException("The licence " + licenseName + " cannot be verified: this stand-in for the document library accepts no licence.");
        }
    }
}
