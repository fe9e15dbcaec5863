/*
 * Checks that an RSS 2.0 Feed survives being written to text and read back, and how loading treats
 * bad input. RoundTrip saves a feed through a StringWriter and loads it into a fresh Feed, so
 * every assertion sees only data that passed through the document. Malformed dates and TTL are
 * skipped while the rest of the feed loads, whereas a wrong version or a missing channel throws
 * the library's own FormatException.
 */
using System;
using System.IO;
using Evdador.Xml.Rss;
using Xunit;

namespace Podium.Tests.Xml
{
    public class RssFeedTests
    {
        static Feed RoundTrip(Feed feed)
        {
            StringWriter writer = new StringWriter();
            feed.Save(writer);
            Feed loaded = new Feed();
            loaded.Load(new StringReader(writer.ToString()));
            return loaded;
        }

        [Fact]
        public void FeedSavedAndLoadedKeepsChannelItemsEnclosuresCategoriesAndGuids()
        {
            // The date's kind is UTC, and loaded dates are compared after ToUniversalTime, so the
            // checks hold whatever offset or kind the parsed value comes back with.
            DateTime published = new DateTime(2007, 3, 14, 9, 30, 0, DateTimeKind.Utc);
            Feed feed = new Feed();
            feed.RssChannel.Title = "Weekly Show";
            feed.RssChannel.Link = "http://127.0.0.1/show/";
            feed.RssChannel.Description = "Talk about things";
            feed.RssChannel.PubDate = published;
            feed.RssChannel.Ttl = 60;
            feed.RssChannel.Categories.Add(new Category("Technology"));

            Item first = new Item();
            first.Title = "Episode 1";
            first.Description = "The first one";
            first.PubDate = published;
            first.Enclosure = new Enclosure("http://127.0.0.1/show/ep1.mp3", 123456, "audio/mpeg");
            first.Categories.Add(new Category("News"));
            first.Categories.Add(new Category("Gadgets"));
            // The name is qualified because using System also brings System.Guid into scope. The
            // permalink flag is true here and false for the second item, and both values are
            // asserted.
            first.Guid = new Evdador.Xml.Rss.Guid("http://127.0.0.1/show/ep1", true);
            feed.RssChannel.Items.Add(first);

            // The second item leaves its description, date and categories unset, and loading still
            // yields both items.
            Item second = new Item();
            second.Title = "Episode 2";
            second.Enclosure = new Enclosure("http://127.0.0.1/show/ep2.mp3", 654321, "audio/mpeg");
            second.Guid = new Evdador.Xml.Rss.Guid("ep2-id", false);
            feed.RssChannel.Items.Add(second);

            Channel channel = RoundTrip(feed).RssChannel;

            Assert.Equal("Weekly Show", channel.Title);
            Assert.Equal("http://127.0.0.1/show/", channel.Link);
            Assert.Equal("Talk about things", channel.Description);
            Assert.Equal(published, channel.PubDate.ToUniversalTime());
            Assert.Equal(60, channel.Ttl);
            Assert.Equal(1, channel.Categories.Count);
            Assert.Equal("Technology", channel.Categories[0].Value);
            Assert.Equal(2, channel.Items.Count);

            Item loaded = channel.Items[0];
            Assert.Equal("Episode 1", loaded.Title);
            Assert.Equal("The first one", loaded.Description);
            Assert.Equal(published, loaded.PubDate.ToUniversalTime());
            Assert.Equal("http://127.0.0.1/show/ep1.mp3", loaded.Enclosure.Url);
            Assert.Equal(123456, loaded.Enclosure.Length);
            Assert.Equal("audio/mpeg", loaded.Enclosure.Type);
            // The categories come back in the order they were added.
            Assert.Equal(new[] { "News", "Gadgets" }, new[] { loaded.Categories[0].Value, loaded.Categories[1].Value });
            Assert.Equal("http://127.0.0.1/show/ep1", loaded.Guid.Value);
            Assert.True(loaded.Guid.IsPermaLink);

            Assert.Equal("ep2-id", channel.Items[1].Guid.Value);
            Assert.False(channel.Items[1].Guid.IsPermaLink);
            Assert.Equal(654321, channel.Items[1].Enclosure.Length);
        }

        [Fact]
        public void ChannelImageKeepsItsSizeAndDescription()
        {
            Feed feed = new Feed();
            feed.RssChannel.Title = "Weekly Show";
            feed.RssChannel.Link = "http://127.0.0.1/show/";
            feed.RssChannel.Description = "Talk about things";
            // Width 100, height 50 and the description are the image's optional fields; the
            // assertions check that each one comes back.
            feed.RssChannel.Image = new RssImage("http://127.0.0.1/show/cover.jpg", "Weekly Show", "http://127.0.0.1/show/", 100, 50, "The cover");

            RssImage image = RoundTrip(feed).RssChannel.Image;

            Assert.Equal("http://127.0.0.1/show/cover.jpg", image.Url);
            Assert.Equal(100, image.Width);
            Assert.Equal(50, image.Height);
            Assert.Equal("The cover", image.Description);
        }

        [Fact]
        public void MalformedDatesAndTtlAreSkippedWithoutAThrow()
        {
            // Only the channel's pubDate, lastBuildDate and ttl and the item's pubDate are
            // malformed; the title, link and description are valid.
            string xml =
                "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel>" +
                "<title>T</title><link>http://127.0.0.1/</link><description>D</description>" +
                "<pubDate>not a date</pubDate><lastBuildDate>Mon, 45 Foo 2007 99:00:00 GMT</lastBuildDate><ttl>soon</ttl>" +
                "<item><title>I</title><pubDate>yesterday-ish</pubDate></item>" +
                "</channel></rss>";
            Feed feed = new Feed();

            feed.Load(new StringReader(xml));

            Assert.Equal("T", feed.RssChannel.Title);
            // An unreadable ttl leaves -1; the bad dates are not asserted, only that loading gets
            // past them.
            Assert.Equal(-1, feed.RssChannel.Ttl);
            Assert.Equal(1, feed.RssChannel.Items.Count);
            Assert.Equal("I", feed.RssChannel.Items[0].Title);
        }

        [Fact]
        public void FeedOfAnotherVersionOrWithoutChannelIsRefused()
        {
            Feed feed = new Feed();

            // Version 0.91 is refused even though a channel is present; the exception type is
            // qualified to tell it apart from System.FormatException.
            Assert.Throws<Evdador.Xml.Rss.FormatException>(() => feed.Load(new StringReader("<rss version=\"0.91\"><channel><title>T</title><description>D</description></channel></rss>")));
            // Version 2.0 without a channel element is refused as well.
            Assert.Throws<Evdador.Xml.Rss.FormatException>(() => feed.Load(new StringReader("<rss version=\"2.0\"></rss>")));
        }
    }
}
