/*
 * Downloads a feed over HTTP, parses it with CodeHollow.FeedReader into NewsFeed and NewsArticle
 * values, and merges fetched articles into the shown list by ParmaLink. GetFeed opens a log scope
 * and closes it even when fetching or parsing throws.
 */
using clUtils.log;
using CodeHollow.FeedReader;
using CodeHollow.FeedReader.Feeds;
using RalleTo.Rss.Rss;
using System;
using System.Linq;
using System.Net.Http;

namespace RalleTo.Rss.Utils
{
	/// <summary>
	/// フィードの取得と記事のマージを行います。
	/// </summary>
	public static class FeedReaderUtils
	{
		private static readonly HttpClient client = new HttpClient();

		/// <summary>
		/// URLのフィード(RSS 0.9x/1.0/2.0、Atom)を取得して読み込みます。取得や解析に失敗した場合は例外になります。
		/// 日時のない記事や読めない日時の記事は DateTime.MinValue になります。
		/// </summary>
		public static NewsFeed GetFeed(string url, ILogger logger)
		{
			// The finally below calls PrintPop, so push and pop stay paired on failure.
			logger.PrintPush(LogLevel.DEBUG, $"get feed {url}");
			try
			{
				// 文字コードはXML宣言から判断される
				var feed = FeedReader.ReadFromByteArray(client.GetByteArrayAsync(url).GetAwaiter().GetResult());
				return new NewsFeed
				{
					NewsTitle = feed.Title,
					Articles = feed.Items.Select(item =>
					{
						// Atomは rel="alternate" のリンク、RSSは link 要素
						var link = item.Link ?? "";
						// With no Id and no link, ParmaLink is "", so all such articles share one
						// key and collapse to one in MargeArticle.
						return new NewsArticle
						{
							Title = item.Title ?? "",
							LinkUrl = link,
							// An Atom entry need not have a published date; its updated date stands in.
							PublishDate = (item.PublishingDate ?? (item.SpecificItem as AtomFeedItem)?.UpdatedDate)?.ToLocalTime() ?? DateTime.MinValue,
							ParmaLink = string.IsNullOrEmpty(item.Id) ? link : item.Id,
							Description = item.Description ?? item.Content ?? "",
						};
					}).ToArray(),
				};
			}
			finally
			{
				logger.PrintPop();
			}
		}

		/// <summary>
		/// 表示中の記事に新しく取得した記事をマージします。同じ固定リンクの記事は重ねず、新しい順に最大count件を返します。
		/// </summary>
		public static NewsArticle[] MargeArticle(NewsArticle[] current, NewsArticle[] fetched, int count)
		{
			// Current comes first, so on a duplicate ParmaLink the shown copy is kept. For
			// example, shown x at 10:00 and fetched x at 11:00 keep the 10:00 copy, and the result
			// is then ordered newest first.
			return current.Concat(fetched)
				.GroupBy(a => a.ParmaLink)
				.Select(g => g.First())
				.OrderByDescending(a => a.PublishDate)
				.Take(count)
				.ToArray();
		}
	}
}
