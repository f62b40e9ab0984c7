/*
 * Runs the application from a notification-area icon rather than a main window. Startup sets
 * explicit shutdown, initialises the controller provider with a logger, builds the tray icon and
 * its context menu, then restores the session. The menu has one launch entry per plugin provider,
 * tagged with its plugin ID, followed by fixed entries for closing tiles, launching with a
 * parameter, settings, saving the session, about and exit. The close submenu is rebuilt from the
 * current window list each time the menu opens. Tile launch failures are reported as tray
 * notifications, so they rely on the icon having been created.
 */
using clUtils.gui;
using clUtils.log;
using H.NotifyIcon;
using H.NotifyIcon.Core;
using RalleTo.Controllers;
using RalleTo.Plugins;
using RalleTo.Resources;
using RalleTo.VM;
using RalleTo.Windows;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace RalleTo
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Null until OnStartup assigns it. That is why OnExit disposes it with a null check.
        /// LaunchTile uses it to show error balloons.
        /// </summary>
        private TaskbarIcon taskbarIcon;

        /// <summary>
        /// アイコンのパスを指定してアイコンを取得する
        /// </summary>
        /// <param name="iconPath">Resources/Iconsからの相対パス</param>
        /// <returns></returns>
        private Icon LoadIcon(string iconPath)
        {
            // The path is used as a manifest resource name of the executing assembly. The stream
            // is disposed when the using block ends, after the Icon constructor has returned.
            using (var iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(iconPath))
                return new Icon(iconStream);
        }

        /// <summary>
        /// コンテキストメニューの生成
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateContextMenu()
        {
            var ctxMenu = new ContextMenu();

            // 生成
            foreach (var plugin in AppControllerProvider.Instance.Providers)
            {
                // The Tag holds the plugin ID as a boxed Guid, which TileMenu_Click unboxes. The
                // header is the plugin name, which also appears in launch error messages.
                ctxMenu.Items.Add(CreateContextMenuItem(plugin.PluginName, plugin.PluginID, this.TileMenu_Click));
            }

            // ----
            ctxMenu.Items.Add(new Separator());
            // タイルを閉じる
            ctxMenu.Items.Add(new MenuItem() { Header = Strings.CTXMENU_CLOSE_CAPTION });
            // 指定して起動
            ctxMenu.Items.Add(CreateContextMenuItem(Strings.CTXMENU_RUNAS_CAPTION, this.RunAsMenu_Click));
            // パス設定
            ctxMenu.Items.Add(CreateContextMenuItem(Strings.CTXMENU_SETTINGS_CAPTION, this.SettingMenu_Click));
            // セッション保存
            ctxMenu.Items.Add(CreateContextMenuItem(Strings.CTXMENU_SAVE_SESSION_CAPTION, this.SaveSessionMenu_Click));
            // about
            ctxMenu.Items.Add(CreateContextMenuItem(Strings.CTXMENU_ABOUT_CAPTION, this.AboutMenu_Click));
            // exit
            ctxMenu.Items.Add(CreateContextMenuItem(Strings.CTXMENU_EXIT_CAPTION, this.ExitMenu_Click));

            // The close entry has no click handler of its own. On each opening, CtxMenu_Opened
            // finds it by its caption and fills its children.
            ctxMenu.Opened += this.CtxMenu_Opened;

            return ctxMenu;
        }

        /// <summary>
        /// コンテキストメニューに表示するボタンを生成する
        /// </summary>
        /// <param name="header">ボタンキャプション</param>
        /// <param name="clickEvent">押下時のイベントハンドラ</param>
        /// <returns></returns>
        private MenuItem CreateContextMenuItem(string header, RoutedEventHandler clickEvent)
        {
            var menuItem = new MenuItem() { Header = header };
            menuItem.Click += clickEvent;
            return menuItem;
        }
        /// <summary>
        /// コンテキストメニューに表示するボタンを生成する
        /// </summary>
        /// <param name="header">ボタンキャプション</param>
        /// <param name="tag">念のための情報</param>
        /// <param name="clickEvent">押下時のイベントハンドラ</param>
        /// <returns></returns>
        private MenuItem CreateContextMenuItem(string header, object tag, RoutedEventHandler clickEvent)
        {
            // Same as the two-argument overload, but it also stores a tag for the click handler to
            // read back from the sender.
            var menuItem = new MenuItem() { Header = header, Tag = tag };
            menuItem.Click += clickEvent;
            return menuItem;
        }

        /// <summary>
        /// タイルを閉じるためのメニューを生成する
        /// </summary>
        private void CreateCloseTileMenu(MenuItem parent)
        {
            // Clearing first stops entries for windows that have since closed from piling up
            // across openings.
            parent.Items.Clear();
            foreach (var window in AppControllerProvider.Instance.GetAllWindowList())
            {
                // The Tag holds the window object itself, so CloseMenu_Click can close it
                // directly.
                var item = new MenuItem() { Header = window.Title, Tag = window };
                item.Click += CloseMenu_Click;
                parent.Items.Add(item);
            }
            // With no windows open, the submenu has no items and the parent entry is greyed out.
            parent.IsEnabled = 0 < parent.Items.Count;
        }

        /// <summary>
        /// タイルを起動する
        /// </summary>
        /// <param name="pluginName"></param>
        /// <param name="tileID"></param>
        /// <param name="parameter"></param>
        private void LaunchTile(string pluginName, Guid tileID, string parameter)
        {
            try
            {
                // A null parameter selects the parameterless CreateWindow overload. An empty
                // string from the run-as dialog still goes to the overload that takes a parameter.
                if (null != parameter)
                    AppControllerProvider.Instance.CreateWindow(tileID, parameter);
                else
                    AppControllerProvider.Instance.CreateWindow(tileID);
            }
            catch (NotAllowMultipleTileException)
            {
                // The duplicate-tile case gets its own message naming the plugin. Any other
                // failure shows the exception text instead.
                taskbarIcon.ShowNotification(Strings.ALERT_TITLE_CREATE_TILE, string.Format(Strings.ALERT_NOTALLOWMULTIPLETILE, pluginName), NotificationIcon.Error);
            }
            catch (Exception ex)
            {
                taskbarIcon.ShowNotification(Strings.ALERT_TITLE_CREATE_TILE, string.Format(Strings.ALERT_EXCEPTION, ex.ToString(), ex.Message), NotificationIcon.Error);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // With no main window, the default mode could end the process when the last tile or
            // dialog closes. Here, shutdown happens only through the exit menu or the startup
            // failure path.
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            try
            {
                // Must run first: CreateContextMenu reads the provider's plugin list, and the menu
                // is built on the next statement.
                this.InitializeApp();

                this.taskbarIcon = new TaskbarIcon()
                {
                    Visibility = Visibility.Visible,
                    Icon = this.LoadIcon(Strings.RESOURCE_TASKTRAY_ICON),
                    ToolTipText = Strings.TASKTRAY_CAPTION,
                    ContextMenu = this.CreateContextMenu(),
                    MenuActivation = PopupActivationMode.LeftOrRightClick
                };
                // A TaskbarIcon made in code only appears once it is created; false keeps efficiency mode off.
                this.taskbarIcon.ForceCreate(false);

                // Runs last, once the provider and tray icon are both in place.
                AppControllerProvider.Instance.RestoreSession();
            }
            catch (Exception ex)
            {
                // Any failure in initialisation, icon creation or session restore shows the
                // exception and ends the application.
                MessageBox.Show(ex.ToString() + "\n\n" + ex.Message, "Application initialization failed", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // The icon is still null if startup failed before it was assigned.
            this.taskbarIcon?.Dispose();
        }

        /// <summary>
        /// Appとしての初期化
        /// </summary>
        /// <returns></returns>
        private void InitializeApp()
        {
            // InitLogger returns a NullLogger, so the provider is initialised with a logger that
            // discards its output.
            AppControllerProvider.Init(InitLogger());
        }

        /// <summary>
        /// ロガーの初期化
        /// </summary>
        /// <returns></returns>
        private ILogger InitLogger()
        {
            return new NullLogger();
        }

        #region イベントハンドラ

        /// <summary>
        /// コンテキストメニュー押下時に発生するイベント
        /// </summary>
        private void CtxMenu_Opened(object sender, RoutedEventArgs e)
        {
            // タスクトレイメニューからCloseの階層に展開するように
            for (int i = 0; i < taskbarIcon.ContextMenu.Items.Count; ++i)
            {
                // Skips the Separator, which is not a MenuItem.
                if (!(taskbarIcon.ContextMenu.Items[i] is MenuItem parent))
                    continue;

                // Header is an object, so Equals compares it with the caption string. The loop
                // stops at the first match.
                if (parent.Header.Equals(Strings.CTXMENU_CLOSE_CAPTION))
                {
                    CreateCloseTileMenu(parent);
                    return;
                }
            }
        }

        /// <summary>
        /// パス設定メニュー押下時に発生するイベント
        /// </summary>
        private void SettingMenu_Click(object sender, RoutedEventArgs e)
        {
            // The window edits a clone, so the live configuration is untouched until
            // SettingWindow's OK saves and reloads it.
            new SettingWindow()
            {
                DataContext = new SettingsWindowViewModel()
                {
                    Config = AppControllerProvider.Instance.Config.Clone()
                }
            }.Show();
        }

        /// <summary>
        /// セッション保存メニュー押下時に発生するイベント
        /// </summary>
        private void SaveSessionMenu_Click(object sender, RoutedEventArgs e)
        {
            AppControllerProvider.Instance.SaveSession();
        }

        /// <summary>
        /// About押下時に発生するイベント
        /// </summary>
        private void AboutMenu_Click(object sender, RoutedEventArgs e)
        {
            new AboutDialog().Show();
        }

        /// <summary>
        /// exit押下時に発生するイベント
        /// </summary>
        private void ExitMenu_Click(object sender, RoutedEventArgs e)
        {
            // The controller is shut down before the WPF application itself.
            AppControllerProvider.Shutdown();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// コンテキストメニュー内のタイル起動メニュー押下時に発生するイベント
        /// </summary>
        private void TileMenu_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            // Header text is the plugin name set in CreateContextMenu, and Tag is unboxed back to
            // the plugin Guid. The null parameter means launch without one.
            this.LaunchTile(menu.Header.ToString(), (Guid)menu.Tag, null);
        }

        /// <summary>
        /// 指定して起動メニュー押下時に発生するイベント
        /// </summary>
        private void RunAsMenu_Click(object sender, RoutedEventArgs e)
        {
            var vm = new RunAsWindowViewModel();
            foreach (var p in AppControllerProvider.Instance.Providers)
                vm.PluginList.Add(new RunAsPluginInfo() { PluginID = p.PluginID, PluginName = p.PluginName });
            var dialog = new RunAsWindow() { DataContext = vm };
            // ShowDialog returns a nullable bool. Only an explicit true from the OK button
            // launches anything; Cancel or closing the window does not.
            if (true == dialog.ShowDialog())
            {
                // The selection is read from the combo box, not from vm.SelectedIndex. If nothing
                // is selected, no tile is launched.
                if (dialog.cbLaunchTile.SelectedItem is RunAsPluginInfo info)
                    this.LaunchTile(info.PluginName, info.PluginID, vm.LaunchParameter);
            }
        }

        /// <summary>
        /// コンテキストメニュー内のタイル閉じるメニュー押下時に発生するイベント
        /// </summary>
        private void CloseMenu_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (null != menu)
            {
                // A sender that is not a MenuItem, or a Tag that is not a TiledWindow, is ignored.
                var window = menu.Tag as Windows.TiledWindow;
                if (null != window)
                    window.Close();
            }
        }

        #endregion
    }
}
