/*
 * Settings persistence: App.InitializeSettingModel sets the user settings file to
 * SettingModel.UserConfigFileName before anything sets the application data folder name, and Save
 * creates that folder. (The setting model itself derives from the framework's ModelBase, which
 * needs WPF's PresentationFramework, so its save and load cannot run under Mono.)
 */
using System;
using System.IO;
using WhiteBoard.Model.Settings;
using Xunit;

namespace WhiteBoard.Tests.Model
{
    public class SettingModelTests
    {
        [Fact]
        public void UserSettingsFileLiesInTheUsersAppDataFolderWithoutAnySetup()
        {
            string localAppData = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

            string fileName = Path.GetFullPath(SettingModel.UserConfigFileName);

            string appDataDirectory = Path.GetDirectoryName(fileName);
            Assert.Equal(localAppData, Path.GetDirectoryName(appDataDirectory));
            Assert.False(string.IsNullOrEmpty(Path.GetFileName(appDataDirectory)));
            Assert.False(string.IsNullOrEmpty(Path.GetFileName(fileName)));
        }
    }
}
