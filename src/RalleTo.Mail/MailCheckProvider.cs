/*
 * Implements the tile provider for a mail-checking tile: it builds styled MailCheckerTile
 * controls, restores them from per-window config folders, saves them back, and deletes config
 * folders of tiles that were not saved. Each tile's folder holds two JSON files, accountname.conf
 * and account.conf, written by SaveAccountInfo and read back by LoadAccountInfo. The host is
 * expected to call SaveTileSession for every open tile before SaveProviderSession, because the
 * saved window IDs collected in SavedTileIDList decide which folders survive. InitProvider must
 * run before either save method, since both log through the Logger it stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleTo.Controllers;
using RalleTo.Mail.Mail;
using RalleTo.Mail.VM;
using RalleTo.Plugins;
using RalleTo.Utils;

namespace RalleTo.Mail
{
    public class MailCheckProvider : ITileProvider
    {
        /// <summary>
        /// プロバイダに割り当てられたGUID
        /// </summary>
        public Guid ProviderID
        {
            // A new Guid object is built on each read, but its value never changes, so comparisons
            // by value always match.
            get { return new Guid("{1E077960-54C6-40A1-9C03-D785A90E1283}"); }
        }

        /// <summary>
        /// プロバイダ名
        /// </summary>
        public string Name
        {
            get { return "MailCheck"; }
        }

        /// <summary>
        /// Logger
        /// 初期化処理で設定する
        /// </summary>
        clUtils.log.ILogger Logger { get; set; }

        /// <summary>
        /// プロバイダにて管理されているタイル
        /// </summary>
        HashSet<Guid> SavedTileIDList { get; set; }

        /// <summary>
        /// プロバイダにより表示処理を行うタイルを作成する。
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public TileInfo CreateTile(IAppController controller, string parameter)
        {
            var tile = new MailCheckerTile();
            // Applies the controller's foreground colour to every listed control, with Gray passed
            // as the second brush; RestoreTile styles the same controls in the same way.
            WindowControlUtils.ApplyTileControlStylle(
                new FrameworkElement[]
                {
                    tile.lblTitle, tile.lblIcon, tile.btnSettings,
                    tile.txtCurrentSubject,
                    tile.txtCurrentMailCount, tile.txtOf, tile.txtMaxMailCount
                },
                new SolidColorBrush(controller.Config.ForeGroundColor), new SolidColorBrush(Colors.Gray)
            );
            // The 310 x 150 size and the null glass and background settings match RestoreTile, so
            // new and restored tiles look the same. The title here is the provider name, not an
            // account name.
            return new TileInfo
            {
                UseAeroGlass = null,
                BackGroundColor = null,
                WindowTitle = this.Name,
                TileContent = tile,
                TileHeight = 150,
                TileWidth = 310,
            };
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public bool InitProvider(IAppController controller)
        {
            // Both save methods call Logger without a null check, so they depend on this
            // assignment having run first.
            this.Logger = controller.Logger;

            return true;
        }

        /// <summary>
        /// Tile情報を保存情報から復元して返却する処理
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="windowID"></param>
        /// <returns></returns>
        public TileInfo RestoreTile(IAppController controller, Guid windowID)
        {
            var confDir = FileUtils.GetWindowConfigDirectory(this, windowID, false);

            // Returns null when account.conf is missing, cannot be read, or deserializes to null;
            // the tile is then created fresh instead of restored.
            var account = this.LoadAccountInfo(controller, confDir);
            if (account != null)
            {
                var tile = new MailCheckerTile();

                WindowControlUtils.ApplyTileControlStylle(
                    new FrameworkElement[]
                    {
                        tile.lblTitle, tile.lblIcon, tile.btnSettings,
                        tile.txtCurrentSubject,
                        tile.txtCurrentMailCount, tile.txtOf, tile.txtMaxMailCount
                    },
                    new SolidColorBrush(controller.Config.ForeGroundColor), new SolidColorBrush(Colors.Gray)
                );
                // This is the view model the MailCheckerTile constructor created, holding the
                // placeholder "no account." name until the next two lines overwrite it.
                var vm = tile.DataContext as MailCheckerTileViewModel;

                //設定反映
                vm.MailInfo.AccountName = account.AccountName;
                vm.MailInfo.Account = account.Account;

                // Starts a background fetch at once, so a restored tile does not wait for its
                // timer's first fetch, which comes about ten minutes later.
                vm.CheckMail(tile);

                // Unlike CreateTile, the window title is the saved account display name.
                return new TileInfo
                {
                    UseAeroGlass = null,
                    BackGroundColor = null,
                    WindowTitle = vm.MailInfo.AccountName,
                    TileContent = tile,
                    TileHeight = 150,
                    TileWidth = 310,
                };
            }
            else
            {
                //Tileが復元できない場合は、新規作成を返却
                return this.CreateTile(controller, null);
            }
        }

        /// <summary>
        /// プロバイダの終了処理
        /// Tileそのものの表示は消さない
        /// </summary>
        /// <param name="controller"></param>
        public void SaveProviderSession(IAppController controller)
        {
            this.Logger.PrintPush(clUtils.log.LogLevel.INFO, "[RssReaderProvider] save provider session");
            // If no SaveTileSession call happened this session, the set is created empty here, and
            // every subfolder with a GUID name is treated as stale and deleted.
            if (this.SavedTileIDList == null)
            {
                this.SavedTileIDList = new HashSet<Guid>();
            }

            var providerConfDir = FileUtils.GetProviderConfigDirectory(this, true);
            // Each subfolder belongs to one tile and is named after that tile's window GUID.
            foreach (var confDir in providerConfDir.GetDirectories())
            {
                try
                {
                    // A folder whose name is not a GUID makes this constructor throw; the empty
                    // catch below then skips it, so that folder is left in place.
                    var tile_id = new Guid(confDir.Name);
                    // Example: if tiles A and B were saved and folders A, B and C exist, only
                    // folder C is deleted.
                    if (!this.SavedTileIDList.Contains(tile_id))
                    {
                        this.Logger.PrintPush(clUtils.log.LogLevel.INFO, "[MailChecker] remove directory removed tile id [" + confDir.FullName + "]");
                        // Deletes the folder and all its files for a tile that was not saved this
                        // session; a failed delete is logged and the log scope is still closed.
                        try
                        {
                            confDir.Delete(true);
                        }
                        catch (Exception ex)
                        {
                            this.Logger.Print(clUtils.log.LogLevel.E, ex.Message);
                        }
                        // Closes the log scope opened just before the delete, whether or not the
                        // delete succeeded.
                        this.Logger.PrintPop();
                    }
                }
                catch (Exception)
                {
                }
            }

            // The next save starts with an empty set, so a tile closed after this save loses its
            // folder then.
            this.SavedTileIDList.Clear();
            // Closes the scope opened at the start of this method.
            this.Logger.PrintPop();
        }

        /// <summary>
        /// タイルの終了処理
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="windowID"></param>
        /// <param name="tile"></param>
        public void SaveTileSession(IAppController controller, Guid windowID, UserControl tile)
        {
            this.Logger.PrintPush(clUtils.log.LogLevel.INFO, "[MailChecker] save tile session id " + windowID.ToString());

            // The tile's DataContext must be a MailCheckerTileViewModel. A tile that has no
            // account writes no files, but its ID is still recorded below, so any folder it
            // already has is kept.
            var vm = tile.DataContext as MailCheckerTileViewModel;
            if (vm.MailInfo != null && vm.MailInfo.Account != null)
            {
                var confDir = FileUtils.GetWindowConfigDirectory(this, windowID, true);
                // The display name is read through vm.AccountName, which returns
                // MailInfo.AccountName.
                this.SaveAccountInfo(controller, confDir, vm.AccountName, vm.MailInfo.Account);
            }

            if (this.SavedTileIDList == null)
            {
                this.SavedTileIDList = new HashSet<Guid>();
            }
            // Recording the ID is what protects this tile's folder from deletion in
            // SaveProviderSession; because the set is a HashSet, saving the same tile twice has no
            // extra effect.
            this.SavedTileIDList.Add(windowID);

            this.Logger.PrintPop();
        }

        /// <summary>
        /// アカウント情報を設定ファイルに保存する
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="confDir"></param>
        /// <param name="accountName"></param>
        /// <param name="account"></param>
        private void SaveAccountInfo(IAppController controller, DirectoryInfo confDir, string accountName, MailAccount account)
        {
            //ファイル名
            var filePath = Path.Combine(confDir.FullName, "accountname.conf");
            // The file names here must match the ones LoadAccountInfo reads: the display name goes
            // in accountname.conf and the MailAccount object in account.conf.
            FileUtils.SaveToJson(accountName, filePath, controller.Logger);

            //アカウント設定の保存
            filePath = Path.Combine(confDir.FullName, "account.conf");
            FileUtils.SaveToJson(account, filePath, controller.Logger);
        }

        /// <summary>
        /// アカウント情報を自設定ファイルから読む
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="confDir"></param>
        /// <returns></returns>
        private MailCheckInfo LoadAccountInfo(IAppController controller, DirectoryInfo confDir)
        {
            try
            {
                //アカウント表示名の読み込み
                var filePath = Path.Combine(confDir.FullName, "accountname.conf");
                // If the name file is missing, the name becomes "", and the tile can still be
                // restored as long as the account file loads.
                var name = new FileInfo(filePath).Exists ? FileUtils.LoadFromJson<string>(filePath, controller.Logger) : "";

                //アカウント設定の読み込み
                filePath = Path.Combine(confDir.FullName, "account.conf");
                var account = new FileInfo(filePath).Exists ? FileUtils.LoadFromJson<MailAccount>(filePath, controller.Logger) : null;

                // The account is the only required part; without it the caller falls back to a new
                // tile.
                if (account == null)
                {
                    return null;
                }

                return new MailCheckInfo
                {
                    AccountName = name,
                    Account = account
                };
            }
            catch (Exception)
            {
                // Any exception while reading either file gives null, so RestoreTile creates a
                // fresh tile instead.
                return null;
            }
        }

        /// <summary>
        /// プロバイダ終了時の処理
        /// </summary>
        public void ShutdownProvider(IAppController controller)
        {
        }

        /// <summary>
        /// タイル終了時の処理
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="windowID"></param>
        /// <param name="tile"></param>
        public void ShutdownTile(IAppController controller, Guid windowID, UserControl tile)
        {
        }
    }
}
