namespace RalleTo.NextTrain.Resources {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleTo.NextTrain.Resources.Strings", typeof(Strings).Assembly);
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
        ///   NextTrain  (TBL File) に類似した文字列を検索します。
        /// </summary>
        public static string TBLCONFIG_CAPTION {
            get {
                return ResourceManager.GetString("TBLCONFIG_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   文字列データ に類似した文字列を検索します。
        /// </summary>
        public static string TBLCONFIG_DATA_TITLE {
            get {
                return ResourceManager.GetString("TBLCONFIG_DATA_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NextTrain に類似した文字列を検索します。
        /// </summary>
        public static string TBLCONFIG_TITLE {
            get {
                return ResourceManager.GetString("TBLCONFIG_TITLE", resourceCulture);
            }
        }
    }
}
