/*
 * Image import: a large picture is resized and handed to ImageCacheManager, whose cache file path
 * becomes the image object's file name (ImageDrawingObjectViewModel).
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WhiteBoard.Model.Service;
using Xunit;

namespace WhiteBoard.Tests.Services
{
    public class ImageCacheManagerTests
    {
        [Fact]
        public void ImportedImageIsCachedAsPngInTheTempFolder()
        {
            using (var image = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
            {
                image.SetPixel(2, 1, Color.FromArgb(255, 10, 20, 30));
                string first = "";
                string second = "";

                Assert.True(ImageCacheManager.Instance.CreateCacheFile(image, "20240101120000.png", ref first));
                Assert.True(ImageCacheManager.Instance.CreateCacheFile(image, "20240101120001.png", ref second));
                try
                {
                    Assert.Equal(Path.GetFullPath(Path.GetTempPath()), Path.GetFullPath(Path.GetDirectoryName(first) + Path.DirectorySeparatorChar));
                    Assert.NotEqual(first, second);
                    using (var cached = new Bitmap(first))
                    {
                        Assert.Equal(ImageFormat.Png.Guid, cached.RawFormat.Guid);
                        Assert.Equal(new Size(3, 2), cached.Size);
                        Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), cached.GetPixel(2, 1).ToArgb());
                    }
                }
                finally
                {
                    File.Delete(first);
                    File.Delete(second);
                }
            }
        }

        [Fact]
        public void ImageThatCannotBeWrittenLeavesThePathAndReportsFailure()
        {
            var image = new Bitmap(3, 2);
            image.Dispose();
            string path = "unchanged";

            Assert.False(ImageCacheManager.Instance.CreateCacheFile(image, "20240101120002.png", ref path));
            Assert.Equal("unchanged", path);
        }
    }
}
