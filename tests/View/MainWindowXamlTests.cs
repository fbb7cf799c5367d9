/*
 * MainWindow.InitializeComponent loads /WhiteBoard35;component/view/mainwindow.xaml, so the program
 * must carry the compiled page under view/mainwindow.baml in its WhiteBoard35.g.resources.
 * (WPF does not run under Mono: the page itself is not loaded here.)
 */
using System.Collections;
using System.Linq;
using System.Resources;
using Xunit;

namespace WhiteBoard.Tests.View
{
    public class MainWindowXamlTests
    {
        [Fact]
        public void ProgramCarriesTheMainWindowPageWhereInitializeComponentLoadsIt()
        {
            var program = typeof(WhiteBoard.View.Resource.String.Label).Assembly;
            using (var stream = program.GetManifestResourceStream("WhiteBoard35.g.resources"))
            {
                Assert.NotNull(stream);
                using (var reader = new ResourceReader(stream))
                {
                    var keys = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                    Assert.Contains("view/mainwindow.baml", keys);
                }
            }
        }
    }
}
