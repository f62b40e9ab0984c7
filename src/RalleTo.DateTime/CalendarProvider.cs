/*
 * Plugs a calendar tile into the host's tile system and keeps one CalendarConfig shared by every
 * tile it creates. The config is loaded once in InitProvider, reached by each CalendarTile through
 * its Owner property, and written back only when the provider session is saved. It comes from
 * calendar.conf in the provider config directory or, when that file is absent, from a holiday JSON
 * resource built into the assembly. Tiles keep no per-window state, so restoring a tile builds a
 * fresh one.
 */
using RalleTo.Controllers;
using RalleTo.DateTime.Resources;
using RalleTo.Plugins;
using RalleTo.Utils;
using System;
using System.IO;
using System.Windows.Controls;
using RalleTo.DateTime.Utils;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization.Json;
using clUtils.util;
using System.Windows;

namespace RalleTo.DateTime
{
    public class CalendarProvider : ITileProvider
    {
        /// <summary>
        /// Passed as the last argument to CalendarUtil.Format for the month label, and
        /// DEFAULT_TODAY_FORMAT fills the same slot for each day's tooltip.
        /// </summary>
        public static readonly string DEFAULT_MONTH_FORMAT = "MMMM";
        public static readonly string DEFAULT_TODAY_FORMAT = "dddd, yyyy-MM-dd";

        public Guid ProviderID => new Guid("{6369B095-E048-4BA5-A4C0-DB4E74C7A06B}");

        public string Name => "Calendar";
        public CalendarConfig GlobalConfig { get; set; }

        public bool InitProvider(IAppController controller)
        {
            try
            {
                // Any exception while reading or parsing the config leads to an empty config with
                // null formats and no holidays, so InitProvider always reports success.
                GlobalConfig = LoadGlobalConfig(controller);
            }
            catch (Exception)
            {
                GlobalConfig = new CalendarConfig();
            }
            return true;
        }
        public TileInfo CreateTile(IAppController controller, string parameter)
        {
            CalendarTile calendar = new CalendarTile();
            // Owner must be set before Init, because Init draws the month at once and reads
            // Owner.GlobalConfig.
            calendar.Owner = this;
            calendar.Init();

            TileInfo info = new TileInfo();
            info.TileContent = calendar;
            info.WindowTitle = Name;
            info.TileWidth = 150;
            info.TileHeight = 150;
            info.UseAeroGlass = null;
            info.BackGroundColor = null;

            return info;
        }

        public TileInfo RestoreTile(IAppController controller, Guid windowID)
        {
            // The window ID is ignored, and a restored calendar is identical to a new one.
            return CreateTile(controller, null);
        }

        public void SaveProviderSession(IAppController controller)
        {
            SaveGlobalConfig(controller);
        }

        public void SaveTileSession(IAppController controller, Guid windowID, UserControl tile)
        {
            // Nothing to do for now.
        }

        public void ShutdownProvider(IAppController controller)
        {
        }
        public void ShutdownTile(IAppController controller, Guid windowID, UserControl tile)
        {
        }
        private CalendarConfig LoadGlobalConfig(IAppController controller)
        {
            string path = Path.Combine(FileUtils.GetProviderConfigDirectory(this, false).FullName, "calendar.conf");
            FileInfo file = new FileInfo(path);
            if (file.Exists)
            {
                return FileUtils.LoadFromJson<CalendarConfig>(path, controller.Logger);
            }
            else
            {
                var assembly = Assembly.GetExecutingAssembly();
                using (var stream = assembly.GetManifestResourceStream("RalleTo.DateTime.Resources.DefaultHolidays.json"))
                {
                    var serializer = new DataContractJsonSerializer(typeof(CalendarConfig));
                    // The embedded resource is deserialized directly here rather than through
                    // FileUtils.LoadFromJson, so the resource name above must match the resource's
                    // logical name in the assembly.
                    return serializer.ReadObject(stream) as CalendarConfig;
                }
            }
        }
        private void SaveGlobalConfig(IAppController controller)
        {
            string path = Path.Combine(FileUtils.GetProviderConfigDirectory(this, true).FullName, "calendar.conf");
            // This writes whatever config is current, including one swapped in by a tile's
            // settings dialog.
            FileUtils.SaveToJson(GlobalConfig, path, controller.Logger);
        }
    }
}
