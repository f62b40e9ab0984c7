/*
 * Plugs the RSS feed tile into the host: it builds tiles from command-palette parameters or from a
 * saved per-window config file, and it writes and prunes those files when the session is saved.
 * CreateTile parses and validates the option string into a FeedConfig, RestoreTile reads
 * feedconfig.conf from the window's directory, and both hand off to CreateRssReaderTile. Saving is
 * a two-step round that shares SavedTileIDList: each SaveTileSession writes one tile's config and
 * records its window ID, then SaveProviderSession deletes every window directory not recorded and
 * empties the list. So in each round the tile saves must come before the provider save.
 */
using clUtils.util;
using RalleTo.Controllers;
using RalleTo.Plugins;
using RalleTo.Rss.Resources;
using RalleTo.Rss.VM;
using RalleTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using clUtils.log;
using System.IO;
using System.Text;

namespace RalleTo.Rss
{
	/// <summary>
	/// プラグイン側のUCインスタンス生成管理クラスです。
	/// </summary>
	public class RssReaderProvider : ITileProvider
	{
		/// <summary>
		/// 生成タイルを識別する一意のIDを取り出します。
		/// </summary>
		public Guid ProviderID
		{
			get { return (new Guid("{C7EFDC75-EA79-43A4-893E-B8437B496123}")); }
		}

		/// <summary>
		/// タイルプラグインの人間用名称を取り出します。
		/// </summary>
		public string Name
		{
			get { return ("RSS Feed"); }
		}

		/// <summary>
		/// Taken from the controller in InitProvider and cleared in ShutdownProvider; the
		/// session-save methods log through it, so they rely on InitProvider having run.
		/// </summary>
		private ILogger Logger
		{
			get;
			set;
		}

		/// <summary>
		/// Window IDs saved since the last SaveProviderSession; whichever save method runs first
		/// creates the set.
		/// </summary>
		private HashSet<Guid> SavedTileIDList
		{
			get;
			set;
		}


		/// <summary>
		/// タイルのプロバイダー初期化を行います
		/// 本メソッドはアプリケーション起動時および、プラグインリロード時に呼び出されます
		/// </summary>
		/// <param name="controller"></param>
		/// <returns></returns>
		public bool InitProvider(IAppController controller)
		{
			Logger = controller.Logger;
			// Shift_JIS、EUC-JPのフィードを読むためにコードページのエンコーディングを登録する
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			// Reports success unconditionally.
			return (true);
		}

		/// <summary>
		/// pluginコントローラーのタイル生成要求に応答します。
		/// 引数parameterはコマンドパレットに与えられた引数です。
		/// </summary>
		/// <param name="controller"></param>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public TileInfo CreateTile(IAppController controller, string parameter)
		{
			// A null parameter yields a tile with no config; any other string must pass
			// ParseFeedConfig's checks, and its ArgumentException reaches the caller uncaught.
			FeedConfig newConf = null == parameter ? null : ParseFeedConfig(parameter);

			return (CreateRssReaderTile(controller, newConf));
		}

		/// <summary>
		/// 保存セッションの復帰要求に応答します。
		/// </summary>
		/// <param name="controller"></param>
		/// <param name="windowID"></param>
		/// <returns></returns>
		public TileInfo RestoreTile(IAppController controller, Guid windowID)
		{
			// This is the same per-window directory that SaveTileSession writes the config into.
			var uidDir = FileUtils.GetWindowConfigDirectory(this, windowID, false);
			// With no feedconfig.conf present this gives null, and the tile is built without a
			// config and titled with Name.
			var conf = LoadFeedConfig(controller, uidDir);
			return (CreateRssReaderTile(controller, conf));
		}

		/// <summary>
		/// 与えられたパラメータ文字列から、フィードの設定項目を取り出し、FeedConfigにして返します
		/// </summary>
		/// <remarks>
		/// パラメータ仕様
		/// --name "<Name>"				: [必須] タイルの表示名
		/// --url "<Feed URL>"			: [必須] フィードのURL
		/// --interval <30 | 60 | 180 | 360>	: フィードの取得間隔制限(単位：分)　未指定なら60分
		/// --count <10～50>			: フィードの取得記事数 未指定なら20記事
		/// --refreshinterval <10～120>	: フィードの表示記事変更間隔(単位：秒）未指定の場合は10秒
		/// </remarks>
		private FeedConfig ParseFeedConfig(string param)
		{
			// None of the five switches is marked as required here, so the presence of name and
			// url is checked by hand after parsing.
			CommandLineOptionDefinition[] optDefines = new[]
		   {
				new CommandLineOptionDefinition(){
					RequireParam = true,
					AllowMultiple= false,
					LongSwitch = "name",
				},
				new CommandLineOptionDefinition(){
					RequireParam = true,
					AllowMultiple= false,
					LongSwitch = "url",
				},
				new CommandLineOptionDefinition(){
					RequireParam = true,
					AllowMultiple= false,
					LongSwitch = "interval",
				},
				new CommandLineOptionDefinition(){
					RequireParam = true,
					AllowMultiple= false,
					LongSwitch = "count",
				},
				new CommandLineOptionDefinition(){
					RequireParam = true,
					AllowMultiple= false,
					LongSwitch = "refreshinterval",
				},
			};

			var args = CommandLineUtils.ParseCommandLineArgs(param);
			// Options maps each switch found to its values; only the first value of each switch is
			// used below.
			var opts = CommandLineUtils.Parse(args, optDefines, false);
			// Name and url must be present and non-blank after trimming, e.g. --name "  " throws
			// ARGS_NAME_IS_EMPTY.
			if (!opts.Options.ContainsKey("name") || 0 == opts.Options["name"].First().Trim().Length)
				throw new ArgumentException(Strings.ARGS_NAME_IS_EMPTY);
			if (!opts.Options.ContainsKey("url") || 0 == opts.Options["url"].First().Trim().Length)
				throw new ArgumentException(Strings.ARGS_URL_IS_EMPTY);
			if (opts.Options.ContainsKey("interval"))
			{
				int val;
				if (!int.TryParse(opts.Options["interval"].First(), out val))
					throw new ArgumentException(Strings.ARGS_INTERVAL_INVALID);
				// Only the four listed minute values pass; --interval 45 parses as a number but
				// still throws.
				if (new int[] { 30, 60, 180, 360 }.Contains(val) != true)
					throw new ArgumentException(Strings.ARGS_INTERVAL_INVALID);
			}
			if (opts.Options.ContainsKey("count"))
			{
				int val;
				if (!int.TryParse(opts.Options["count"].First(), out val))
					throw new ArgumentException(Strings.ARGS_COUNT_INVALID);
				// Count must lie in 10 to 50 inclusive, so 9 and 51 both throw.
				if (val < 10 || 50 < val)
					throw new ArgumentException(Strings.ARGS_COUNT_INVALID);
			}
			if (opts.Options.ContainsKey("refreshinterval"))
			{
				int val;
				if (!int.TryParse(opts.Options["refreshinterval"].First(), out val))
					throw new ArgumentException(Strings.ARGS_REFRESH_INVALID);
				// Refresh interval must lie in 10 to 120 seconds inclusive.
				if (val < 10 || 120 < val)
					throw new ArgumentException(Strings.ARGS_REFRESH_INVALID);
			}

			// Every numeric value was validated above, so these int.Parse calls cannot fail;
			// absent switches fall back to 60, 20 and 10, the same values FeedConfig's constructor
			// sets.
			var conf = new FeedConfig()
			{
				Title = opts.Options["name"].First().Trim(),
				URL = opts.Options["url"].First().Trim(),
				FeedInterval = opts.Options.ContainsKey("interval") ? int.Parse(opts.Options["interval"].First()) : 60,
				FeedCount = opts.Options.ContainsKey("count") ? int.Parse(opts.Options["count"].First()) : 20,
				FeedRefreshCount = opts.Options.ContainsKey("refreshinterval") ? int.Parse(opts.Options["refreshinterval"].First()) : 10,
			};
			return (conf);
		}

		/// <summary>
		/// RSSReaderTileで使うTileInfoを作成して返す
		/// </summary>
		/// <remarks>
		/// RestoreTileとCreateTileで共通の処理もまとめて行う
		/// </remarks>
		/// <param name="controller">AppController</param>
		/// <param name="feedConf">フィード設定 nullの場合はデフォルト値</param>
		/// <returns></returns>
		private TileInfo CreateRssReaderTile(IAppController controller, FeedConfig feedConf)
		{
			var rssTile = new RssReaderTile();
			// The tile keeps a back reference to this provider.
			rssTile.provider = this;

			// Styles the tile's header, icon, settings button and text controls with the host's
			// foreground colour and a gray brush.
			WindowControlUtils.ApplyTileControlStylle(
				 new System.Windows.FrameworkElement[]{
					rssTile.lblTitle,
					rssTile.lblRSSIcon,
					rssTile.btnSettings,
					rssTile.txtFeed,
					rssTile.txtLastUpdate
				},
				 new System.Windows.Media.SolidColorBrush(controller.Config.ForeGroundColor),
				 new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray));

			// SetConfig starts a feed load when the URL differs from the tile's previous one, so a
			// given config triggers the first fetch here; a null config leaves the tile with no
			// config.
			if (null != feedConf)
				rssTile.SetConfig(feedConf);
			var rssTileInfo = new TileInfo()
			{
				UseAeroGlass = null,
				WindowTitle = null == feedConf ? Name : feedConf.Title,
				BackGroundColor = null,
				TileContent = rssTile,
				TileHeight = 150,
				TileWidth = 310
			};
			return rssTileInfo;
		}


		/// <summary>
		/// プロバイダ単位で復帰セッションを書き出します
		/// 保存されなかったタイルの設定ディレクトリは削除します
		/// </summary>
		/// <param name="controller"></param>
		public void SaveProviderSession(IAppController controller)
		{
			Logger.PrintPush(LogLevel.INFO, "[RssReaderProvider] save provider session");

			if (null == SavedTileIDList)
				SavedTileIDList = new HashSet<Guid>();

			// Walks every window directory under the provider's directory; a directory whose name
			// does not parse as a GUID makes the Guid constructor throw, is skipped by the outer
			// catch and is left in place.
			foreach (DirectoryInfo uidDir in FileUtils.GetProviderConfigDirectory(this, true).GetDirectories())
			{
				try
				{
					var guidInst = new Guid(uidDir.Name);

					// Any directory whose window was not saved in this round is deleted with all
					// its contents.
					if (!SavedTileIDList.Contains(guidInst))
					{
						Logger.PrintPush(LogLevel.INFO, "[RssReaderProvider] remove directory removed tile id [" + uidDir.FullName + "]");
						// 削除に失敗しても記録して、ログの階層は必ず戻す
						try
						{
							uidDir.Delete(true);
						}
						catch (Exception ex)
						{
							Logger.Print(LogLevel.E, ex.Message);
						}
						// Pops the level pushed above, whether or not Delete threw.
						Logger.PrintPop();
					}
				}
				catch (Exception)
				{
					continue;
				}
			}

			// 次回の保存は空の一覧から始めるので、この後で閉じたタイルの設定ディレクトリはその時に削除される
			SavedTileIDList.Clear();
			// Closes the log level pushed at the start of this method.
			Logger.PrintPop();
		}

		/// <summary>
		/// Tile単位の保存セッション要求メッセージが送られて来た時に書き出しを行います
		/// </summary>
		/// <param name="controller"></param>
		/// <param name="windowID"></param>
		public void SaveTileSession(IAppController controller, Guid windowID, System.Windows.Controls.UserControl tile)
		{
			Logger.PrintPush(LogLevel.INFO, "[RssReaderProvider] save tile session id " + windowID.ToString());

			// The config written is whatever the tile's view model holds at this moment.
			var vm = tile.DataContext as RssReaderTileViewModel;
			var uidDir = FileUtils.GetWindowConfigDirectory(this, windowID, true);

			SaveFeedConrig(controller, uidDir, vm.Config);

			if (null == SavedTileIDList)
				SavedTileIDList = new HashSet<Guid>();
			// Recording the ID is what keeps this window's directory from being deleted by the
			// next SaveProviderSession.
			SavedTileIDList.Add(windowID);

			Logger.PrintPop();
		}

		/// <summary>
		/// タイル終了時にクリーンアップ要求が送られて来た時の処理
		/// </summary>
		/// <param name="controller"></param>
		public void ShutdownProvider(IAppController controller)
		{
			// After this the session-save methods have no logger, so InitProvider must run again
			// before another save.
			Logger = null;
		}

		/// <summary>
		/// 提供者から個々のタイルを削除するとき、終了するときに呼び出されます
		/// </summary>
		/// <param name="controller"></param>
		/// <param name="windowID"></param>
		public void ShutdownTile(IAppController controller, Guid windowID, System.Windows.Controls.UserControl tile)
		{ }

		#region SaveAndLoad

		/// <summary>
		/// フィード設定ファイル(feedconfig.conf) からフィード情報を読み込みます。
		/// ファイルがなければnullを返します
		/// </summary>
		/// <returns>フィード設定 nullの場合はファイルなし</returns>
		private FeedConfig LoadFeedConfig(IAppController controller, DirectoryInfo confDir)
		{
			// Same file name that SaveFeedConrig writes, so a saved config comes back through
			// RestoreTile.
			var fileName = Path.Combine(confDir.FullName, "feedconfig.conf");
			var fileInfo = new FileInfo(fileName);
			if (fileInfo.Exists)
			{
				return FileUtils.LoadFromJson<FeedConfig>(fileName, controller.Logger);
			}
			return null;
		}

		/// <summary>
		/// フィード情報をフィード設定ファイル (feedconfig.conf)にJson形式で保存します。
		/// </summary>
		private void SaveFeedConrig(IAppController controller, DirectoryInfo confDir, FeedConfig conf)
		{
			var fileName = Path.Combine(confDir.FullName, "feedconfig.conf");
			FileUtils.SaveToJson(conf, fileName, controller.Logger);
		}
		#endregion
	}
}
