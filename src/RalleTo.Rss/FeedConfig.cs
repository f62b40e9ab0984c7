using System.Runtime.Serialization;

namespace RalleTo.Rss
{
	/// <summary>
	/// RSSフィード設定項目
	/// </summary>
	[DataContract()]
	public class FeedConfig
	{
		/// <summary>
		/// RSSフィードのタイトル
		/// </summary>
		[DataMember]
		public string Title { get; set; }

		/// <summary>
		/// RSSフィードURL
		/// </summary>
		[DataMember]
		public string URL { get; set; }

		/// <summary>
		/// フィードの更新間隔（分）
		/// </summary>
		[DataMember]
		public int FeedInterval { get; set; }

		/// <summary>
		/// フィードの取得件数
		/// </summary>
		[DataMember()]
		public int FeedCount { get; set; }

		/// <summary>
		/// フィードの更新間隔（秒）
		/// </summary>
		[DataMember()]
		public int FeedRefreshCount { get; set; }

		/// <summary>
		/// Defaults match those ParseFeedConfig applies when an option is omitted: fetch every 60
		/// minutes, keep 20 articles, switch the shown article every 10 seconds.
		/// </summary>
		public FeedConfig()
		{
			Title = "";
			URL = "";
			FeedInterval = 60;
			FeedCount = 20;
			FeedRefreshCount = 10;
		}
	}
}
