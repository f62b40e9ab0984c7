namespace RalleTo.Mail.Resources {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleTo.Mail.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   既定の CurrentUICulture プロパティをオーバーライドします。
        ///   このストロングタイプのリソース クラスを使用して、すべてのリソース ルックアップ オペレーションに対する
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        ///   メールの取得に失敗しました。
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string ERR_FETCH_ERROR {
            get {
                return ResourceManager.GetString("ERR_FETCH_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウントが設定されていません。
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string ERR_NO_ACCOUNT {
            get {
                return ResourceManager.GetString("ERR_NO_ACCOUNT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールを受信していません
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string ERR_NO_MAIL {
            get {
                return ResourceManager.GetString("ERR_NO_MAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールを取得中です
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string INFO_FETCHING_MAIL {
            get {
                return ResourceManager.GetString("INFO_FETCHING_MAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ポート番号が有効な値ではありません
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_ERR_PORTNUMBER {
            get {
                return ResourceManager.GetString("SETTINGS_ERR_PORTNUMBER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウント名
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_ACCOUNT_NAME {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_ACCOUNT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウント設定
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_ACCOUNT_SETTINGS {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_ACCOUNT_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールサーバホスト名
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_HOSTNAME {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_HOSTNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   IMAP4
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_IMAP4 {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_IMAP4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メール取得件数
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_MAIL_FETCH_COUNT {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_MAIL_FETCH_COUNT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   受信間隔(分)
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_MAIL_FETCH_INTERVAL {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_MAIL_FETCH_INTERVAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワード
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_PASSWORD {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_PASSWORD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   POP3
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_POP3 {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_POP3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ポート番号
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_PORTNUMBER {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_PORTNUMBER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザ名
        ///  を使用して検索されたローカライズされた文字列。
        /// </summary>
        public static string SETTINGS_LABEL_USERNAME {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_USERNAME", resourceCulture);
            }
        }
    }
}
