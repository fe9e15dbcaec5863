/*
 * Turns the text of an FTP directory listing, held in a memory stream, into a list of file
 * entries. GetListFormat skips header lines and tests the first remaining line against the BinLS,
 * MSDOS and EPLF patterns in that order. ParseStream then hands the stream to the matching parser,
 * which rewinds it, applies the same pattern to every line and builds an FtpFileInfo from each
 * match. Permissions live in three PermissionInfo objects and can be read or set as a /bin/ls
 * string or a three-digit chmod value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Evdador.Network
{
    public class FtpListParser
    {
        /// <summary>
        /// GetListFormat here returns only Blank, Unsupported, BinLS, MSDOS or EPLF; ParseStream
        /// answers Blank with an empty list and throws for Unsupported.
        /// </summary>
        public enum ListFormat
        {
            Unsupported,
            Blank,
            BinLS,
            MSDOS,
            MS_FTP,
            NT_FTP,
            VMS,
            WFTPD,
            NetPresenz,
            NetWare,
            EPLF
        }

        /// <summary>
        /// The three PermissionInfo objects are made once in the constructor and afterwards only
        /// mutated, so references taken from Owner, Group or Other stay current after Permissions
        /// is set.
        /// </summary>
        public class FtpFileInfo
        {
            private bool m_isDirectory;
            private int m_links;
            private long m_size;
            private DateTime m_date;
            private string m_name;

            private PermissionInfo m_ownerPermissions;
            private PermissionInfo m_groupPermissions;
            private PermissionInfo m_otherPermissions;

            public bool IsDirectory { get { return m_isDirectory; } set { m_isDirectory = value; } }
            public int Links { get { return m_links; } set { m_links = value; } }
            public PermissionInfo Owner { get { return m_ownerPermissions; } }
            public PermissionInfo Group { get { return m_groupPermissions; } }
            public PermissionInfo Other { get { return m_otherPermissions; } }
            /// <summary>
            /// Returns a permissions string (e.g., -rwxrwxrwx).  When setting a permission string, you can also use a 'chmod' format,
            /// for example -rwxrwxrwx could be set with 777.
            /// </summary>
            public string Permissions { get { return GetPermissions(); } set { SetPermissions(value); } }
            public long Size { get { return m_size; } set { m_size = value; } }
            public DateTime Date { get { return m_date; } set { m_date = value; } }
            public string Name { get { return m_name; } set { m_name = value; } }

            public FtpFileInfo()
            {
                m_isDirectory = false;
                m_links = 0;
                m_size = 0;
                m_date = new DateTime();
                m_name = "";
                m_ownerPermissions = new PermissionInfo();
                m_groupPermissions = new PermissionInfo();
                m_otherPermissions = new PermissionInfo();
            }

            /// <summary>
            /// Rebuilds ten characters from the directory flag and the three triples, e.g. a
            /// directory with rwx, r-x and r-- gives drwxr-xr--. Only 'd' is kept from a set
            /// string, so lrwxrwxrwx reads back as -rwxrwxrwx.
            /// </summary>
            private string GetPermissions()
            {
                return (this.m_isDirectory ? "d" : "-") +
                       this.Owner.ToString() + this.Group.ToString() + this.Other.ToString();
            }

            /// <summary>
            /// Chooses the format by length alone: three characters are chmod digits, ten are
            /// /bin/ls flags, any other length throws. For 754 the digits 7, 5 and 4 give rwx, r-x
            /// and r--; a non-digit makes Int32.Parse throw FormatException.
            /// </summary>
            private void SetPermissions(string permissions)
            {
                if (permissions == null)
                    throw new ArgumentNullException("permissions");

                switch (permissions.Length)
                {
                    case 3:
                        SetPermissions(ref m_ownerPermissions, Int32.Parse(permissions.Substring(0, 1)));
                        SetPermissions(ref m_groupPermissions, Int32.Parse(permissions.Substring(1, 1)));
                        SetPermissions(ref m_otherPermissions, Int32.Parse(permissions.Substring(2, 1)));
                        break;
                    case 10:
                        // Only a leading 'd' changes the flag; any other first character leaves
                        // IsDirectory as it was.
                        if (permissions.StartsWith("d"))
                            m_isDirectory = true;
                        SetPermissions(ref m_ownerPermissions, permissions.Substring(1, 3));
                        SetPermissions(ref m_groupPermissions, permissions.Substring(4, 3));
                        SetPermissions(ref m_otherPermissions, permissions.Substring(7, 3));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("permissions", permissions, @"'permissions' must be in /bin/ls (e.g., drw-rw-r-x) or chmod (e.g., 644) format.");
                }
            }

            /// <summary>
            /// Each position is compared with one letter and anything else counts as off, so rws
            /// gives read and write but not execute.
            /// </summary>
            private void SetPermissions(ref PermissionInfo permissionObject, string permissions)
            {
                if (permissions == null)
                    throw new ArgumentNullException("permissions");
                if (permissions.Length != 3)
                    throw new ArgumentOutOfRangeException("permissions", permissions, @"'permissions' must be 3 characters long, e.g., r-x");

                permissionObject.Read = permissions[0] == 'r';
                permissionObject.Write = permissions[1] == 'w';
                permissionObject.Execute = permissions[2] == 'x';
            }

            /// <summary>
            /// Tests the chmod bits 4, 2 and 1, e.g. 6 gives read and write without execute.
            /// </summary>
            private void SetPermissions(ref PermissionInfo permissionObject, int permissions)
            {
                permissionObject.Read = (permissions & 4) != 0;
                permissionObject.Write = (permissions & 2) != 0;
                permissionObject.Execute = (permissions & 1) != 0;
            }

            public class PermissionInfo
            {
                private string m_name;
                private bool m_read;
                private bool m_write;
                private bool m_execute;

                public string Name { get { return m_name; } set { m_name = value; } }
                public bool Read { get { return m_read; } set { m_read = value; } }
                public bool Write { get { return m_write; } set { m_write = value; } }
                public bool Execute { get { return m_execute; } set { m_execute = value; } }

                public override string ToString()
                {
                    return (m_read ? "r" : "-") + (m_write ? "w" : "-") + (m_execute ? "x" : "-");
                }
            }
        }

        /// <summary>
        /// The patterns carry no anchors, so Match finds the first place in a line where they fit,
        /// and most groups use * and may capture nothing. Filename groups use the
        /// FilenameComponents set, so a name is captured only up to its first character outside it,
        /// such as '#' or '@'.
        /// </summary>
        public struct ListFormatRegExStrings
        {
            public const string FilenameComponents = @"a-zA-Z0-9 \-\._\&\%\(\)\!\+\',";
            /// <summary>
            /// For -rw-r--r-- 1 owner staff 4096 Jan 05 23:11 notes.txt the groups are access
            /// -rw-r--r--, links 1, owner, group staff, size 4096, month Jan, day 05, timeOrYear
            /// 23:11 and filename notes.txt; timeOrYear also takes a four-digit year.
            /// </summary>
            public const string BinLS = @"(?<access>[dlrwxsStT\-]{10})(?:\s*)(?<links>\d*)(?:\s*)(?<owner>\w*)(?:\s*)(?<group>(\w*)?)(?:\s*)(?<size>\d*)(?:\s*)(?<month>\w*)\s*(?<day>\d*)\s*(?<timeOrYear>\d\d(:)?\d\d)(?:\s*)(?<filename>[a-zA-Z0-9 \-\._\&\%\(\)\!\+\',]*)";
            /// <summary>
            /// dirmark is a run of the characters &lt;, D, I, R and &gt;, and ParseMSDOS counts a
            /// directory only when it is exactly &lt;DIR&gt;. On a file line the size group keeps
            /// its trailing space, e.g. 1024 and a space, which Int64.Parse accepts.
            /// </summary>
            public const string MSDOS = @"(?<date>[0-9/\-]*)(?:\s*)(?<time>\d\d:\d\d\w{2})(?:\s*)(?<dirmark>([<DIR>]*)?)(?:\s*)(?<size>(([0-9]*)\s)?)(?:\s*)(?<filename>[a-zA-Z0-9 \-\._\&\%\(\)\!\+\',]*)";

            /// <summary>
            /// MS_FTP, NT_FTP and WFTPD are the BinLS pattern with the access set narrowed to d, r,
            /// w, x and -.
            /// </summary>
            public const string MS_FTP = @"(?<access>[drwx\-]{10})(?:\s*)(?<links>\d*)(?:\s*)(?<owner>\w*)(?:\s*)(?<group>(\w*)?)(?:\s*)(?<size>\d*)(?:\s*)(?<month>\w*)\s*(?<day>\d*)\s*(?<timeOrYear>\d\d(:)?\d\d)(?:\s*)(?<filename>[a-zA-Z0-9 \-\._\&\%\(\)\!\+\',]*)";
            public const string NT_FTP = @"(?<access>[drwx\-]{10})(?:\s*)(?<links>\d*)(?:\s*)(?<owner>\w*)(?:\s*)(?<group>(\w*)?)(?:\s*)(?<size>\d*)(?:\s*)(?<month>\w*)\s*(?<day>\d*)\s*(?<timeOrYear>\d\d(:)?\d\d)(?:\s*)(?<filename>[a-zA-Z0-9 \-\._\&\%\(\)\!\+\',]*)";
            public const string VMS = @"UNSUPPORTED";
            public const string WFTPD = @"(?<access>[drwx\-]{10})(?:\s*)(?<links>\d*)(?:\s*)(?<owner>\w*)(?:\s*)(?<group>(\w*)?)(?:\s*)(?<size>\d*)(?:\s*)(?<month>\w*)\s*(?<day>\d*)\s*(?<timeOrYear>\d\d(:)?\d\d)(?:\s*)(?<filename>[a-zA-Z0-9 \-\._\&\%\(\)\!\+\',]*)";
            public const string NetPresenz = @"UNSUPPORTED";
            public const string NetWare = @"UNSUPPORTED";
            /// <summary>
            /// Needs a leading '+', a run of facts, a tab and a non-empty name. Only the first
            /// fact's letter is checked, since [\S^,] also swallows the commas and later facts: for
            /// +/,m60,s512,\tpub group 1 holds /,m60,s512, and the filename is pub.
            /// </summary>
            public const string EPLF = @"\+(([rsmiup/][\S^,]{0,}(?:,)?){0,})\t(?<filename>[a-zA-Z0-9 \-\._\&\%\(\)\!\+\',]{1,})";
        }

        /// <summary>
        /// Rewinds the stream and reads lines as ASCII; blank lines and lines starting with total,
        /// DISK$ or Directory DISK$ are skipped, and the first line after them alone decides the
        /// format. The reader is not disposed, since disposing a StreamReader closes the stream the
        /// parsers read again.
        /// </summary>
        protected FtpListParser.ListFormat GetListFormat(MemoryStream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            // We may have left 'stream' at a dirty position
            // (in this case, at the end) so rewind it...
            stream.Position = 0;

            StreamReader streamReader = new StreamReader(stream, Encoding.ASCII);
            string currentLine = streamReader.ReadLine();
            Regex regex = null;
            Match match = null;
            bool allEmpty = true;
            while (currentLine != null && (currentLine.Length == 0 ||
                                           currentLine.StartsWith("total", false, null) ||
                                           currentLine.StartsWith("DISK$") ||
                                           currentLine.StartsWith("Directory DISK$")))
            {
                // allEmpty stays true only while every skipped line is empty; any header text
                // clears it.
                if (currentLine.Length > 0)
                    allEmpty = false;
                currentLine = streamReader.ReadLine();
            }
            if (currentLine != null)
            {
                // Begin with BinLS and work our way down...
                regex = new Regex(ListFormatRegExStrings.BinLS);
                match = regex.Match(currentLine);
                if (match.Success == true)
                    return FtpListParser.ListFormat.BinLS;

                regex = new Regex(ListFormatRegExStrings.MSDOS);
                match = regex.Match(currentLine);
                if (match.Success == true)
                    return FtpListParser.ListFormat.MSDOS;

                regex = new Regex(ListFormatRegExStrings.EPLF);
                match = regex.Match(currentLine);
                if (match.Success == true)
                    return FtpListParser.ListFormat.EPLF;
            }

            // Reached also when the line matched no pattern, which is Blank when every skipped
            // line was empty; an empty listing or a listing of only headers is Blank too.
            if (allEmpty == true || currentLine == null)
                return FtpListParser.ListFormat.Blank;
            // Reached only when a non-empty header was skipped before the unmatched line, e.g.
            // total 8 then garbage; garbage alone comes back Blank.
            return FtpListParser.ListFormat.Unsupported;
        }

        /// <summary>
        /// The stream is read twice, once to detect and once to parse, which works because each
        /// step sets Position back to 0. An Unsupported listing throws a plain Exception.
        /// </summary>
        public List<FtpListParser.FtpFileInfo> ParseStream(MemoryStream stream)
        {
            FtpListParser.ListFormat format = GetListFormat(stream);

            switch (format)
            {
                case FtpListParser.ListFormat.BinLS:
                    return ParseBinLS(stream);
                case FtpListParser.ListFormat.MSDOS:
                    return ParseMSDOS(stream);
                case FtpListParser.ListFormat.EPLF:
                    return ParseEPLF(stream);
                case FtpListParser.ListFormat.Blank:
                    // Be nice and simply supply a zero-length list...
                    return new List<FtpFileInfo>();
                case FtpListParser.ListFormat.Unsupported:
                default:
                    throw new Exception("List format is unsupported!");
            }
        }

        /// <summary>
        /// Each matched line becomes one entry and unmatched lines such as total 8 are skipped. A
        /// matched line whose day, size or links group is empty makes the Parse calls throw
        /// FormatException, ending the whole parse.
        /// </summary>
        private List<FtpFileInfo> ParseBinLS(MemoryStream stream)
        {
            // Make certain that we're using a fresh stream...
            stream.Position = 0;

            StreamReader streamReader = new StreamReader(stream, Encoding.ASCII);
            string currentLine = null;
            Regex regex = new Regex(ListFormatRegExStrings.BinLS);
            List<FtpFileInfo> fileList = new List<FtpFileInfo>();
            while ((currentLine = streamReader.ReadLine()) != null)
            {
                Match match = regex.Match(currentLine);
                if (match.Success == true)
                {
                    FtpFileInfo fileInfo = new FtpFileInfo();
                    string access = match.Groups["access"].Value;
                    string month = match.Groups["month"].Value;
                    int day = int.Parse(match.Groups["day"].Value);
                    string yearOrTime = match.Groups["timeOrYear"].Value;
                    bool isTime = yearOrTime.Contains(":");
                    // Weird but functioning hack to get a date that is works...
                    // List time formats seem to come in two formats -- either
                    //  YEAR (e.g., 1999) or TIME (e.g., 23:11); we'll have to
                    // convert from TIME to YEAR for DateTime to be able to put the year in there...
                    string dateString = (isTime == true ? yearOrTime + ":00 " : "") +
                        day + @"/" + month + (isTime == true ? "" : @"/" + yearOrTime);
                    // With a time the string looks like 23:11:00 5/Jan, with no year, so
                    // DateTime.Parse fills in the current year; with a year it looks like
                    // 5/Jan/1999.
                    DateTime date = DateTime.Parse(dateString, CultureInfo.InvariantCulture);
                    if (isTime == true)
                    {
                        // If time being shown, we're looking at a file that is within one calendar 
                        // year from today... Also truncate the seconds to :00 to aid in comparing time stamps
                        int year = DateTime.Now.Year;
                        // A time-only entry placed in the current year can land in the future; it
                        // moves to the previous year when its month is later than today's, or the
                        // same month with a later day. A later hour on today's date keeps the
                        // current year.
                        if (date > DateTime.Now)
                        {
                            // It's possible to have a date read that is an hour in the future. This
                            // isn't suitable, so we fudge it at one calendar year before...
                            if (date.Month > DateTime.Now.Month)
                                // Year in future by month; one year minus it is.
                                year = DateTime.Now.Year - 1;
                            else if (date.Month == DateTime.Now.Month &&
                                     date.Day > DateTime.Now.Day)
                                // Same month; year in future by the day, so year - 1...
                                year = DateTime.Now.Year - 1;
                        }
                        // Rebuilt with the chosen year and parsed again; without an adjustment
                        // this gives the same value as the first parse.
                        dateString = yearOrTime + ":00 " + day + @"/" + month + @"/" + year;
                        date = DateTime.Parse(dateString, CultureInfo.InvariantCulture);
                    }
                    fileInfo.Date = date;
                    // access is always ten characters, so this takes the /bin/ls branch of
                    // SetPermissions.
                    fileInfo.Permissions = access;
                    fileInfo.Size = Int64.Parse(match.Groups["size"].Value);
                    fileInfo.Name = match.Groups["filename"].Value;
                    fileInfo.Links = int.Parse(match.Groups["links"].Value);
                    fileInfo.Owner.Name = match.Groups["owner"].Value;
                    fileList.Add(fileInfo);
                }
            }
            return fileList;
        }

        /// <summary>
        /// Each matched line becomes one entry; unmatched lines are skipped.
        /// </summary>
        private List<FtpFileInfo> ParseMSDOS(MemoryStream stream)
        {
            // Make certain that we're using a fresh stream...
            stream.Position = 0;

            StreamReader streamReader = new StreamReader(stream, Encoding.ASCII);
            string currentLine = null;
            Regex regex = new Regex(ListFormatRegExStrings.MSDOS);
            List<FtpFileInfo> fileList = new List<FtpFileInfo>();
            while ((currentLine = streamReader.ReadLine()) != null)
            {
                Match match = regex.Match(currentLine);
                if (match.Success == true)
                {
                    FtpFileInfo fileInfo = new FtpFileInfo();
                    string date = match.Groups["date"].Value;
                    string time = match.Groups["time"].Value;
                    // Convert hyphen to a slash...
                    string reDated = date.Replace("-", "/");
                    // A date in the form MM-DD-YY becomes MM/DD/YY followed by the time, e.g.
                    // 03:45PM, which en-US rules read month first.
                    string reTimed = reDated + " " + time;
                    DateTime fileDate;
                    CultureInfo usCulture = CultureInfo.GetCultureInfoByIetfLanguageTag("en-us");
                    // When parsing fails TryParse sets fileDate to DateTime.MinValue, and the
                    // entry is still added with that date.
                    DateTime.TryParse(
                        reTimed,
                        usCulture,
                        DateTimeStyles.AllowWhiteSpaces,
                        out fileDate);
                    fileInfo.Date = fileDate;
                    fileInfo.IsDirectory = match.Groups["dirmark"].Value.Equals("<DIR>");
                    string size = match.Groups["size"].Value;
                    string filename = match.Groups["filename"].Value;
                    // If it is a directory, the name can appear in two groups; directories may be indicated
                    // by an empty filename string and a non-empty size... therefore, if it is a directory
                    // and filename is empty, the size group holds the name of the directory...
                    if (fileInfo.IsDirectory == true &&
                        String.IsNullOrEmpty(filename) == true)
                        fileInfo.Name = size;
                    else
                    {
                        // An empty size group gives 0; otherwise the digits, with their trailing
                        // space, are parsed.
                        fileInfo.Size = (size.Length > 0 ?
                            Int64.Parse(size) :
                            0);
                        fileInfo.Name = filename;
                    }
                    fileList.Add(fileInfo);
                }
            }

            return fileList;
        }

        /// <summary>
        /// Each matched line becomes one entry named by the filename group; the fact run in group 1
        /// is split on commas and each piece is read by its first character.
        /// </summary>
        private List<FtpFileInfo> ParseEPLF(MemoryStream stream)
        {
            // Make certain that we're using a fresh stream...
            stream.Position = 0;

            StreamReader streamReader = new StreamReader(stream, Encoding.ASCII);
            string currentLine = null;
            Regex regex = new Regex(ListFormatRegExStrings.EPLF);
            List<FtpFileInfo> fileList = new List<FtpFileInfo>();
            while ((currentLine = streamReader.ReadLine()) != null)
            {
                Match match = regex.Match(currentLine);
                if (match.Success == true)
                {
                    FtpFileInfo fileInfo = new FtpFileInfo();

                    Group name = match.Groups["filename"];
                    Group fileFacts = match.Groups[1];

                    // fileFacts != name compares Group objects by reference, not text. Empty
                    // pieces from a trailing comma are skipped just below.
                    if (fileFacts != null && fileFacts.Length > 0 && fileFacts != name)
                    {
                        string[] facts = fileFacts.Value.Split(',');
                        foreach (string fact in facts)
                        {
                            if (fact.Length == 0)
                                continue;

                            switch (fact[0])
                            {
                                case '/':   // Directory
                                    fileInfo.IsDirectory = true;
                                    break;

                                // Facts starting with r or t, and letters with no case here such
                                // as i, leave the entry unchanged.
                                case 'r':   // 'r' indicates the file can be retrieved
                                case 't':
                                    // ignored
                                    break;

                                // s512 gives Size 512; a bare s gives 0.
                                case 's':   // 's' followed by the file size in octets
                                    string sizeString = fact.Substring(1);
                                    fileInfo.Size = sizeString.Length > 0 ? Int64.Parse(sizeString) : 0;
                                    break;

                                case 'm': // 'm' followed by a UNIX time value (seconds since 1970)
                                    string m = fact.Substring(1);
                                    // The seconds become ticks added to the start of 1970 built by
                                    // new DateTime(1970, 1, 1); m60 adds 600,000,000 ticks, one
                                    // minute. The result has DateTimeKind.Unspecified.
                                    long ticks = (m.Length > 0 ? Int64.Parse(m) * TimeSpan.TicksPerSecond : 0) + new DateTime(1970, 1, 1).Ticks;
                                    fileInfo.Date = new DateTime(ticks);
                                    break;

                                case 'u': //'u' followed by a subfield indicating access information
                                    // up644 sets Permissions to 644, read as chmod rw-r--r--. A
                                    // fact that is only u has no second character, so fact[1]
                                    // throws IndexOutOfRangeException; up alone passes an empty
                                    // string, which SetPermissions rejects.
                                    switch (fact[1])
                                    {
                                        case 'p': //  'up' followed by the permissions in chmod format
                                            fileInfo.Permissions = fact.Substring(2);
                                            break;
                                    }
                                    break;
                            }
                        }
                    }

                    fileInfo.Name = name.Value;

                    fileList.Add(fileInfo);
                }
            }

            return fileList;
        }
    }
}
