using System;
using System.IO;

namespace RalleTo.Plugins
{
    /// <summary>
    /// 多重起動禁止例外。
    /// </summary>
    public class NotAllowMultipleTileException : Exception { }

    /// <summary>
    /// プロバイダのメタデータ。
    /// プロバイダのリストを制御しているアプリケーション側が管理するプロバイダ情報を格納します。
    /// </summary>
    public class PluginInfo
    {
        /// <summary>
        /// プロバイダのID。 全プロバイダに対して一意の値になっているべきです。
        /// </summary>
        public Guid PluginID { get; set; }

        /// <summary>
        /// プロバイダのクラスにアプリケーション側の事情で振られたプロバイダの名前。
        /// アプリケーション側の任意の名前で、プロバイダのアセンブリ情報内の名前とは異なります。
        /// </summary>
        public String PluginName { get; set; }

        /// <summary>
        /// プロバイダのあるディレクトリの場所
        /// 現時点ではディレクトリ直下にビルド生成物が配置されているものとして処理しています。
        /// </summary>
        public FileInfo PluginLocation { get; set; }

        /// <summary>
        /// 読み込まれたプロバイダのオブジェクト
        /// </summary>
        public ITileProvider Provider { get; set; }
    }

    /// <summary>
    /// 表示中のウィンドウの情報
    /// プロバイダが提供するウィンドウ情報も格納しますが、それは<see cref="TileInfo"/>を介して間接的に操作します。
    /// </summary>
    class ShownWindowInfo
    {
        /// <summary>
        /// ウィンドウのID
        /// アプリケーションによって一意に割り振られるため、プロバイダやタイルの種類では管理が出来ません。
        /// </summary>
        public Guid WindowID { get; set; }

        /// <summary>
        /// ウィンドウを作成したプロバイダのID
        /// アプリケーションによって一意に割り振ります。
        /// プロバイダアセンブリに記載されたバージョンとは異なります。
        /// </summary>
        public Guid PluginID { get; set; }

        /// <summary>
        /// ウィンドウのオブジェクト
        /// </summary>
        public Windows.TiledWindow Wnd { get; set; }
    }

    /// <summary>
    /// プロバイダがアプリケーション側に開示する情報
    /// <see cref="Windows.TiledWindow"/>オブジェクトを生成する情報を格納しています。
    /// </summary>
    public class TileInfo
    {
        /// <summary>
        /// タイルに表示するコントロール
        /// </summary>
        public System.Windows.Controls.UserControl TileContent { get; set; }

        /// <summary>
        /// タイルの初期幅
        /// </summary>
        public Double TileWidth { get; set; }

        /// <summary>
        /// タイルの初期高さ
        /// </summary>
        public Double TileHeight { get; set; }

        /// <summary>
        /// タイルの名称
        /// 複数開くことができる場合など、区別に用いられます。
        /// </summary>
        public String WindowTitle { get; set; }

        /// <summary>
        /// タイルの背景色
        /// </summary>
        public System.Windows.Media.Brush BackGroundColor { get; set; }

        /// <summary>
        /// アクリル効果機能の有効、無効
        /// </summary>
        public Boolean? UseAeroGlass { get; set; }
    }
}
