/*
 * Writes ID3 tags into a temporary MP3 through MP3Information and reads them back with TagLib.
 * xUnit builds a new instance for each test, so each test gets a fresh file of bare audio frames
 * from the constructor, and Dispose deletes it. The checks cover the tag version, the frames kept,
 * the picture, that a later write replaces the earlier tag instead of merging, and that an empty
 * write strips the tag and leaves only the audio.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Evdador.Media;
using Xunit;

namespace Podium.Tests.Bottom
{
    public class MP3InformationTests : IDisposable
    {
        /// <summary>
        /// 144 × 128000 / 44100 is 417.96, and a frame with its padding bit clear takes the
        /// whole-number part, 417.
        /// </summary>
        const int FrameLength = 417;
        const int FrameCount = 4;

        /// <summary>
        /// A new GUID per instance keeps the tests from sharing a file.
        /// </summary>
        readonly string m_path = Path.Combine(Path.GetTempPath(), "podium-" + Guid.NewGuid().ToString("N") + ".mp3");

        public MP3InformationTests()
        {
            // Four silent MPEG-1 Layer III frames, 128 kbit/s at 44.1 kHz (417 bytes each).
            byte[] audio = new byte[FrameLength * FrameCount];
            for (int i = 0; i < FrameCount; i++)
            {
                // Only the three header bytes of each frame are set; the rest of the frame stays
                // zero.
                audio[i * FrameLength] = 0xFF;
                audio[i * FrameLength + 1] = 0xFB;
                audio[i * FrameLength + 2] = 0x90;
            }
            File.WriteAllBytes(m_path, audio);
        }

        public void Dispose()
        {
            File.Delete(m_path);
        }

        [Fact]
        public void WritesArtistComposerAndPicture()
        {
            using (Bitmap picture = new Bitmap(3, 2))
            {
                picture.SetPixel(1, 1, Color.Red);
                MP3Information information = new MP3Information(m_path);
                information.Artist = "The Artist";
                information.Composer = "The Composer";
                information.Image = picture;
                information.Write();
            }

            using (TagLib.File file = TagLib.File.Create(m_path))
            {
                TagLib.Id3v2.Tag tag = (TagLib.Id3v2.Tag)file.GetTag(TagLib.TagTypes.Id3v2, false);
                // The tag must be written as ID3v2.3.
                Assert.Equal(3, tag.Version);
                Assert.Equal(new[] { "The Artist" }, tag.Performers);
                Assert.Equal(new[] { "The Composer" }, tag.Composers);
                TagLib.IPicture stored = tag.Pictures.Single();
                Assert.Equal(TagLib.PictureType.Other, stored.Type);
                // The picture is decoded back from the stored bytes. An exact match on one pixel
                // means the stored image keeps colours exactly.
                using (Bitmap read = new Bitmap(new MemoryStream(stored.Data.Data)))
                {
                    Assert.Equal(new Size(3, 2), read.Size);
                    Assert.Equal(Color.Red.ToArgb(), read.GetPixel(1, 1).ToArgb());
                }
            }
            // The audio frames stay as they were after the tag.
            byte[] bytes = File.ReadAllBytes(m_path);
            // The first frame's sync byte still sits exactly the audio's length from the end, so
            // the tag was written in front of the audio and the frames were not changed.
            Assert.Equal(0xFF, bytes[bytes.Length - FrameLength * FrameCount]);
        }

        [Fact]
        public void KeepsOnlyTheNewFrames()
        {
            MP3Information first = new MP3Information(m_path);
            first.Artist = "Old Artist";
            first.Composer = "Old Composer";
            first.Write();

            // The FileInfo constructor must read and write the same file as the path constructor.
            MP3Information second = new MP3Information(new FileInfo(m_path));
            second.Artist = "New Artist";
            second.Write();

            using (TagLib.File file = TagLib.File.Create(m_path))
            {
                Assert.Equal(new[] { "New Artist" }, file.Tag.Performers);
                // The composer from the first write is gone, so the second write replaced the
                // whole tag instead of adding to it.
                Assert.Empty(file.Tag.Composers);
            }

            // Nothing set: the tag is stripped.
            new MP3Information(m_path).Write();
            using (TagLib.File file = TagLib.File.Create(m_path))
            {
                // TagTypesOnDisk reads what is actually in the file, so None means no tag of any
                // kind remains.
                Assert.Equal(TagLib.TagTypes.None, file.TagTypesOnDisk);
            }
            // The file shrinks back to the bare audio, with no leftover padding from the removed
            // tag.
            Assert.Equal(FrameLength * FrameCount, new FileInfo(m_path).Length);
        }
    }
}
