/*
 * Checks that each tile's GetXml returns a file's text and lets go of the file afterwards, and
 * checks the clock's hour conversions.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Tiles.Tests
{
    public class TileHelperTests
    {
        [Fact]
        public void WeatherFeedIsDecodedWithTheEncodingItDeclares()
        {
            string declared = Path.GetTempFileName();
            // The file is written in iso-8859-1 as its header declares, so the ü comes back intact
            // only where the declared encoding is used to read it.
            File.WriteAllText(declared, "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>\n<weather city=\"München\"/>", Encoding.GetEncoding("iso-8859-1"));
            Assert.Equal("<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>\n<weather city=\"München\"/>", Weather.GeneralHelper.GetXml(declared));
            // Opening the file with FileShare.None throws if GetXml still holds it open, so this
            // line passing shows the handle was released.
            new FileStream(declared, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            string plain = Path.GetTempFileName();
            File.WriteAllText(plain, "<weather>\n<current/>\n</weather>");
            Assert.Equal("<weather>\n<current/>\n</weather>", Weather.GeneralHelper.GetXml(plain));
            new FileStream(plain, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            // An empty path is expected to give an empty string instead of throwing.
            Assert.Equal("", Weather.GeneralHelper.GetXml(""));
        }

        [Fact]
        public void AlarmFetchReleasesTheDocumentItRead()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<alarm/>");
            Assert.Equal("<alarm/>", Alarm.GeneralHelper.GetXml(path));
            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            // An empty body fails after the reader is opened.
            File.WriteAllText(path, "");
            // Even after this failure, the file must be released, as the next line checks.
            Assert.Equal("", Alarm.GeneralHelper.GetXml(path));
            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void ClockShowsTheHourInTheChosenFormat()
        {
            Assert.Equal(12, Clock.TimeDate.Time.Hour("12", 0));
            Assert.Equal(12, Clock.TimeDate.Time.Hour("12", 12));
            // In 12-hour format, 15 becomes 3, while 0 and 12 both show as 12.
            Assert.Equal(3, Clock.TimeDate.Time.Hour("12", 15));
            Assert.Equal(15, Clock.TimeDate.Time.Hour("24", 15));
            Assert.Equal("AM", Clock.TimeDate.Time.TimeAP(11));
            Assert.Equal("PM", Clock.TimeDate.Time.TimeAP(12));
        }
    }
}
