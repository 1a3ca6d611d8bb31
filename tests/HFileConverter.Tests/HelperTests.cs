/*
 * Checks three static helpers of ConverterHelper directly, with no process started.
 */
using HFileConverterEXE;
using Xunit;

namespace HFileConverter.Tests
{
    public class HelperTests
    {
        [Fact]
        public void PagesNumberSet()
        {
            Assert.True(ConverterHelper.GetPagesNumberSet("", 3).SetEquals(new[] { 1, 2, 3 }));
            Assert.True(ConverterHelper.GetPagesNumberSet("1,3-5", 10).SetEquals(new[] { 1, 3, 4, 5 }));
            // Page 0 and pages past the count are dropped, so 0,2,4-9 over 5 pages gives 2, 4 and
            // 5; an empty list means every page.
            Assert.True(ConverterHelper.GetPagesNumberSet("0,2,4-9", 5).SetEquals(new[] { 2, 4, 5 }));
        }

        [Fact]
        public void ImageFormats()
        {
            foreach (string format in new[] { "jpg", "PNG", ".bmp", "gif", "emf", "tiff" })
            {
                Assert.True(ConverterHelper.IsSupportImgFormat(format));
            }
            // Matching ignores case and a leading dot, but jpeg and empty names are rejected.
            foreach (string format in new[] { "", "jpeg", "docx" })
            {
                Assert.False(ConverterHelper.IsSupportImgFormat(format));
            }
        }

        [Fact]
        public void Md5MatchesMd5sum()
        {
            // printf '01234567891\r\n9876543210' | md5sum
            Assert.Equal("9fc3e07da7a965a1e0211e1d66823d07", ConverterHelper.GetMD5String("01234567891\r\n9876543210"));
        }
    }
}
