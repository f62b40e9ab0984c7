#pragma warning disable 1591

namespace RalleTo.Resources {
    
    
    /// <summary>
    ///   ローカライズされた文字列等を検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   このクラスによって使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleTo.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Failed to create the tile: {1}
        ///{0} のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string ALERT_EXCEPTION {
            get {
                return ResourceManager.GetString("ALERT_EXCEPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   {0} can open only one tile at a time. のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string ALERT_NOTALLOWMULTIPLETILE {
            get {
                return ResourceManager.GetString("ALERT_NOTALLOWMULTIPLETILE", resourceCulture);
            }
        }

        /// <summary>
        ///   Create tile のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string ALERT_TITLE_CREATE_TILE {
            get {
                return ResourceManager.GetString("ALERT_TITLE_CREATE_TILE", resourceCulture);
            }
        }

        /// <summary>
        ///   About のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string CTXMENU_ABOUT_CAPTION {
            get {
                return ResourceManager.GetString("CTXMENU_ABOUT_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   Close のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string CTXMENU_CLOSE_CAPTION {
            get {
                return ResourceManager.GetString("CTXMENU_CLOSE_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   Exit のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string CTXMENU_EXIT_CAPTION {
            get {
                return ResourceManager.GetString("CTXMENU_EXIT_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   Run As... のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string CTXMENU_RUNAS_CAPTION {
            get {
                return ResourceManager.GetString("CTXMENU_RUNAS_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   Save Session のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string CTXMENU_SAVE_SESSION_CAPTION {
            get {
                return ResourceManager.GetString("CTXMENU_SAVE_SESSION_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   Settings... のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string CTXMENU_SETTINGS_CAPTION {
            get {
                return ResourceManager.GetString("CTXMENU_SETTINGS_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   The AppController is already initialized. のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string ERR_CONTROLLER_ALREADY_INITIALIZED {
            get {
                return ResourceManager.GetString("ERR_CONTROLLER_ALREADY_INITIALIZED", resourceCulture);
            }
        }

        /// <summary>
        ///   The AppController object has been removed, or the incorrect application is executing. To resolve the issue, check that the correct application is running, or create an application controller of your own, referring to the default application controller as a template. For more information about your own controller, see the application documentation or contact the app developer.  のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string ERR_CONTROLLER_NOT_FOUND {
            get {
                return ResourceManager.GetString("ERR_CONTROLLER_NOT_FOUND", resourceCulture);
            }
        }

        /// <summary>
        ///   RalleTo.Resources.tasktray.ico のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string RESOURCE_TASKTRAY_ICON {
            get {
                return ResourceManager.GetString("RESOURCE_TASKTRAY_ICON", resourceCulture);
            }
        }

        /// <summary>
        ///   RalleTo のように型指定されたローカライズされた文字列を検索します。
        /// </summary>
        internal static string TASKTRAY_CAPTION {
            get {
                return ResourceManager.GetString("TASKTRAY_CAPTION", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
