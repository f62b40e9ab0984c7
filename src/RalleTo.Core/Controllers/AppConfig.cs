/*
 * Holds the user settings for tile windows: which glass effect to use, whether control buttons
 * appear only on mouse-over, the control panel colors, and whether tiles are auto-arranged and
 * with what gap. Only the properties marked DataMember belong to the data contract. Tile windows
 * and the positioning helpers read the live copy through AppControllerProvider.Instance.Config.
 * Clone yields an independent copy, and FilePath gives the settings file location.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media;

using RalleTo.Utils;

namespace RalleTo.Controllers
{
    /// <summary>
    /// アプリケーション起動中の環境設定
    /// </summary>
    [DataContract]
    public class AppConfig
    {
        /// <summary>
        /// 設定ファイル名を取得します。
        /// </summary>
        public static readonly String CONF_FILENAME = "app.conf";

        /// <summary>
        /// 設定ファイルの場所を取得します。
        /// </summary>
        public static String FilePath { 
            // Each read calls GetConfigDirectory with creation on, so reading this property
            // creates the config directory tree if it is missing, but never the file itself. The
            // result is that directory joined with app.conf.
            get { return Path.Combine(FileUtils.GetConfigDirectory(createIfNotExists: true).FullName, CONF_FILENAME); }
        }

        /// <summary>
        /// アクリル効果機能を用いるかどうか
        /// </summary>
        [DataMember]
        public Boolean UseAeroGlass { get; set; }

        /// <summary>
        /// アクリル効果機能を有効にした場合のエフェクトの種類
        /// </summary>
        public enum AeroGlassType
        {
            /// <summary>
            /// 設定がない場合に引き渡される値です。この場合既定の値に設定されます。
            /// </summary>
            UNDEFINED = 0,
            /// <summary>
            /// エフェクトが存在しないウィンドウとして表示されます。
            /// </summary>
            NONE = 1,
            /// <summary>
            /// ウィンドウ単色をベースにしたブラーエフェクトが適用されます。(Windows 10, v1803 以前同様)
            /// </summary>
            BLUR_BEHIND = 3,
            /// <summary>
            /// Acrylicエフェクトが適用されます。デスクトップの色や塗り潰された背景の色に合わせてランダムにブラーが適用されます。(Windows 10, v1803以上)
            /// </summary>
            ACRYLIC = 4,
        }

        /// <summary>
        /// アクリル効果機能の効果エフェクト
        /// </summary>
        [DataMember]
        public AeroGlassType AeroglassEffectType { get; set; }

        /// <summary>
        /// タイルウィンドウマウスオーバーでのみ操作ボタンを操作出来るかどうか
        /// </summary>
        [DataMember]
        public Boolean ShowButtonMouseoverOnly { get; set; }

        /// <summary>
        /// タイルの操作パネルの文字色
        /// </summary>
        [DataMember]
        public Color ForeGroundColor { get; set; }

        /// <summary>
        /// タイルの操作パネルの背景色
        /// </summary>
        [DataMember]
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// 自動整列をするかどうか
        /// </summary>
        [DataMember]
        public Boolean UseAutoPosition { get; set; }

        /// <summary>
        /// 整列時のタイルの間幅
        /// </summary>
        [DataMember]
        public Double TileMargin { get; set; }

        /// <summary>
        /// このオブジェクトのクローンを取得します。
        /// </summary>
        /// <returns></returns>
        public AppConfig Clone()
        {
            // Copies all seven DataMember properties. Each is a value type (Color is a struct), so
            // the clone shares no state with this object and can be edited without touching it.
            return new AppConfig()
            {
                ShowButtonMouseoverOnly = this.ShowButtonMouseoverOnly,
                BackgroundColor = this.BackgroundColor,
                ForeGroundColor = this.ForeGroundColor,
                TileMargin = this.TileMargin,
                UseAeroGlass = this.UseAeroGlass,
                AeroglassEffectType = this.AeroglassEffectType,
                UseAutoPosition = this.UseAutoPosition,
            };
        }
    }
}
