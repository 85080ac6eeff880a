/*
 * Checks SettingsFile's reading and writing of IniName. The file holds groups under "[Group]"
 * headers, and each line in a group is a name and a value split by a tab. Init reads the file, Get
 * calls read what was loaded, Change calls edit it in memory, and Close writes it back. The tests
 * write a file, round-trip it through Close and Init, and compare the values.
 */
namespace CyriRen.Tests
{
    using System.IO;
    using System.Linq;
    using Xunit;

    [Collection("Engine")]
    public class SettingsTests : EngineDir
    {
        [Fact]
        public void SettingsAreReadFromTheIniFile()
        {
            Write(IniName, "[Key Map]\nGUI Click\tMouseLeft\nSystemExit\tF4\n\n[Graphics]\nResolution\t1024x768\n");

            // Init returns true when the file was read.
            Assert.True(SettingsFile.Init());

            Assert.Equal("1024x768", SettingsFile.GetSetting("Graphics", "Resolution"));
            // Settings in a group keep their order from the file, so index 1 is SystemExit.
            Assert.Equal(new[] { "GUI Click", "SystemExit" }, SettingsFile.GetSettingList("Key Map").Select(P => P.Name));
            Assert.Equal("F4", SettingsFile.GetSettingList("Key Map")[1].StringValue);
            // A missing name gives an empty string and a missing group gives an empty list, rather
            // than an error.
            Assert.Equal("", SettingsFile.GetSetting("Graphics", "Fullscreen"));
            Assert.Empty(SettingsFile.GetSettingList("Sound"));
        }

        [Fact]
        public void ChangedSettingsAreWrittenBackByClose()
        {
            Write(IniName, "[Key Map]\nGUI Click\tMouseLeft\n\n[Graphics]\nResolution\t800x600\n");
            SettingsFile.Init();

            SettingsFile.ChangeSetting("Graphics", "Resolution", "1280x1024");
            SettingsFile.ChangeSetting("Graphics", "Fullscreen", "yes");
            // ChangeSetting adds a name that is not there, and also a group that is not there, as
            // Sound shows.
            SettingsFile.ChangeSetting("Sound", "Volume", "7");
            // ChangeSettingList replaces the whole group, so GUI Click is gone after the round
            // trip.
            SettingsFile.ChangeSettingList("Key Map", new[] { "Fire", "Thrust" }, new[] { "Space", "W" });
            SettingsFile.Close();
            SettingsFile.Init();

            Assert.Equal("1280x1024", SettingsFile.GetSetting("Graphics", "Resolution"));
            Assert.Equal("yes", SettingsFile.GetSetting("Graphics", "Fullscreen"));
            Assert.Equal("7", SettingsFile.GetSetting("Sound", "Volume"));
            Assert.Equal(new[] { "Fire", "Thrust" }, SettingsFile.GetSettingList("Key Map").Select(P => P.Name));
            Assert.Equal("W", SettingsFile.GetSetting("Key Map", "Thrust"));
        }

        /// <summary>
        /// A group header with nothing under it at the end of the file is still a group: it can be
        /// read, changed and written back.
        /// </summary>
        [Fact]
        public void AnEmptyLastGroupIsKept()
        {
            Write(IniName, "[Graphics]\nResolution\t800x600\n\n[Package Folders]\n");
            SettingsFile.Init();

            // The empty group reads as an empty list, and it can take a new setting that survives
            // Close and Init.
            Assert.Empty(SettingsFile.GetSettingList("Package Folders"));
            SettingsFile.ChangeSetting("Package Folders", "Folder", "art");
            SettingsFile.Close();
            SettingsFile.Init();

            Assert.Equal("art", SettingsFile.GetSetting("Package Folders", "Folder"));
            Assert.Equal("800x600", SettingsFile.GetSetting("Graphics", "Resolution"));
        }
    }
}
