/*
 * Holds the state of the run-as dialog: the plugin list that App.RunAsMenu_Click fills, the
 * selected index and the launch parameter text. Each setter raises its change notification.
 * Changing the selection also re-raises EnableLaunch, which is computed from the index.
 */
using clUtils.gui;
using System;
using System.Collections.ObjectModel;

namespace RalleTo.VM
{
    /// <summary>
    /// プラグイン情報
    /// </summary>
    public class RunAsPluginInfo
    {
        /// <summary>
        /// プラグインのGUID
        /// </summary>
        public Guid PluginID { get; set; }

        /// <summary>
        /// プラグイン名
        /// </summary>
        public string PluginName { get; set; }
    }

    /// <summary>
    /// 指定して起動画面のビューモデル
    /// </summary>
    public class RunAsWindowViewModel : NotifiableViewModel
    {
        /// <summary>
        /// プラグインリスト
        /// </summary>
        private ObservableCollection<RunAsPluginInfo> _pluginInfoList;

        /// <summary>
        /// 起動パラメータ
        /// </summary>
        private string _launchParameter;

        /// <summary>
        /// 選択中のインデックス
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        /// プラグインリスト
        /// </summary>
        public ObservableCollection<RunAsPluginInfo> PluginList
        {
            get { return _pluginInfoList; }
            set { _pluginInfoList = value; OnPropertyChanged("PluginList"); }
        }

        /// <summary>
        /// 選択中のインデックス
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            // EnableLaunch has no setter, so it is raised here to keep the launch button's enabled
            // state in step with the selection.
            set { _selectedIndex = value; OnPropertyChanged("SelectedIndex"); OnPropertyChanged("EnableLaunch"); }
        }

        /// <summary>
        /// 起動ボタンを有効にするフラグ
        /// </summary>
        public bool EnableLaunch { get { return 0 <= this.SelectedIndex; } }

        /// <summary>
        /// 起動パラメータ
        /// </summary>
        public string LaunchParameter
        {
            get { return _launchParameter; }
            set { _launchParameter = value; OnPropertyChanged("LaunchParameter"); }
        }

        public RunAsWindowViewModel()
        {
            // Created in the constructor so the caller can add plugins immediately after
            // construction.
            this.PluginList = new ObservableCollection<RunAsPluginInfo>();
        }
    }
}
