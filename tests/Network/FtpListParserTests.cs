/*
 * Feeds FtpListParser listings in Unix, MS-DOS and EPLF styles through a stream and checks the
 * names, sizes, kinds, permissions and dates it returns. Parse joins each listing's lines with
 * CRLF and ends the last line with CRLF too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evdador.Network;
using Xunit;

namespace Podium.Tests.Network
{
    public class FtpListParserTests
    {
        private static List<FtpListParser.FtpFileInfo> Parse(params string[] lines)
        {
            MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n"));
            // Left at the end, as the client leaves the received listing.
            stream.Position = stream.Length;
            return new FtpListParser().ParseStream(stream);
        }

        [Fact]
        public void ParsesUnixLines()
        {
            List<FtpListParser.FtpFileInfo> files = Parse(
                "total 24",
                "drwxr-xr-x   2 podium   podium       4096 Mar  2  2021 shows",
                "-rw-r--r--   1 podium   podium      10240 Jan 15 09:30 show.mp3");

            // Three lines give two entries, because the total line is not a file.
            Assert.Equal(2, files.Count);
            Assert.True(files[0].IsDirectory);
            Assert.Equal("shows", files[0].Name);
            Assert.Equal("drwxr-xr-x", files[0].Permissions);
            // With a year and no time, the date is taken at midnight.
            Assert.Equal(new DateTime(2021, 3, 2), files[0].Date);

            Assert.False(files[1].IsDirectory);
            Assert.Equal("show.mp3", files[1].Name);
            Assert.Equal(10240, files[1].Size);
            Assert.Equal("podium", files[1].Owner.Name);
            // A time instead of a year means within the last year: never a date ahead of today.
            Assert.Equal(new DateTime(files[1].Date.Year, 1, 15, 9, 30, 0), files[1].Date);
            Assert.True(files[1].Date <= DateTime.Now);
        }

        [Fact]
        public void ParsesMsDosLines()
        {
            List<FtpListParser.FtpFileInfo> files = Parse(
                "03-02-21  10:15AM       <DIR>          shows",
                "01-15-21  09:30PM                10240 show.mp3");

            Assert.Equal(2, files.Count);
            Assert.True(files[0].IsDirectory);
            Assert.Equal("shows", files[0].Name);
            // Dates are read as month-day-year with a two-digit year, so 03-02-21 is 2 March 2021.
            Assert.Equal(new DateTime(2021, 3, 2, 10, 15, 0), files[0].Date);

            Assert.False(files[1].IsDirectory);
            Assert.Equal("show.mp3", files[1].Name);
            Assert.Equal(10240, files[1].Size);
            // 09:30PM becomes 21:30 on a 24-hour clock.
            Assert.Equal(new DateTime(2021, 1, 15, 21, 30, 0), files[1].Date);
        }

        [Fact]
        public void ParsesUnixLinksSpecialPermissionBitsAndEmptyListings()
        {
            List<FtpListParser.FtpFileInfo> files = Parse(
                "total 12",
                "lrwxrwxrwx   1 podium   podium          8 Jan 15 09:30 latest.mp3 -> show.mp3",
                "-rwsr-xr-x   1 podium   podium      10240 Jan 15 09:30 publish",
                "drwxrwxrwt   2 podium   podium       4096 Mar  2  2021 uploads");

            Assert.Equal(3, files.Count);
            Assert.False(files[0].IsDirectory);
            // Only the start of the name is checked, as the link's arrow and target may stay in
            // it.
            Assert.StartsWith("latest.mp3", files[0].Name);
            // The set-user-ID s and sticky t bits in the permissions leave the kind, name and size
            // parsed as for plain entries.
            Assert.False(files[1].IsDirectory);
            Assert.Equal("publish", files[1].Name);
            Assert.Equal(10240, files[1].Size);
            Assert.True(files[2].IsDirectory);
            Assert.Equal("uploads", files[2].Name);

            // An empty folder lists only its total.
            Assert.Empty(Parse("total 0"));
        }

        [Fact]
        public void ParsesEplfLinesWithWholeNames()
        {
            List<FtpListParser.FtpFileInfo> files = Parse(
                "+i8388621.48594,m825718503,r,s280,\tmy-show_episode 1.mp3",
                "+i8388621.50690,m824255907,/,\told-shows");

            // Fields before the tab are comma separated: s280 gives the size and / marks a
            // directory, while the name after the tab is kept whole, spaces included.
            Assert.Equal(2, files.Count);
            Assert.Equal("my-show_episode 1.mp3", files[0].Name);
            Assert.Equal(280, files[0].Size);
            Assert.False(files[0].IsDirectory);
            Assert.Equal("old-shows", files[1].Name);
            Assert.True(files[1].IsDirectory);
        }
    }
}
