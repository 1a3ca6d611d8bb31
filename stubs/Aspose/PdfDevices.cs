// Stand-in for the document library's Pdf devices, which cannot be had here. PDFtoImage renders a
// page with PDFium at the resolution's dpi; jpg and png are written as PDFtoImage writes them,
// bmp, gif and tiff are encoded from the rendered pixels with ImageSharp, and emf is a plain EMF
// record file that holds the rendered bitmap.
using System;
using System.IO;
using PDFtoImage;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Bmp;

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        internal int m_dpi;

        public Resolution(int dpi)
        {
            m_dpi = dpi;
        }
    }

    /// <summary>
    /// Renders pages through PDFtoImage.
    /// </summary>
    internal static class PageImage
    {
        public static void Png(Page page, Resolution res, Stream stream)
        {
            Conversion.SavePng(stream, page.m_owner.m_bytes, page.m_number - 1, page.m_owner.m_password, Options(page, res));
        }

        /// <summary>
        /// The page's size in points at the resolution's dpi, rounded to whole pixels.
        /// </summary>
        public static RenderOptions Options(Page page, Resolution res)
        {
            UglyToad.PdfPig.Content.Page p = page.m_owner.m_pdf.GetPage(page.m_number);
            return new RenderOptions(Dpi: res.m_dpi, Width: (int)Math.Round(p.Width * res.m_dpi / 72), Height: (int)Math.Round(p.Height * res.m_dpi / 72));
        }

        public static Image Load(Page page, Resolution res)
        {
            MemoryStream png = new MemoryStream();
            Png(page, res, png);
            return Image.Load(png.ToArray());
        }
    }

    public class JpegDevice
    {
        private Resolution m_res;

        public JpegDevice(Resolution res)
        {
            m_res = res;
        }

        public void Process(Page page, Stream stream)
        {
            Conversion.SaveJpeg(stream, page.m_owner.m_bytes, page.m_number - 1, page.m_owner.m_password, PageImage.Options(page, m_res));
        }
    }

    public class PngDevice
    {
        private Resolution m_res;

        public PngDevice(Resolution res)
        {
            m_res = res;
        }

        public void Process(Page page, Stream stream)
        {
            PageImage.Png(page, m_res, stream);
        }
    }

    public class BmpDevice
    {
        private Resolution m_res;

        public BmpDevice(Resolution res)
        {
            m_res = res;
        }

        public void Process(Page page, Stream stream)
        {
            PageImage.Load(page, m_res).SaveAsBmp(stream);
        }
    }

    public class GifDevice
    {
        private Resolution m_res;

        public GifDevice(Resolution res)
        {
            m_res = res;
        }

        public void Process(Page page, Stream stream)
        {
            PageImage.Load(page, m_res).SaveAsGif(stream);
        }
    }

    public class EmfDevice
    {
        private Resolution m_res;

        public EmfDevice(Resolution res)
        {
            m_res = res;
        }

        /// <summary>
        /// Writes a header, one StretchDIBits record with the page as a 24-bit bitmap, and the end record.
        /// </summary>
        public void Process(Page page, Stream stream)
        {
            Image image = PageImage.Load(page, m_res);
            MemoryStream bmp = new MemoryStream();
            image.SaveAsBmp(bmp, new BmpEncoder { BitsPerPixel = BmpBitsPerPixel.Pixel24 });
            byte[] b = bmp.ToArray();
            int offBits = BitConverter.ToInt32(b, 10), infoSize = offBits - 14, bitsSize = b.Length - offBits;
            int w = image.Width, h = image.Height, mmW = w * 254 / (m_res.m_dpi * 10), mmH = h * 254 / (m_res.m_dpi * 10);
            int stretchSize = 80 + infoSize + bitsSize;
            int[] records = {
                1, 88, 0, 0, w - 1, h - 1, 0, 0, mmW * 100, mmH * 100, 0x464D4520, 0x10000, 88 + stretchSize + 20, 3, 1, 0, 0, 0, w, h, mmW, mmH,
                0x51, stretchSize, 0, 0, w - 1, h - 1, 0, 0, 0, 0, w, h, 80, infoSize, 80 + infoSize, bitsSize, 0, 0xCC0020, w, h };
            BinaryWriter bw = new BinaryWriter(stream);
            foreach (int v in records)
            {
                bw.Write(v);
            }
            bw.Write(b, 14, b.Length - 14);
            foreach (int v in new[] { 0x0E, 20, 0, 16, 20 })
            {
                bw.Write(v);
            }
            bw.Flush();
        }
    }

    public class TiffDevice
    {
        private Resolution m_res;

        public TiffDevice(Resolution res)
        {
            m_res = res;
        }

        /// <summary>
        /// Writes the pages from fromPage to toPage, both included, one frame a page.
        /// </summary>
        public void Process(Document document, int fromPage, int toPage, Stream stream)
        {
            Image image = PageImage.Load(document.Pages[fromPage], m_res);
            for (int i = fromPage + 1; i <= toPage; i++)
            {
                image.Frames.AddFrame(PageImage.Load(document.Pages[i], m_res).Frames.RootFrame);
            }
            image.SaveAsTiff(stream);
        }
    }
}
