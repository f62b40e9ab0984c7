namespace RalleTo.MediaPlayer.Resources {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleTo.MediaPlayer.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   「追加」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PLAYLIST_BTN_ADD {
            get {
                return ResourceManager.GetString("PLAYLIST_BTN_ADD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「削除」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PLAYLIST_BTN_REMOVE {
            get {
                return ResourceManager.GetString("PLAYLIST_BTN_REMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「全て削除」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PLAYLIST_BTN_REMOVEALL {
            get {
                return ResourceManager.GetString("PLAYLIST_BTN_REMOVEALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「プレイリスト」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PLAYLIST_LABEL_FILES {
            get {
                return ResourceManager.GetString("PLAYLIST_LABEL_FILES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「プレイリスト設定」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PLAYLIST_LABEL_SETTINGS {
            get {
                return ResourceManager.GetString("PLAYLIST_LABEL_SETTINGS", resourceCulture);
            }
        }
    }
}
