/*
 * Holds the state a feed tile shows: its config, the title written in the feed, the merged article
 * array and the index of the article on display. Setting Articles or the index keeps the index
 * inside the array, and CurrentArticle falls back to a blank placeholder when there is nothing to
 * show. A design-time subclass supplies two sample articles.
 */
using RalleTo.Rss.Rss;
using System;
using clUtils.gui;

namespace RalleTo.Rss.VM
{
	/// <summary>
	/// Rss Readerタイルのデザイン時用モデル
	/// </summary>
	public class RssReaderTileDummyModel : RssReaderTileViewModel
	{
		public RssReaderTileDummyModel()
		{
			Config = new FeedConfig
			{
				Title = "Dummy News",
				FeedCount = 2,
				FeedInterval = 10,
				FeedRefreshCount = 10,
				URL = @"https://example.com/feed.xml",
			};
			FeedTitle = "Dummy News";
			Articles = new NewsArticle[] {
				new NewsArticle()
				{
					Title ="Test News",
					LinkUrl = @"https://example.com/news.html",
					PublishDate = DateTime.Now,
					ParmaLink = @"https://example.com/news.html",
					Description = "This is test new article for check layout of news articles."
				},
				new NewsArticle()
				{
					Title ="Test News2",
					LinkUrl = @"https://example.com/news.html",
					PublishDate = DateTime.Now,
					ParmaLink = @"https://example.com/news.html",
					Description = "This is test new article for check layout of news articles."
				},
			};

			CurrentArticleIndex = 0;
		}
	}


	/// <summary>
	/// Rss Readerタイルの表示用ViewModel
	/// </summary>
	public class RssReaderTileViewModel : NotifiableViewModel
	{
		public RssReaderTileViewModel()
		{
			// Starts with an empty array rather than null, so index wrapping and CurrentArticle
			// work before the first fetch.
			Articles = new NewsArticle[0];
		}

		/// <summary>
		/// 対象とするフィードの情報
		/// </summary>
		private FeedConfig _config;
		public FeedConfig Config
		{
			get { return _config; }
			set
			{
				this._config = value;
				// Only TileTitle is derived from the config, so only it is raised here.
				this.OnPropertyChanged("TileTitle");
			}
		}


		/// <summary>
		/// ヘッダに表示するフィードのタイトル
		/// </summary>
		public string TileTitle
		{
			get
			{
				// Picks the configured title if it has text, else the feed's own title, else an
				// empty string; without a config it is always empty.
				if (Config != null)
				{
					if (string.IsNullOrWhiteSpace(Config.Title))
					{
						return (null == _feedTitle) ? "" : _feedTitle;
					}
					else
					{

						return Config.Title;
					}
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// RSSフィードに書かれたフィードの名称
		/// </summary>
		private string _feedTitle;
		public string FeedTitle
		{
			get { return _feedTitle; }
			set
			{
				this._feedTitle = value;
				this.OnPropertyChanged("FeedTitle");
				this.OnPropertyChanged("TileTitle");
			}
		}

		/// <summary>
		/// RSSフィードに登録されている記事一覧
		/// </summary>
		private NewsArticle[] _articles;
		public NewsArticle[] Articles
		{
			get { return _articles; }
			set
			{
				this._articles = value;
				// Wraps the old index into the new array, e.g. index 7 with 5 new articles becomes
				// 2; an empty or null array resets it to 0.
				CurrentArticleIndex = (null == value || 0 == value.Length) ? 0 : CurrentArticleIndex % _articles.Length;
				this.OnPropertyChanged("Articles");
				this.OnPropertyChanged("CurrentArticleIndex");
				this.OnPropertyChanged("CurrentArticle");
			}
		}

		private int _currentArticleIndex;
		/// <summary>
		/// 表示中の記事のインデックス
		/// </summary>
		public int CurrentArticleIndex
		{
			get { return _currentArticleIndex; }
			set
			{
				if (null == _articles || _articles.Length == 0 || value < 0)
				{
					_currentArticleIndex = 0;
				}
				else
				{
					// Modulo makes an increment past the end cycle back, e.g. 5 on a 5-item array
					// becomes 0; negative values reset to 0.
					_currentArticleIndex = value % _articles.Length;
				}
				this.OnPropertyChanged("CurrentArticleIndex");
				this.OnPropertyChanged("CurrentArticle");
			}
		}

		/// <summary>
		/// 詳細表示領域に表示するニュースの記事
		/// </summary>
		public NewsArticle CurrentArticle
		{
			get
			{
				// The placeholder's DateTime.MinValue publish date is what the tile checks to tell
				// that there is no real article.
				return
					(null == _articles || _articles.Length <= _currentArticleIndex) ?
					new NewsArticle()
					{
						Title = "",
						LinkUrl = "",
						Description = "",
						ParmaLink = "",
						PublishDate = DateTime.MinValue,
					}
					: _articles[_currentArticleIndex];
			}
		}



		/// <summary>
		/// 深いコピーを作成する
		/// </summary>
		public RssReaderTileViewModel Clone()
		{
			// Config is copied field by field, but the new model shares the same Articles array
			// reference; Config must not be null here.
			return new RssReaderTileViewModel()
			{
				Config = new FeedConfig
				{ FeedCount = Config.FeedCount, FeedInterval = Config.FeedInterval, FeedRefreshCount = Config.FeedRefreshCount, Title = Config.Title, URL = Config.URL },
				FeedTitle = FeedTitle,
				Articles = Articles,
				CurrentArticleIndex = CurrentArticleIndex
			};
		}
	}
}
