/*
 * Strings are looked up as App.Main sets the resource dictionary up: Source is the resource folder,
 * Namespace "<root>" gives the string dictionary the namespace "<root>.String", and LocaleID picks
 * the strings file through Strings.xml in the String folder.
 */
using System;
using System.IO;
using WpfApplicationFramework.Service.Application;
using Xunit;

namespace WhiteBoard.Tests.Framework
{
    public sealed class StringResourceTests : IDisposable
    {
        readonly string _source;

        public StringResourceTests()
        {
            _source = Path.Combine(Path.GetTempPath(), "fw-strings-" + Guid.NewGuid().ToString("N"));
            var stringDir = Path.Combine(_source, "String");
            Directory.CreateDirectory(stringDir);
            File.WriteAllText(Path.Combine(stringDir, "Strings.xml"),
                "<Strings DefaultLcid=\"9\" AutoProbing=\"False\">" +
                "<Locale Lcid=\"9\" Source=\"Strings.en.xml\" />" +
                "<Locale Lcid=\"17\" Source=\"Strings.ja.xml\" />" +
                "</Strings>");
            File.WriteAllText(Path.Combine(stringDir, "Strings.en.xml"),
                "<Strings Namespace=\"App.Resource.String\">" +
                "<String id=\"Label.AppName\">Board</String>" +
                "<String id=\"Message.TwoLines\">first\\nsecond</String>" +
                "</Strings>");
            File.WriteAllText(Path.Combine(stringDir, "Strings.ja.xml"),
                "<Strings Namespace=\"App.Resource.String\">" +
                "<String id=\"Label.AppName\">Boado</String>" +
                "</Strings>");
        }

        public void Dispose()
        {
            Directory.Delete(_source, true);
        }

        static IResourceDictionary CreateDictionary(string source, int? localeId)
        {
            var dictionary = (IResourceDictionary)Activator.CreateInstance(
                typeof(IResourceDictionary).Assembly.GetType("WpfApplicationFramework.Service.Application.ResourceDictionary"), true);
            dictionary.Source = source;
            dictionary.Namespace = "App.Resource";
            dictionary.LocaleID = localeId;
            return dictionary;
        }

        [Fact]
        public void StringIsFoundByKeyInTheFileOfTheLocale()
        {
            var dictionary = CreateDictionary(_source, null);

            Assert.Equal("Board", dictionary.GetResource<string>("App.Resource.String.Label.AppName"));
            Assert.Equal("first\nsecond", dictionary.GetResource<string>("App.Resource.String.Message.TwoLines"));
            Assert.Null(dictionary.GetResource<string>("App.Resource.String.Label.Missing"));
        }

        [Fact]
        public void LocaleIdPicksItsFileAndFallsBackToItsPrimaryLanguageThenTheDefault()
        {
            // 1041 is Japanese (Japan); its primary language 17 (0x411 & 0x3ff) has a file.
            Assert.Equal("Boado", CreateDictionary(_source, 1041).GetResource<string>("App.Resource.String.Label.AppName"));
            // 1031 is German (Germany); neither it nor 7 has a file, so DefaultLcid 9 is used.
            Assert.Equal("Board", CreateDictionary(_source, 1031).GetResource<string>("App.Resource.String.Label.AppName"));
        }
    }
}
