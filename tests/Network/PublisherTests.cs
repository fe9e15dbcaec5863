/*
 * Runs the Publisher against the shared FTP server fixture, uploading random files from a per-test
 * temporary folder and checking what lands in the server's own folder. Each test builds a
 * PublishData that points at the fixture's port and credentials through Data. It then waits on
 * Publish or Check, which subscribe to the publisher's events and block on a ManualResetEventSlim
 * until the completion event fires or FtpClientTests.Timeout passes. The event handlers lock their
 * lists before adding, so additions made from another thread do not interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Evdador.Podium;
using Xunit;

namespace Podium.Tests.Network
{
    /// <summary>
    /// The FtpServerFixture reaches the constructor through this named collection, so the tests in
    /// it share one server.
    /// </summary>
    [Collection("FTP server")]
    public class PublisherTests : IDisposable
    {
        private readonly FtpServerFixture m_server;
        private readonly string m_localFolder;

        public PublisherTests(FtpServerFixture server)
        {
            m_server = server;
            // A GUID-named folder under the temp path keeps each test's files apart; Dispose
            // removes it with everything in it.
            m_localFolder = Path.Combine(Path.GetTempPath(), "podium-publish-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_localFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_localFolder, true);
        }

        private string LocalFile(string name, int length)
        {
            string path = Path.Combine(m_localFolder, name);
            byte[] content = new byte[length];
            // Seeding Random with the length makes the content repeatable: every file of 50000
            // bytes gets the same bytes.
            new Random(length).NextBytes(content);
            File.WriteAllBytes(path, content);
            return path;
        }

        private PublishData Data(string destination)
        {
            PublishData data = new PublishData();
            // The server is reached on loopback, at whatever port the fixture reports.
            data.ServerAddress = "127.0.0.1";
            data.ServerPort = m_server.Port;
            data.Username = FtpServerFixture.User;
            data.Password = FtpServerFixture.Password;
            data.PublishDestination = destination;
            return data;
        }

        private PublishCompleteEventArgs Publish(PublishData data, List<string> published, List<float> progress, out bool started)
        {
            Publisher publisher = new Publisher(data);
            // BeginPublish returns before the work is done; the PublishComplete handler sets this
            // event, and the wait below blocks on it.
            ManualResetEventSlim done = new ManualResetEventSlim();
            PublishCompleteEventArgs result = null;
            bool wasStarted = false;
            publisher.PublishStarted += (s, e) => wasStarted = true;
            publisher.FilePublished += (s, e) => { lock (published) published.Add(e.Filepath); };
            publisher.PublishProgressChanged += (s, e) => { lock (progress) progress.Add(e.Percent); };
            publisher.PublishComplete += (s, e) => { result = e; done.Set(); };
            publisher.BeginPublish();
            // A timeout fails the test here rather than letting a null result reach the caller.
            Assert.True(done.Wait(FtpClientTests.Timeout), "publish did not finish");
            // The flag is copied out only after completion, because an out parameter cannot be
            // captured by the lambdas above.
            started = wasStarted;
            return result;
        }

        [Fact]
        public void BeginPublishUploadsTheListIntoNewRemoteFolders()
        {
            PublishData data = Data("/pods/ep1");
            string show = LocalFile("show.mp3", 50000);
            string rss = LocalFile("rss.xml", 700);
            string cover = LocalFile("cover.png", 3000);
            data.AddUpload(show);
            data.AddUpload(rss);
            // The second argument puts cover.png in a subfolder, which the server path
            // pods/ep1/images/cover.png confirms below.
            data.AddUpload(cover, "images");
            List<string> published = new List<string>();
            List<float> progress = new List<float>();

            bool started;
            PublishCompleteEventArgs result = Publish(data, published, progress, out started);

            Assert.True(result.Success, result.Message);
            Assert.True(started);
            // FilePublished must fire in the order the files were queued.
            Assert.Equal(new[] { show, rss, cover }, published);
            // The last progress report must be 100 to within three decimal places.
            Assert.Equal(100f, progress[progress.Count - 1], 3);
            Assert.Equal(File.ReadAllBytes(show), File.ReadAllBytes(m_server.Local("pods/ep1/show.mp3")));
            Assert.Equal(File.ReadAllBytes(rss), File.ReadAllBytes(m_server.Local("pods/ep1/rss.xml")));
            Assert.Equal(File.ReadAllBytes(cover), File.ReadAllBytes(m_server.Local("pods/ep1/images/cover.png")));
        }

        [Fact]
        public void BeginPublishFailsWhenAQueuedFileWasDeleted()
        {
            PublishData data = Data("/pods/gone");
            string show = LocalFile("show.mp3", 5000);
            data.AddUpload(show);
            // Deleting after queueing leaves the path in the list with nothing on disk, so the
            // publish must fail before any FilePublished event.
            File.Delete(show);
            List<string> published = new List<string>();

            bool started;
            PublishCompleteEventArgs result = Publish(data, published, new List<float>(), out started);

            Assert.False(result.Success);
            Assert.Empty(published);
        }

        [Fact]
        public void CheckPodcastFileReportsAnUploadedFile()
        {
            PublishData data = Data("/checked");
            data.AddUpload(LocalFile("episode.mp3", 12345));
            bool started;
            // Uploading first gives the check a real 12345-byte file to find.
            Assert.True(Publish(data, new List<string>(), new List<float>(), out started).Success);

            PodcastCheckEventArgs found = Check(data, "/checked/episode.mp3");
            Assert.True(found.Success, found.Message);
            Assert.True(found.Exists);
            Assert.Equal(12345, found.Size);

            // A missing file is still a successful check, with Exists false.
            PodcastCheckEventArgs missing = Check(data, "/checked/other.mp3");
            Assert.True(missing.Success, missing.Message);
            Assert.False(missing.Exists);
        }

        /// <summary>
        /// Uses the same wait pattern as Publish, but waits on PodcastChecked after calling
        /// CheckPodcastFile.
        /// </summary>
        private static PodcastCheckEventArgs Check(PublishData data, string path)
        {
            Publisher publisher = new Publisher(data);
            ManualResetEventSlim done = new ManualResetEventSlim();
            PodcastCheckEventArgs result = null;
            publisher.PodcastChecked += (s, e) => { result = e; done.Set(); };
            publisher.CheckPodcastFile(path);
            Assert.True(done.Wait(FtpClientTests.Timeout), "check did not finish");
            return result;
        }
    }
}
