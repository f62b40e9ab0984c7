/*
 * Tests feed fetching and merging against a tiny HTTP server on the loopback address. ServeOnce
 * starts a listener on a port that FreePort found free and answers one request with a fixed body.
 * GetFeed reads RSS 2.0, Atom or RSS 1.0 from that URL, and MargeArticle folds the fetched
 * articles into a list. The tile view model is then checked for its title, its current article and
 * how its index wraps.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using clUtils.log;
using RalleTo.Rss;
using RalleTo.Rss.Rss;
using RalleTo.Rss.Utils;
using RalleTo.Rss.VM;
using Xunit;

namespace RalleToTests
{
    public class RssTests
    {
        /// <summary>
        /// Serves one feed document on 127.0.0.1 for a single request and returns its URL.
        /// </summary>
        private static string ServeOnce(string contentType, string body)
        {
            // FreePort releases its probe before returning, so the port is free for HttpListener
            // to bind.
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            // The listener is started before the URL is returned, so the caller's request cannot
            // arrive before anything listens.
            listener.Start();
            // The background task answers exactly one request and then stops the listener, so each
            // URL serves a single fetch.
            Task.Run(() =>
            {
                var context = listener.GetContext();
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = contentType;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Stop();
            });
            return $"http://127.0.0.1:{port}/feed.xml";
        }

        private static int FreePort()
        {
            // Binding port 0 lets the operating system pick a free port, which is then read back
            // from the local endpoint.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Items follow the order of the days given; each pubDate is 09:00 UTC on that day of
        /// December 2026, written in RFC 1123 form by the R format.
        /// </summary>
        private static string Rss(params int[] days) =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>Town News</title><link>http://127.0.0.1/</link><description>d</description>"
            + string.Concat(days.Select(d => $"<item><title>News {d}</title><link>http://127.0.0.1/{d}.html</link><guid>http://127.0.0.1/{d}.html</guid><description>About {d}</description><pubDate>{new DateTimeOffset(2026, 12, d, 9, 0, 0, TimeSpan.Zero):R}</pubDate></item>"))
            + "</channel></rss>";

        [Fact]
        public void FetchedRssFeedIsShownAndCycledByTheTile()
        {
            // The items arrive in the order 1, 3, 2.
            var feed = FeedReaderUtils.GetFeed(ServeOnce("application/rss+xml", Rss(1, 3, 2)), new NullLogger());
            var vm = new RssReaderTileViewModel { Config = new FeedConfig { URL = "http://127.0.0.1/feed.xml" } };

            // Merging into the view model's list with its FeedCount orders the articles newest
            // first, so the current one is News 3.
            vm.Articles = FeedReaderUtils.MargeArticle(vm.Articles, feed.Articles, vm.Config.FeedCount);
            vm.FeedTitle = feed.NewsTitle;

            Assert.Equal("Town News", vm.TileTitle);
            Assert.Equal("News 3", vm.CurrentArticle.Title);
            Assert.Equal("About 3", vm.CurrentArticle.Description);
            Assert.Equal("http://127.0.0.1/3.html", vm.CurrentArticle.LinkUrl);
            // PublishDate is compared as local time, so the check holds in any time zone.
            Assert.Equal(new DateTimeOffset(2026, 12, 3, 9, 0, 0, TimeSpan.Zero).LocalDateTime, vm.CurrentArticle.PublishDate);
            ++vm.CurrentArticleIndex;
            ++vm.CurrentArticleIndex;
            // The order is 3, 2, 1: two steps reach News 1, and the next step wraps back to News
            // 3.
            Assert.Equal("News 1", vm.CurrentArticle.Title);
            ++vm.CurrentArticleIndex;
            Assert.Equal("News 3", vm.CurrentArticle.Title);
        }

        [Fact]
        public void AtomFeedReadsTheSameWay()
        {
            var atom = "<?xml version=\"1.0\" encoding=\"utf-8\"?><feed xmlns=\"http://www.w3.org/2005/Atom\"><title>Atom News</title><id>urn:feed</id><updated>2026-12-02T09:00:00Z</updated>"
                + "<entry><title>Entry</title><id>urn:entry:1</id><link href=\"http://127.0.0.1/e.html\"/><updated>2026-12-02T09:00:00Z</updated><summary>Sum</summary></entry></feed>";

            var feed = FeedReaderUtils.GetFeed(ServeOnce("application/atom+xml", atom), new NullLogger());

            Assert.Equal("Atom News", feed.NewsTitle);
            var entry = Assert.Single(feed.Articles);
            // ParmaLink carries the entry's id.
            Assert.Equal(("Entry", "http://127.0.0.1/e.html", "urn:entry:1", "Sum"), (entry.Title, entry.LinkUrl, entry.ParmaLink, entry.Description));
            Assert.Equal(new DateTimeOffset(2026, 12, 2, 9, 0, 0, TimeSpan.Zero).LocalDateTime, entry.PublishDate);
        }

        [Fact]
        public void Rss10FeedReadsTitleLinkDateAndDescription()
        {
            var rdf = "<?xml version=\"1.0\" encoding=\"utf-8\"?><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns=\"http://purl.org/rss/1.0/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">"
                + "<channel rdf:about=\"http://127.0.0.1/\"><title>RDF News</title><link>http://127.0.0.1/</link><description>d</description></channel>"
                + "<item rdf:about=\"http://127.0.0.1/r.html\"><title>Item</title><link>http://127.0.0.1/r.html</link><description>Desc</description><dc:date>2026-12-14T09:00:00+09:00</dc:date></item></rdf:RDF>";

            var feed = FeedReaderUtils.GetFeed(ServeOnce("application/rdf+xml", rdf), new NullLogger());

            Assert.Equal("RDF News", feed.NewsTitle);
            var item = Assert.Single(feed.Articles);
            Assert.Equal(("Item", "http://127.0.0.1/r.html", "Desc"), (item.Title, item.LinkUrl, item.Description));
            // 09:00 at +09:00 is 00:00 UTC on the same day.
            Assert.Equal(new DateTimeOffset(2026, 12, 14, 0, 0, 0, TimeSpan.Zero).LocalDateTime, item.PublishDate);
        }

        [Fact]
        public void UnreadableDateKeepsTheFeedAndItsOtherItems()
        {
            // Only item 1's date is swapped for text that no date parser reads.
            var rss = Rss(1, 2).Replace(new DateTimeOffset(2026, 12, 1, 9, 0, 0, TimeSpan.Zero).ToString("R"), "someday");

            var feed = FeedReaderUtils.GetFeed(ServeOnce("application/rss+xml", rss), new NullLogger());

            // Item 1 is still listed, and item 2 keeps its parsed date.
            Assert.Equal(new[] { "News 1", "News 2" }, feed.Articles.Select(a => a.Title));
            Assert.Equal(new DateTimeOffset(2026, 12, 2, 9, 0, 0, TimeSpan.Zero).LocalDateTime, feed.Articles[1].PublishDate);
        }

        [Fact]
        public void AtomEntryTakesTheAlternateLinkWhereverItStands()
        {
            // The replies and edit links come before the alternate one, so taking the first link
            // would give the wrong URL.
            var atom = "<?xml version=\"1.0\" encoding=\"utf-8\"?><feed xmlns=\"http://www.w3.org/2005/Atom\"><title>T</title><id>urn:feed</id><updated>2026-12-02T09:00:00Z</updated>"
                + "<entry><title>E</title><id>urn:e</id><link rel=\"replies\" href=\"http://127.0.0.1/e/comments\"/><link rel=\"edit\" href=\"http://127.0.0.1/e/edit\"/>"
                + "<link rel=\"alternate\" href=\"http://127.0.0.1/e.html\"/><updated>2026-12-02T09:00:00Z</updated></entry></feed>";

            var feed = FeedReaderUtils.GetFeed(ServeOnce("application/atom+xml", atom), new NullLogger());

            Assert.Equal("http://127.0.0.1/e.html", Assert.Single(feed.Articles).LinkUrl);
        }

        [Fact]
        public void SecondFetchMergesWithoutRepeatsNewestFirstCutToCount()
        {
            var first = FeedReaderUtils.GetFeed(ServeOnce("application/rss+xml", Rss(1, 2, 3)), new NullLogger()).Articles;
            var second = FeedReaderUtils.GetFeed(ServeOnce("application/rss+xml", Rss(5, 4, 3, 2)), new NullLogger()).Articles;

            // The first merge into an empty list gives 3, 2, 1. The second adds 5 and 4, drops the
            // repeated 3 and 2, sorts to 5, 4, 3, 2, 1 and cuts to four.
            var merged = FeedReaderUtils.MargeArticle(FeedReaderUtils.MargeArticle(new NewsArticle[0], first, 4), second, 4);

            Assert.Equal(new[] { "News 5", "News 4", "News 3", "News 2" }, merged.Select(a => a.Title));
        }

        [Fact]
        public void UrlWhereNothingListensThrows()
        {
            // FreePort's probe is already closed and nothing else binds the port, so the
            // connection is refused; any exception type passes.
            Assert.ThrowsAny<Exception>(() => FeedReaderUtils.GetFeed($"http://127.0.0.1:{FreePort()}/feed.xml", new NullLogger()));
        }
    }
}
