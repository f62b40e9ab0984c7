using clUtils.log;
using RalleTo.Rss.Rss;
using System;
using System.Linq;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Xml;

namespace RalleTo.Rss.Utils
{
	/// <summary>
	/// フィードの取得と記事のマージを行います。
	/// </summary>
	public static class FeedReaderUtils
	{
		private static readonly HttpClient client = new HttpClient();

		/// <summary>
		/// URLのフィード(RSS 2.0、Atom)を取得して読み込みます。取得や解析に失敗した場合は例外になります。
		/// </summary>
		public static NewsFeed GetFeed(string url, ILogger logger)
		{
			logger.PrintPush(LogLevel.DEBUG, $"get feed {url}");
			try
			{
				using (var stream = client.GetStreamAsync(url).GetAwaiter().GetResult())
				using (var reader = XmlReader.Create(stream))
				{
					var feed = SyndicationFeed.Load(reader);
					return new NewsFeed
					{
						NewsTitle = feed.Title?.Text,
						Articles = feed.Items.Select(item =>
						{
							var link = item.Links.FirstOrDefault()?.Uri?.ToString() ?? "";
							return new NewsArticle
							{
								Title = item.Title?.Text ?? "",
								LinkUrl = link,
								// An Atom entry need not have a published date; its updated date stands in.
								PublishDate = (item.PublishDate != DateTimeOffset.MinValue ? item.PublishDate : item.LastUpdatedTime).LocalDateTime,
								ParmaLink = item.Id ?? link,
								Description = item.Summary?.Text ?? (item.Content as TextSyndicationContent)?.Text ?? "",
							};
						}).ToArray(),
					};
				}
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
			return current.Concat(fetched)
				.GroupBy(a => a.ParmaLink)
				.Select(g => g.First())
				.OrderByDescending(a => a.PublishDate)
				.Take(count)
				.ToArray();
		}
	}
}
