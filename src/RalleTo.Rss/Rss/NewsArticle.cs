using System;

namespace RalleTo.Rss.Rss
{
	/// <summary>
	/// フィードの記事
	/// </summary>
	public class NewsArticle
	{
		/// <summary>
		/// 記事のタイトル
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// 記事へのリンク
		/// </summary>
		public string LinkUrl { get; set; }

		/// <summary>
		/// 記事の公開日時
		/// </summary>
		public DateTime PublishDate { get; set; }

		/// <summary>
		/// 記事を識別する固定リンク(RSSのguid、Atomのid)
		/// </summary>
		public string ParmaLink { get; set; }

		/// <summary>
		/// 記事の概要
		/// </summary>
		public string Description { get; set; }
	}

	/// <summary>
	/// 取得したフィード
	/// </summary>
	public class NewsFeed
	{
		/// <summary>
		/// フィードに書かれたフィードの名称
		/// </summary>
		public string NewsTitle { get; set; }

		/// <summary>
		/// フィードの記事一覧
		/// </summary>
		public NewsArticle[] Articles { get; set; }
	}
}
