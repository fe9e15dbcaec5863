/*
 * Round-trips a podcast project through XML and through an RSS feed, and exports its cover image,
 * working in a per-instance temporary folder. Helpers build the inputs: a synthetic WAV tone on
 * disk, a PNG-backed image, and chapters whose script lines alternate between two actors. Save and
 * Load pass a Podcast through an in-memory XmlTextWriter and XmlTextReader. Audio is added to a
 * chapter's first sound and exported before the project is saved; on the loaded side,
 * ImportAllSoundData reads it back before tracks, durations and highlights are compared. xUnit
 * creates a new instance per test, so each test gets its own folder, which Dispose removes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using Evdador.DirectShow;
using Evdador.Xml.Podcasting;
using Evdador.Xml.Rss;
using Xunit;

namespace Podium.Tests.Xml
{
    public class PodcastTests : IDisposable
    {
        /// <summary>
        /// A GUID in N format (32 hex digits, no dashes) makes the folder unique per instance, so
        /// tests never share files; the constructor creates it and Dispose deletes it.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "xmltests-" + System.Guid.NewGuid().ToString("N"));

        public PodcastTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            // Deletes recursively; an IOException is swallowed so cleanup never fails a test that
            // already passed, though the folder may then be left behind.
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        /// <summary>Half a second of a 440 Hz tone, 44.1 kHz 16-bit stereo.</summary>
        static void WriteWav(string path, double seconds)
        {
            const int rate = 44100;
            // Frames are truncated to whole samples: 0.5 seconds gives 22050 frames.
            int frames = (int)(rate * seconds);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // Writes the canonical 44-byte PCM WAV header. The RIFF size counts everything
                // after its own 8 bytes, which is 36 header bytes plus the data, so 0.5 seconds
                // gives 36 + 22050 × 4 = 88236.
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + frames * 4); w.Write(Encoding.ASCII.GetBytes("WAVE"));
                // The fmt chunk is 16 bytes long, with format 1 (PCM) and 2 channels.
                w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)2);
                // The byte rate is 44100 × 4 = 176400 and the block align is 4, because each frame
                // holds two 16-bit samples.
                w.Write(rate); w.Write(rate * 4); w.Write((short)4); w.Write((short)16);
                // The data chunk size is frames × 4, which is 88200 bytes for half a second.
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(frames * 4);
                for (int i = 0; i < frames; i++)
                {
                    // A 440 Hz sine at amplitude 8000 stays well inside the 16-bit range of
                    // ±32767; the same sample is written to left and right.
                    short s = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate));
                    w.Write(s); w.Write(s);
                }
            }
        }

        /// <summary>
        /// Returns a solid image decoded from PNG bytes, so its format is PNG rather than a plain
        /// in-memory bitmap; the Bitmap is disposed once it has been encoded.
        /// </summary>
        static Image PngImage(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
                // The stream is not disposed, because GDI+ needs the source stream to stay open
                // for the life of an image made by Image.FromStream.
                MemoryStream stream = new MemoryStream();
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return Image.FromStream(stream);
            }
        }

        static Chapter NewChapter(string name, params string[] lines)
        {
            Chapter chapter = new Chapter();
            chapter.Name = name;
            chapter.Media = new Media(true);
            Script script = chapter.Script;
            script.Actors = new Script.ScriptActorCollection();
            script.Lines = new Script.ScriptLineCollection();
            script.FontSize = 12;
            Script.ScriptActor host = new Script.ScriptActor("Host");
            Script.ScriptActor guest = new Script.ScriptActor("Guest");
            script.Actors.Add(host);
            script.Actors.Add(guest);
            for (int i = 0; i < lines.Length; i++)
                script.Lines.Add(new Script.ScriptLine(lines[i], i % 2 == 0 ? host : guest));
            return chapter;
        }

        /// <summary>
        /// Serializes the podcast as indented XML into a string. Flush comes before ToString so
        /// that any output still buffered in the writer is included, which matters where whole
        /// documents are compared as strings.
        /// </summary>
        static string Save(Podcast podcast)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.Formatting = Formatting.Indented;
            podcast.Save(writer);
            writer.Flush();
            return text.ToString();
        }

        /// <summary>
        /// Parses the given XML text into a fresh Podcast, so nothing is shared with the instance
        /// that was saved.
        /// </summary>
        static Podcast Load(string xml)
        {
            Podcast podcast = new Podcast();
            podcast.Load(new XmlTextReader(new StringReader(xml)));
            return podcast;
        }

        /// <summary>
        /// Takes the first sound of the chapter's track 0; the tests add audio to this sound and
        /// rely on chapters from NewChapter already having it.
        /// </summary>
        static Sound FirstSound(Chapter chapter)
        {
            return chapter.Media.GetTrack(0).SoundList[0];
        }

        [Fact]
        public void PodcastSavedToXmlLoadsBackEqualWithItsSoundsRestoredAsFiles()
        {
            // This half-second tone is the single take whose duration is compared after the round
            // trip.
            string wav = Path.Combine(m_folder, "take.wav");
            WriteWav(wav, 0.5);

            Podcast podcast = new Podcast();
            podcast.Title = "Weekly Show";
            podcast.Author = "Sam";
            podcast.Description = "Talk about things";
            podcast.Image = PngImage(16, 8);

            Episode first = new Episode();
            first.Title = "One";
            first.Author = "Sam";
            first.Description = "First episode";
            // A bare 4×4 bitmap, not PNG-decoded like the podcast image; both images' sizes are
            // checked after loading.
            first.Image = new Bitmap(4, 4);
            first.SoundEnclosureURL = "http://127.0.0.1/show/one.mp3";
            first.SoundEnclosureLength = 4321;
            first.PodcastFilename = "one.mp3";
            first.IsPublished = true;
            first.PublishedDate = new DateTime(2007, 3, 14, 9, 30, 0);
            // A non-default chapter selection, asserted later to survive the round trip.
            first.lastChapterSelected = 1;
            Chapter intro = NewChapter("Intro", "Hello and welcome.", "Thanks for having me.");
            Sound take = FirstSound(intro);
            // The take starts at offset 0 on the sound's timeline; the volume and one highlight
            // are set beside it so their values can be matched after loading.
            take.TimelineData.TrackList.Add(wav, 0, FileType.WavAudioWithWaveform);
            take.TimelineData.MasterVolume = 80;
            Highlight highlight = new Highlight();
            highlight.StartTime = 1000000;
            highlight.EndTime = 3000000;
            highlight.ColorIndex = 2;
            take.TimelineData.HighlightList.Highlights.Add(highlight);
            // The sounds are exported before the chapter is added and the project is saved; the
            // later checks on the restored sound depend on this step having run.
            intro.Media.ExportSounds(m_folder, "Episode1-Chapter1", FileType.WavAudioWithWaveform, false, false);
            first.AddChapter(intro);
            first.AddChapter(NewChapter("Outro", "Goodbye."));

            Episode second = new Episode();
            second.Title = "Two";
            // Publish and IsPublished are set on different episodes, the first marked as published
            // and the second excluded from publishing, and each is checked on its own after
            // loading.
            second.Publish = false;
            second.AddChapter(NewChapter("Only"));

            podcast.Episodes.Add(first);
            podcast.Episodes.Add(second);

            string saved = Save(podcast);
            // Save followed by Load gives a separate object graph, so every assertion below checks
            // data that went through the XML.
            Podcast loaded = Load(saved);

            Assert.Equal("Weekly Show", loaded.Title);
            Assert.Equal("Sam", loaded.Author);
            Assert.Equal("Talk about things", loaded.Description);
            Assert.Equal(new Size(16, 8), loaded.Image.Size);
            Assert.Equal(2, loaded.Episodes.Count);

            Episode one = loaded.Episodes[0];
            Assert.Equal("One", one.Title);
            Assert.Equal(new DateTime(2007, 3, 14, 9, 30, 0), one.PublishedDate);
            Assert.True(one.IsPublished);
            Assert.Equal(4321, one.SoundEnclosureLength);
            Assert.Equal(1, one.lastChapterSelected);
            Assert.Equal(new Size(4, 4), one.Image.Size);
            Assert.Equal(2, one.ChapterCount);
            // A loaded episode with sounds waits for its audio load; one without has nothing to load.
            Assert.Equal(EpisodeStatus.Ready, one.EpisodeStatus);
            Assert.False(loaded.Episodes[1].Publish);
            Assert.Equal(EpisodeStatus.NoMediaLoaded, loaded.Episodes[1].EpisodeStatus);

            // In the loaded chapter's script, a line's actor must be the very object in the actor
            // list, not an equal copy.
            Chapter loadedIntro = one.GetChapter(0);
            Assert.Equal("Intro", loadedIntro.Name);
            Assert.Equal(12f, loadedIntro.Script.FontSize);
            Assert.Equal(2, loadedIntro.Script.Lines.Count);
            Assert.Equal("Thanks for having me.", loadedIntro.Script.Lines[1].Text);
            Assert.Same(loadedIntro.Script.Actors[1], loadedIntro.Script.Lines[1].Actor);
            Assert.Equal("Guest", loadedIntro.Script.Lines[1].Actor.Name);
            Assert.Equal("Outro", one.GetChapter(1).Name);

            // The loaded project, saved again without touching its sounds, gives the same document.
            foreach (Episode episode in loaded.Episodes)
            {
                // Every chapter of every loaded episode exports its sounds under another prefix
                // before the second save, and only then is the whole document compared as text
                // against the first one.
                ChapterCollectionEnumerator chapters = episode.ChapterCollectionEnumerator;
                while (chapters.MoveNext())
                    chapters.Current.Media.ExportSounds(m_folder, "again", FileType.WavAudioWithWaveform, true, false);
            }
            // Exact string equality over the indented document means any field that is dropped,
            // reordered or reformatted on load shows up here.
            Assert.Equal(saved, Save(loaded));

            // The embedded segment comes back as a file that imports as the same track.
            Sound restored = FirstSound(loadedIntro);
            Assert.True(restored.ContainsLoadedSoundFiles());
            // Loading alone leaves the audio unread; this import reads the restored files into the
            // timeline, after which track count, duration, volume and highlight are compared with
            // the original take.
            loadedIntro.Media.ImportAllSoundData(FileType.WavAudioWithWaveform);
            Assert.Equal(1, restored.TimelineData.GetTrackCount());
            Assert.Equal(take.TimelineData.Duration, restored.TimelineData.Duration);
            Assert.Equal(80, restored.TimelineData.MasterVolume);
            Highlight loadedHighlight = Assert.Single(restored.TimelineData.HighlightList.Highlights);
            Assert.Equal(3000000, loadedHighlight.EndTime);
            Assert.Equal(2, loadedHighlight.ColorIndex);
            // The Outro chapter had no audio added, so its first sound has no restored files.
            Assert.False(FirstSound(one.GetChapter(1)).ContainsLoadedSoundFiles());
        }

        [Fact]
        public void EpisodeWithoutChaptersLoadsBackWithoutTakingTheNextEpisodesChapters()
        {
            // An episode with no chapters is saved as a self-closing chapters element.
            Podcast podcast = new Podcast();
            Episode empty = new Episode();
            empty.Title = "Empty";
            Episode full = new Episode();
            full.Title = "Full";
            full.AddChapter(NewChapter("Only"));
            podcast.Episodes.Add(empty);
            podcast.Episodes.Add(full);

            // If reading the empty episode's self-closing chapters element went on past it, the
            // first episode would pick up Only and the second would end up with none; the counts
            // below tell these cases apart.
            Podcast loaded = Load(Save(podcast));

            Assert.Equal(2, loaded.Episodes.Count);
            Assert.Equal("Empty", loaded.Episodes[0].Title);
            Assert.Equal(0, loaded.Episodes[0].ChapterCount);
            Assert.Equal("Full", loaded.Episodes[1].Title);
            Assert.Equal(1, loaded.Episodes[1].ChapterCount);
            Assert.Equal("Only", loaded.Episodes[1].GetChapter(0).Name);
        }

        [Fact]
        public void PodcastWrittenWithoutIndentationLoadsBackEqual()
        {
            Podcast podcast = new Podcast();
            podcast.Title = "Weekly Show";
            podcast.Author = "Sam";
            podcast.Description = "Talk about things";
            podcast.Image = PngImage(16, 8);
            Episode episode = new Episode();
            episode.Title = "One";
            episode.Author = "Alex";
            episode.Description = "First episode";
            episode.SoundEnclosureURL = "http://127.0.0.1/show/one.mp3";
            episode.SoundEnclosureLength = 4321;
            episode.PodcastFilename = "one.mp3";
            Chapter intro = NewChapter("Intro", "Hello and welcome.", "Thanks for having me.");
            // Zoom level and track volume are set here so their exact values can be matched after
            // loading, alongside fields the first test does not cover.
            intro.Media.CompositionData.ZoomLevel = 250;
            intro.Media.GetTrack(0).TrackData.TrackVolume = 50;
            episode.AddChapter(intro);
            podcast.Episodes.Add(episode);

            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            // Without indentation there is no whitespace between elements, so the loader must find
            // each element without the text nodes an indented document has.
            writer.Formatting = Formatting.None;
            podcast.Save(writer);
            writer.Flush();
            Podcast loaded = Load(text.ToString());

            Assert.Equal("Weekly Show", loaded.Title);
            Assert.Equal("Sam", loaded.Author);
            Assert.Equal("Talk about things", loaded.Description);
            Assert.Equal(new Size(16, 8), loaded.Image.Size);
            Episode one = Assert.Single(loaded.Episodes);
            Assert.Equal("One", one.Title);
            Assert.Equal("Alex", one.Author);
            Assert.Equal("First episode", one.Description);
            Assert.Equal("http://127.0.0.1/show/one.mp3", one.SoundEnclosureURL);
            Assert.Equal(4321, one.SoundEnclosureLength);
            Assert.Equal("one.mp3", one.PodcastFilename);
            Chapter chapter = one.GetChapter(0);
            Assert.Equal("Intro", chapter.Name);
            Assert.Equal(250, chapter.Media.CompositionData.ZoomLevel);
            Assert.Equal(50, chapter.Media.GetTrack(0).TrackData.TrackVolume);
            Assert.Equal("Thanks for having me.", chapter.Script.Lines[1].Text);
        }

        [Fact]
        public void TakesSavedWithTheDefaultTypeComeBackAtTheirOffsets()
        {
            // The program saves as mpg audio with OptimiseSave on: one segment per run of
            // adjoining takes, kept as wave when no conversion is needed.
            string wav = Path.Combine(m_folder, "take.wav");
            WriteWav(wav, 0.5);
            Chapter chapter = NewChapter("Gaps");
            TimelineData timeline = FirstSound(chapter).TimelineData;
            timeline.TrackList.Add(wav, 0, FileType.WavAudioWithWaveform);
            // A second copy of the same take sits further along the timeline, leaving a gap, so
            // the two do not adjoin and must come back as separate tracks at their own start
            // times.
            timeline.TrackList.Add(wav, 20000000, FileType.WavAudioWithWaveform);
            chapter.Media.ExportSounds(m_folder, "Episode1-Chapter1", FileType.MpgAudioWithWaveform, false, true);

            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.Formatting = Formatting.Indented;
            // Only the chapter is saved and loaded, with no podcast or episode around it.
            chapter.Save(writer);
            writer.Flush();
            Chapter loaded = new Chapter();
            loaded.Load(new XmlTextReader(new StringReader(text.ToString())));
            // The audio is imported as wave although it was exported with the mpg type, which
            // matches the note that segments needing no conversion stay as wave.
            loaded.Media.ImportAllSoundData(FileType.WavAudioWithWaveform);

            TimelineData restored = FirstSound(loaded).TimelineData;
            Assert.Equal(2, restored.GetTrackCount());
            Assert.Equal(0, restored.TrackList.TrackAt(0).TimelineStartTime);
            Assert.Equal(20000000, restored.TrackList.TrackAt(1).TimelineStartTime);
            // The duration covers both takes and the gap between them, so it matches only if the
            // second take lands at its original offset.
            Assert.Equal(timeline.Duration, restored.Duration);
        }

        [Fact]
        public void PodcastSavedToFeedGivesOneItemPerPublishedEpisodeWithItsEnclosure()
        {
            Podcast podcast = new Podcast();
            podcast.Title = "Weekly Show";
            podcast.Description = "Talk about things";
            podcast.Image = PngImage(8, 8);
            podcast.ImageURL = "http://127.0.0.1/show/image.jpg";
            podcast.ImageTitle = "Weekly Show";
            podcast.ImageLink = "http://127.0.0.1/show/";
            for (int i = 1; i <= 3; i++)
            {
                Episode episode = new Episode();
                episode.Title = "Episode " + i;
                episode.Description = "Number " + i;
                episode.SoundEnclosureURL = "http://127.0.0.1/show/ep" + i + ".mp3";
                episode.SoundEnclosureLength = 1000 * i;
                // Publish is off only for i = 2, so the feed should receive episodes 1 and 3,
                // whose enclosure lengths are 1000 × i, that is 1000 and 3000.
                episode.Publish = i != 2;
                podcast.Episodes.Add(episode);
            }

            Feed feed = new Feed();
            // The channel link is set directly on the feed; Podcast.Save then fills in the title,
            // description, image and published episodes from the podcast.
            feed.RssChannel.Link = "http://127.0.0.1/show/";
            podcast.Save(feed);
            StringWriter text = new StringWriter();
            // The feed is written to text and read into a new Feed, so the assertions see only
            // what the RSS document carries.
            feed.Save(text);
            Feed read = new Feed();
            read.Load(new StringReader(text.ToString()));

            Channel channel = read.RssChannel;
            Assert.Equal("Weekly Show", channel.Title);
            Assert.Equal("Talk about things", channel.Description);
            Assert.Equal("http://127.0.0.1/show/image.jpg", channel.Image.Url);
            // Newest first: the episodes go to the feed in reverse order, the unpublished one left out.
            Assert.Equal(2, channel.Items.Count);
            Assert.Equal("Episode 3", channel.Items[0].Title);
            Assert.Equal("http://127.0.0.1/show/ep3.mp3", channel.Items[0].Enclosure.Url);
            Assert.Equal(3000, channel.Items[0].Enclosure.Length);
            // This test never sets an enclosure type; audio/mpeg is filled in on the podcast's way
            // into the feed.
            Assert.Equal("audio/mpeg", channel.Items[0].Enclosure.Type);
            Assert.Equal("Episode 1", channel.Items[1].Title);
            Assert.Equal(1000, channel.Items[1].Enclosure.Length);
        }

        [Fact]
        public void CoverImageIsExportedAsJpeg()
        {
            Podcast podcast = new Podcast();
            string path = Path.Combine(m_folder, "image.jpg");
            // With no image there is nothing to export, and the call returns false.
            Assert.False(podcast.ExportImage(path));

            podcast.Image = PngImage(20, 10);
            Assert.True(podcast.ExportImage(path));

            using (Image exported = Image.FromFile(path))
            {
                // The check uses the decoded format GUID rather than the file name, so the PNG
                // source must really have been re-encoded as JPEG at its 20×10 size.
                Assert.Equal(ImageFormat.Jpeg.Guid, exported.RawFormat.Guid);
                Assert.Equal(new Size(20, 10), exported.Size);
            }
        }
    }
}
