namespace RalleTo.Rss.Resources {
    /// <summary>
    ///   厳密に型指定されたリソース クラスなどを検索するため、文字列を解決するリソース クラス。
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleTo.Rss.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup 操作の現在のスレッドの CurrentUICulture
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
        ///   --count takes a number of articles from 10 to 50. に類似した文字列を検索します。
        /// </summary>
        public static string ARGS_COUNT_INVALID {
            get {
                return ResourceManager.GetString("ARGS_COUNT_INVALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   --interval takes the minutes between fetches: 30, 60, 180 or 360. に類似した文字列を検索します。
        /// </summary>
        public static string ARGS_INTERVAL_INVALID {
            get {
                return ResourceManager.GetString("ARGS_INTERVAL_INVALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   --name is required: give the tile's name, e.g. --name "News". に類似した文字列を検索します。
        /// </summary>
        public static string ARGS_NAME_IS_EMPTY {
            get {
                return ResourceManager.GetString("ARGS_NAME_IS_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   --refreshinterval takes the seconds each article is shown, from 10 to 120. に類似した文字列を検索します。
        /// </summary>
        public static string ARGS_REFRESH_INVALID {
            get {
                return ResourceManager.GetString("ARGS_REFRESH_INVALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   --url is required: give the feed's URL, e.g. --url "https://example.com/feed.xml". に類似した文字列を検索します。
        /// </summary>
        public static string ARGS_URL_IS_EMPTY {
            get {
                return ResourceManager.GetString("ARGS_URL_IS_EMPTY", resourceCulture);
            }
        }
    }
}
