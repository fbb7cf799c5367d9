/*
 * The texts the start shows (the message boxes of App.StartupProcess, the DrawingForm caption, the
 * auto-save questions of DrawingForm.OnLoad) and the EULA file the EULA dialog opens are found
 * through the framework's string dictionary in the Resource tree the build copies beside the exe.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WhiteBoard.View.Resource.String;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;
using Xunit;

namespace WhiteBoard.Tests.Resources
{
    public class StartTextsTests
    {
        [Fact]
        public void TextsOfTheStartAreFoundInTheShippedFiles()
        {
            // Set up as App.StartupProcess does, with the exe's folder in place of the entry assembly's.
            var resourceDirectoryPath = Path.Combine(Path.GetDirectoryName(typeof(Label).Assembly.Location), "Resource");
            var applicationService = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
            applicationService.ResourceDictionary.Source = resourceDirectoryPath;
            applicationService.ResourceDictionary.Namespace = "WhiteBoard.View.Resource";
            applicationService.ResourceDictionary.LocaleID = CultureInfo.CurrentUICulture.LCID;

            var texts = new Dictionary<string, string>
            {
                { "Label.AppName", Label.AppName },
                { "Message.Error.PSNAppRunning_002", Message.Error.PSNAppRunning_002 },
                { "Message.Error.NotSupportedOS_003", Message.Error.NotSupportedOS_003 },
                { "Message.Error.NotSupportedResolution_004", Message.Error.NotSupportedResolution_004 },
                { "Message.Warning.NotFoundSupportedDevice", Message.Warning.NotFoundSupportedDevice },
                { "Message.Warning.ProjectorConnected", Message.Warning.ProjectorConnected },
                { "Message.Warning.PSNAppInstalled", Message.Warning.PSNAppInstalled },
                { "Message.AskAutoSaveLoading", Message.AskAutoSaveLoading },
                { "Message.AskAutoSaveProjectSave", Message.AskAutoSaveProjectSave },
                { "Message.FileSaved", Message.FileSaved },
                { "Message.Error.FileSaveFailed", Message.Error.FileSaveFailed },
                { "Others.EULAFileName", Others.EULAFileName },
            };

            Assert.Empty(texts.Where(text => string.IsNullOrEmpty(text.Value)).Select(text => text.Key));
            Assert.True(File.Exists(Path.Combine(Path.Combine(resourceDirectoryPath, "EULA"), Others.EULAFileName)));
        }
    }
}
