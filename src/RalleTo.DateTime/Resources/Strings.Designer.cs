namespace RalleTo.DateTime.Resources {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleTo.DateTime.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ARGS_COUNT_INVALID {
            get {
                return ResourceManager.GetString("ARGS_COUNT_INVALID", resourceCulture);
            }
        }

        public static string ARGS_SOUND_FILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("ARGS_SOUND_FILE_NOT_FOUND", resourceCulture);
            }
        }

        public static string ARGS_SOUND_MISSING {
            get {
                return ResourceManager.GetString("ARGS_SOUND_MISSING", resourceCulture);
            }
        }

        public static string ARGS_TIME_INVALID {
            get {
                return ResourceManager.GetString("ARGS_TIME_INVALID", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_CURRENT_DAY {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_CURRENT_DAY", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_CURRENT_EVERY_MONTH {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_CURRENT_EVERY_MONTH", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_CURRENT_MONTH {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_CURRENT_MONTH", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_CURRENT_NAME {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_CURRENT_NAME", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_CURRENT_TRANSFER {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_CURRENT_TRANSFER", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_CURRENT_WEEK {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_CURRENT_WEEK", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_CURRENT_WEEKDAY {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_CURRENT_WEEKDAY", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_FORMAT {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_FORMAT", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_HOLIDAYS {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_HOLIDAYS", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_MONTH_CULTURE {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_MONTH_CULTURE", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_MONTH_FORMAT {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_MONTH_FORMAT", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_SAMPLE {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_SAMPLE", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_SAMPLE_MONTH {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_SAMPLE_MONTH", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_SAMPLE_TODAY {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_SAMPLE_TODAY", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_TODAY_CULTURE {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_TODAY_CULTURE", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_LABEL_TODAY_FORMAT {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_LABEL_TODAY_FORMAT", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_OPTION_CURRENT_DAY {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_OPTION_CURRENT_DAY", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_OPTION_CURRENT_WEEK {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_OPTION_CURRENT_WEEK", resourceCulture);
            }
        }

        public static string CALENDARSETTINGS_TITLE {
            get {
                return ResourceManager.GetString("CALENDARSETTINGS_TITLE", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_CULTURE {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_CULTURE", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_DATE_FORMAT {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_DATE_FORMAT", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_FORMAT {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_FORMAT", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_NOTE {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_NOTE", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_SAMPLE {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_SAMPLE", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_SAMPLE_DATE {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_SAMPLE_DATE", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_SAMPLE_WEEKDAY {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_SAMPLE_WEEKDAY", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_LABEL_WEEKDAY_FORMAT {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_LABEL_WEEKDAY_FORMAT", resourceCulture);
            }
        }

        public static string FORMATSETTINGS_TITLE {
            get {
                return ResourceManager.GetString("FORMATSETTINGS_TITLE", resourceCulture);
            }
        }

        public static string SETTINGS_ERR_COUNTDOWN_FORMAT {
            get {
                return ResourceManager.GetString("SETTINGS_ERR_COUNTDOWN_FORMAT", resourceCulture);
            }
        }

        public static string SETTINGS_ERR_REMINDER_FORMAT {
            get {
                return ResourceManager.GetString("SETTINGS_ERR_REMINDER_FORMAT", resourceCulture);
            }
        }

        public static string SETTINGS_LABEL_AFTER {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_AFTER", resourceCulture);
            }
        }

        public static string SETTINGS_LABEL_COUNTDOWN {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_COUNTDOWN", resourceCulture);
            }
        }

        public static string SETTINGS_LABEL_PREFIX_COUNTDOWN {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_PREFIX_COUNTDOWN", resourceCulture);
            }
        }

        public static string SETTINGS_LABEL_PREFIX_REMINDER {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_PREFIX_REMINDER", resourceCulture);
            }
        }

        public static string SETTINGS_LABEL_REMINDER {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_REMINDER", resourceCulture);
            }
        }

        public static string SETTINGS_LABEL_TIMER_MINUTES {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_TIMER_MINUTES", resourceCulture);
            }
        }

        public static string SETTINGS_LABEL_TIMER_SECONDS {
            get {
                return ResourceManager.GetString("SETTINGS_LABEL_TIMER_SECONDS", resourceCulture);
            }
        }

        public static string SETTINGS_TIMER_SETTINGS {
            get {
                return ResourceManager.GetString("SETTINGS_TIMER_SETTINGS", resourceCulture);
            }
        }
    }
}
