/*
 * Code-behind for the settings window. OK writes the edited configuration clone to the config
 * file, has the controller reload it and restarts the tile windows. Cancel just closes, dropping
 * the clone.
 */
using System.Windows;
using RalleTo.Controllers;
using RalleTo.Utils;
using RalleTo.VM;

namespace RalleTo.Windows
{
    /// <summary>
    /// SettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OK押下時の処理
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // DataContext is the view model that App.SettingMenu_Click sets before showing this
            // window.
            var vm = DataContext as SettingsWindowViewModel;

            // 設定値をファイルに出力して再起動
            FileUtils.SaveToJson(vm.Config, AppConfig.FilePath, AppControllerProvider.Instance.Logger);

            // 設定を再時反映されるために再起動する
            var controller = AppControllerProvider.Instance;
            // The file is reloaded before windows restart, so the restarted tiles pick up the
            // values just saved.
            controller.ReloadConfig();
            controller.RestartWindows();

            this.Close();
        }

        /// <summary>
        /// Cancel押下時の処理
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The edits live only in the cloned config, so closing without saving leaves the
            // settings unchanged.
            this.Close();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
