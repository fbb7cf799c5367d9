/*
 * Numbers in the program's XML files (project attributes such as State and RotationAngle) are
 * read with XmlValueConverter; text that is no number is refused, never read as 0.
 */
using WpfApplicationFramework.Xml;
using Xunit;

namespace WhiteBoard.Tests.Framework
{
    public class XmlValueConverterTests
    {
        [Fact]
        public void TextThatIsNoNumberIsRefused()
        {
            const string text = "abc";
            Assert.Throws<XmlException>(() => XmlValueConverter.ToInt32(text));
            Assert.Throws<XmlException>(() => XmlValueConverter.ToUInt32(text));
            Assert.Throws<XmlException>(() => XmlValueConverter.ToInt64(text));
            Assert.Throws<XmlException>(() => XmlValueConverter.ToDouble(text));
        }
    }
}
