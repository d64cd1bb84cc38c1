/*
 * Checks that settings written by IniFile come back through IniFileReader, and that a notification
 * lands in the notifications folder under AppData.
 */
using System.IO;
using MetroSidebarData.Ini;
using MetroSidebarTile;
using Microsoft.Win32;
using Xunit;

namespace Tiles.Tests
{
    public class TileSettingsTests
    {
        [Fact]
        public void SavedSettingsAreReadBackFromTheMetroSidebarSection()
        {
            string path = Path.GetTempFileName();
            IniFile file = new IniFile();
            file["MetroSidebar"]["timeFormat"] = "12";
            file["MetroSidebar"]["url"] = "http://a/?b=c";
            file["Other"]["colon"] = "1";
            file.Save(path);

            // Case-insensitive names let "TIMEFORMAT" find the key saved as "timeFormat".
            IniFileSettings.CaseSensitive = false;
            IniFileReader reader = new IniFileReader(path);
            reader.GotoSection("MetroSidebar");
            // The reader only moves forward, so keys are asked for in the order they were written.
            Assert.Equal("12", reader.GotoValue("TIMEFORMAT").Value);
            // Only the first '=' splits key from value, so the '=' inside the URL stays in the
            // value.
            Assert.Equal("http://a/?b=c", reader.GotoValue("url").Value);
            // Reading on hits the [Other] header, which ends the section, so a key from another
            // section gives null.
            Assert.Null(reader.GotoValue("colon"));
            reader.Close();

            Assert.Throws<FileNotFoundException>(() => new IniFileReader(path + ".missing"));
        }

        [Fact]
        public void NotificationIsWrittenIntoTheNotificationsFolder()
        {
            string appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Points the current user's AppData shell folder at a fresh temporary folder, so the
            // notification file is looked for there.
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders").SetValue("AppData", appData);

            Notification.Show("Wake up", "Alarm");

            string[] files = Directory.GetFiles(Path.Combine(appData, "MetroSidebar", "Notifications"), "*.notif");
            Assert.Single(files);
            // The file is expected to hold a [Notification] section with the title and text, one
            // per line.
            Assert.Equal("[Notification]\ntitle=Alarm\ntext=Wake up", File.ReadAllText(files[0]));
        }
    }
}
