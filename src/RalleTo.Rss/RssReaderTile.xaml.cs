using RalleTo.Controllers;
using RalleTo.Rss.Rss;
using RalleTo.Rss.Utils;
using RalleTo.Rss.VM;
using RalleTo.Rss.Windows;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;


namespace RalleTo.Rss
{
	/// <summary>
	/// RssReaderTile.xaml の相互作用ロジック
	/// </summary>
	public partial class RssReaderTile
	{
		public RssReaderProvider provider;

		private RssReaderTileViewModel TypedDataContext
		{
			get
			{
				return this.DataContext as RssReaderTileViewModel;
			}
		}

		private int _remainTimeReload;

		private int _remainTimeViewChange;

		private DispatcherTimer timer;

		public RssReaderTile()
		{
			InitializeComponent();
			this.DataContext = new RssReaderTileViewModel
			{
				Config = null,
				FeedTitle = "",
				Articles = new NewsArticle[] { },
				CurrentArticleIndex = 0
			};

			// 更新用タイマーを開始する
			timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 1000) };
			timer.Tick += Timer_Tick;
			timer.Start();
			// 閉じたタイルは更新を止める
			Unloaded += (sender, e) => timer.Stop();
		}

		/// <summary>
		/// タイル設定を変更する
		/// </summary>
		/// <param name="newConfig">新しい設定</param>
		public void SetConfig(FeedConfig newConfig)
		{
			var vm = TypedDataContext;
			// Only a changed URL triggers a fetch; a first config counts as changed unless its URL
			// is empty.
			var oldFeedUrl = (vm.Config != null) ? vm.Config.URL : "";

			vm.Config = newConfig;
			if (oldFeedUrl != newConfig.URL)
			{
				ReloadFeed();
			}
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// コードビハインド側で毎秒更新でフックして動作させている
			var vm = this.TypedDataContext;
			// Both countdowns start at zero, so they go negative and do not fire until
			// ReloadFeed sets them; the reload countdown is set on every fetch, so a failed
			// fetch is tried again after the normal interval.
			if (vm.Config != null && 0 < vm.Config.FeedInterval)
			{
				_remainTimeReload--;
				if (0 == _remainTimeReload)
				{
					// FeedInterval is in minutes while the counter is in seconds; 60 minutes
					// resets it to 3600 ticks at each load, whether it succeeds or fails.
					ReloadFeed();
				}
			}

			if (vm.Config != null && 0 < vm.Config.FeedRefreshCount)
			{
				_remainTimeViewChange--;
				if (_remainTimeViewChange == 0)
				{
					// The view model wraps the index with modulo, so stepping past the last
					// article returns to the first.
					++vm.CurrentArticleIndex;
					_remainTimeViewChange = vm.Config.FeedRefreshCount;
				}
			}

		}
		private void btnSettings_Click(object sender, RoutedEventArgs e)
		{
			var myVM = this.TypedDataContext;
			var fcwVM = new FeedConfigWindowViewModel()
			{
				// 設定のコピーを編集するので、キャンセル時はタイルの設定が変わらない
				Config = (myVM.Config != null) ? myVM.Clone().Config : new FeedConfig()
			};

			var feedSetDlg = new FeedConfigWindow
			{
				DataContext = fcwVM,
			};

			var result = feedSetDlg.ShowDialog();
			if (result.HasValue && result.Value)
			{
				// OKボタンを押したら
				var vm = feedSetDlg.DataContext as FeedConfigWindowViewModel;
				// Only OK hands the edited copy to the tile and forces the reload.
				myVM.Config = vm.Config;

				// 強制的にフィードの再読込
				ReloadFeed();
			}

		}

		/// <summary>
		/// フィードを読み込んで再描画する
		/// </summary>
		private void ReloadFeed()
		{
			var tile = this;
			var dc = this.TypedDataContext;
			// 成否にかかわらず、通常の間隔の後に再取得する
			_remainTimeReload = dc.Config.FeedInterval * 60;

			var worker = new Thread(
				new ThreadStart(
				delegate
				{
					try
					{
						// Runs on a background thread; a failure is logged and leaves the old
						// articles shown.
						var data = FeedReaderUtils.GetFeed(dc.Config.URL, AppControllerProvider.Instance.Logger);

						// ここで再代入してDataBindingを最初に起動しておく
						Dispatcher.Invoke(
							new Action(
								delegate
								{
									// 新規分の項目をマージして表示件数を絞る
									// Merged and assigned on the UI thread, so two fetches never
									// change the articles at once and bindings see the new data;
									// the article countdown restarts only after a successful fetch.
									var mergedArticle = FeedReaderUtils.MargeArticle(dc.Articles, data.Articles, dc.Config.FeedCount);

									dc.FeedTitle = data.NewsTitle;
									dc.Articles = mergedArticle;

									tile.DataContext = dc;
									tile._remainTimeViewChange = dc.Config.FeedRefreshCount;
								}
							)
						);
					}
					catch (Exception ex)
					{
						AppControllerProvider.Instance.Logger.Print(clUtils.log.LogLevel.E, $"feed load failed [{dc.Config.URL}]: {ex.Message}");
					}
				}
			));
			worker.Start();
		}


		/// <summary>
		/// 記事の詳細を表示する
		/// </summary>
		private void btnFeedDescription_Click(object sender, RoutedEventArgs e)
		{
			var newsArticle = this.TypedDataContext.CurrentArticle;
			if (null != newsArticle && DateTime.MinValue < newsArticle.PublishDate)
			{
				var newsDetailWindow = new FeedDescriptionWindow();
				var vm = this.TypedDataContext.Clone();		//カレント記事が切り替わるとデータが消えるので、ここでクローンする
				newsDetailWindow.DataContext = vm;
				newsDetailWindow.Show();
			}
		}
	}
}
