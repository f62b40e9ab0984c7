/*
 * Exposes a FeedConfig to the feed settings dialog as bindable properties that read and write
 * straight through to the wrapped instance, so every edit changes that object itself. The four
 * interval flags are derived from FeedInterval and behave as a radio group. A design-time subclass
 * fills the model with sample values.
 */
using clUtils.gui;

namespace RalleTo.Rss.VM
{
	/// <summary>
	/// フィード設定ウインドウのデザイン時用モデル
	/// </summary>
	public class FeedConfigWindowDummyModel : FeedConfigWindowViewModel
	{
		public FeedConfigWindowDummyModel()
		{
			// Config must be set first, since every property below reads and writes through _conf.
			Config = new FeedConfig();

			Title = @"Dummy News Feed Site";
			URL = @"https://news-site.example.com/feed/dummy.xml";
			FeedCount = 20;
			ChangeDisplayInterval = 30;

			IsInterval60Checked = true;
		}
	}

	public class FeedConfigWindowViewModel : NotifiableViewModel
	{
		private FeedConfig _conf;
		/// <summary>
		/// フィード設定
		/// </summary>
		public FeedConfig Config
		{
			get { return _conf; }
			set
			{
				_conf = value;

				// Replacing the whole config changes every derived property, so all of them are
				// raised again for the bindings.
				OnPropertyChanged("Config");
				OnPropertyChanged("Title");
				OnPropertyChanged("URL");
				OnPropertyChanged("FetchInterval");
				OnPropertyChanged("IsInterval30Checked");
				OnPropertyChanged("IsInterval60Checked");
				OnPropertyChanged("IsInterval180Checked");
				OnPropertyChanged("IsInterval360Checked");
				OnPropertyChanged("ChangeDisplayInterval");
				OnPropertyChanged("FeedCount");
			}
		}

		/// <summary>
		/// フィードのタイトル
		/// </summary>
		public string Title
		{
			get { return _conf.Title; }
			set
			{
				_conf.Title = value;
				OnPropertyChanged("Title");
			}
		}

		/// <summary>
		/// フィードのURL
		/// </summary>
		public string URL
		{
			get { return _conf.URL; }
			set
			{
				_conf.URL = value;
				OnPropertyChanged("URL");
			}
		}


		/// <summary>
		/// 取得間隔(分)
		/// </summary>
		public int FetchInterval
		{
			// Any value is accepted; one outside 30, 60, 180 and 360, such as 45, leaves all four
			// interval flags false.
			get { return _conf.FeedInterval; }
			set
			{
				_conf.FeedInterval = value;
				OnPropertyChanged("FetchInterval");
				OnPropertyChanged("IsInterval30Checked");
				OnPropertyChanged("IsInterval60Checked");
				OnPropertyChanged("IsInterval180Checked");
				OnPropertyChanged("IsInterval360Checked");
			}
		}

		/// <summary>
		/// 表示更新間隔(秒)
		/// </summary>
		public int ChangeDisplayInterval
		{
			// Shown as the display change interval in seconds but stored as FeedRefreshCount.
			get { return _conf.FeedRefreshCount; }
			set
			{
				_conf.FeedRefreshCount = value;
				OnPropertyChanged("ChangeDisplayInterval");
			}
		}

		/// <summary>
		/// フィード取得件数
		/// </summary>
		public int FeedCount
		{
			get { return _conf.FeedCount; }
			set
			{
				_conf.FeedCount = value;
				OnPropertyChanged("FeedCount");
			}
		}

		/// <summary>
		/// 30分間隔が選択されているか
		/// </summary>
		public bool IsInterval30Checked
		{
			get { return 30 == _conf.FeedInterval; }
			// False is ignored, so unchecking a radio button changes nothing; true sets the
			// interval and raises all four flags again so the other buttons uncheck.
			set { if (value) { _conf.FeedInterval = 30; UpdateIntervalChecked(30); } }
		}

		/// <summary>
		/// 60分間隔が選択されているか
		/// </summary>
		public bool IsInterval60Checked
		{
			get { return 60 == _conf.FeedInterval; }
			set { if (value) { _conf.FeedInterval = 60; UpdateIntervalChecked(60); } }
		}

		/// <summary>
		/// 180分間隔が選択されているか
		/// </summary>
		public bool IsInterval180Checked
		{
			get { return 180 == _conf.FeedInterval; }
			set { if (value) { _conf.FeedInterval = 180; UpdateIntervalChecked(180); } }
		}

		/// <summary>
		/// 360分間隔が選択されているか
		/// </summary>
		public bool IsInterval360Checked
		{
			get { return 360 == _conf.FeedInterval; }
			set { if (value) { _conf.FeedInterval = 360; UpdateIntervalChecked(360); } }
		}

		private void UpdateIntervalChecked(int newInterval)
		{
			_conf.FeedInterval = newInterval;
			OnPropertyChanged("FetchInterval");
			OnPropertyChanged("IsInterval30Checked");
			OnPropertyChanged("IsInterval60Checked");
			OnPropertyChanged("IsInterval180Checked");
			OnPropertyChanged("IsInterval360Checked");
		}

	}
}
