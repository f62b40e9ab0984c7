/*
 * Builds and tracks the app's tile windows, each made from content supplied by a plugin. The
 * constructor sets a null logger, an empty window list and default config. Init then reads
 * screens, loads config and plugins. CreateWindow and RestoreWindow look up the plugin by ID, get
 * a TileInfo from it, wrap it in a shown TiledWindow via CreateBaseWindow and record it in
 * WindowStatus. SaveSession writes each window's position as JSON to windows.conf, then asks the
 * providers to save tile and provider state. RestoreSession reads that file back and asks each
 * provider to rebuild its tile under the same window ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using clUtils.log;
using RalleTo.Plugins;
using RalleTo.Utils;
using RalleTo.Windows;

namespace RalleTo.Controllers;
public partial class CoreController : IAppController
{
    /// <summary>
    /// Save and load both join this name to FileUtils.GetConfigDirectory(true), so they read and
    /// write the same file.
    /// </summary>
    private static readonly string RESTORE_WINDOWS_FILENAME = "windows.conf";

    public ILogger Logger { get; internal set; }
    public Screen[] ScreenInfoList { get; private set; }
    public AppConfig Config { get; private set; }
    public IEnumerable<PluginInfo> Providers { get; private set; }

    /// <summary>
    /// Entries are added only by RegisterWindow and removed only by DeleteWindow;
    /// ShutdownAllWindows closes windows without removing entries itself.
    /// </summary>
    private List<ShownWindowInfo> WindowStatus { get; set; }
    /// <summary>
    /// The logger argument replaces the one the constructor set. Providers is null until this
    /// runs, so every window, session and shutdown call needs Init first.
    /// </summary>
    public IAppController Init(ILogger logger)
    {
        Logger = logger;
        InitController();
        return this;
    }
    public void Shutdown()
    {
        ShutdownController();
    }

    /// <summary>
    /// LoadConfig gets the constructor's default Config as its fallback, so a missing or unreadable
    /// config file leaves the defaults in place.
    /// </summary>
    private CoreController InitController()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Controller initialize.");

        ScreenInfoList = Screen.AllScreens;
        Config = LoadConfig(Config);
        Providers = LoadPlugins(GetEntryPointDirectory());

        Logger.PrintPop();
        return this;
    }
    /// <summary>
    /// Windows go first so each provider's ShutdownTile runs before that provider's
    /// ShutdownProvider.
    /// </summary>
    private void ShutdownController()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Controller shutdown.");

        ShutdownAllWindows();
        ShutdownAllPlugins();

        Logger.PrintPop();
    }

    public void SaveSession()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Save session.");

        SaveWindowPositions();
        SaveWindowSessions();
        SavePluginSessions();

        Logger.PrintPop();
    }

    public void RestoreSession()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Restore session.");

        RestoreWindows();

        Logger.PrintPop();
    }

    /// <summary>
    /// Windows are rebuilt from the saved windows.conf, not from current positions, since nothing
    /// is saved here first.
    /// </summary>
    public void RestartWindows()
    {
        ShutdownAllWindows();
        RestoreWindows();
    }

    public TiledWindow CreateWindow(Guid pluginID)
    {
        // Each overload without a guid makes a fresh one, and each without arg passes null.
        return CreateWindow(pluginID, Guid.NewGuid(), null);
    }

    public TiledWindow CreateWindow(Guid pluginID, Guid guid)
    {
        return CreateWindow(pluginID, guid, null);
    }

    public TiledWindow CreateWindow(Guid pluginID, string arg)
    {
        return CreateWindow(pluginID, Guid.NewGuid(), arg);
    }

    public TiledWindow CreateWindow(Guid pluginID, Guid guid, string arg)
    {
        Logger.PrintPush(LogLevel.DEBUG, $"create new window ID [{guid.ToString()}] by plugin [{pluginID.ToString()}]");

        // The first provider with a matching PluginID wins; an unknown ID returns null and
        // registers nothing.
        var pluginInfo = Providers.FirstOrDefault(x =>
        {
            return x.PluginID.Equals(pluginID);
        });

        if (pluginInfo == null)
        {
            // The pop before the early return keeps the PrintPush/PrintPop pairs balanced.
            Logger.PrintPop();
            return null;
        }

        var tile = pluginInfo.Provider.CreateTile(this, arg);

        var wnd = CreateBaseWindow(guid, tile);
        RegisterWindow(pluginID, wnd);

        Logger.PrintPop();
        return wnd;
    }

    public TiledWindow RestoreWindow(Guid pluginID, Guid guid)
    {
        Logger.PrintPush(LogLevel.DEBUG, $"restore window ID [{guid.ToString()}] by plugin [{pluginID.ToString()}]");

        var pluginInfo = Providers.FirstOrDefault(x =>
        {
            return x.PluginID.Equals(pluginID);
        });

        if (pluginInfo == null)
        {
            Logger.PrintPop();
            return null;
        }

        // Passing the same window ID lets the provider find the state it stored under that ID in
        // SaveTileSession.
        var tile = pluginInfo.Provider.RestoreTile(this, guid);

        var wnd = CreateBaseWindow(guid, tile);
        RegisterWindow(pluginID, wnd);

        Logger.PrintPop();
        return wnd;
    }

    public IEnumerable<TiledWindow> GetAllWindowList()
    {
        // Select is deferred, so the sequence reads the live list when enumerated, not when this
        // returns.
        return WindowStatus.Select(x => x.Wnd);
    }

    private void RestoreWindows()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Restore windows");

        try
        {
            // A missing file is caught below and logged at DEBUG, so a first run restores no
            // windows.
            var assignList = LoadWindowPositions();

            foreach (var position in assignList.WindowList)
            {
                Logger.PrintPush(LogLevel.VERBOSE, $"Restore [{position.WindowID}] by [{position.PluginID}] in position ({position.X}, {position.Y})");

                // Each window has its own try, so one failed restore does not stop the rest. A
                // null from RestoreWindow makes the Left assignment throw, which is logged here as
                // a warning.
                try
                {
                    var wnd = RestoreWindow(position.PluginID, position.WindowID);
                    // CreateBaseWindow has already shown the window, so it appears first and is
                    // then moved to its saved spot.
                    wnd.Left = position.X;
                    wnd.Top = position.Y;
                }
                catch (Exception ex)
                {
                    Logger.Print(LogLevel.WARNING, $"Window [{position.WindowID}] restore failed: {ex}");
                }

                // The pop sits outside the try, so it runs whether the restore succeeded or
                // failed.
                Logger.PrintPop();
            }
        }
        catch (FileNotFoundException)
        {
            Logger.Print(LogLevel.DEBUG, "Windows restore info not found.");
        }

        Logger.PrintPop();
    }

    private void ShutdownAllPlugins()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Shutdown plugins.");

        foreach (var plugin in Providers)
        {
            Logger.PrintPush(LogLevel.VERBOSE, $"Shutdown plugin [{plugin.PluginName}] [{plugin.PluginID}].");

            plugin.Provider.ShutdownProvider(this);

            Logger.PrintPop();
        }

        Logger.PrintPop();
    }
    private void ShutdownAllWindows()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Shutdown Tiles.");

        // Iterating a copy keeps the loop valid if WindowStatus changes while windows close.
        var windowList = WindowStatus.ToArray();
        foreach (var wndInfo in windowList)
        {
            Logger.PrintPush(LogLevel.VERBOSE, $"Shutdown Window [{wndInfo.WindowID}] owned by plugin [{wndInfo.PluginID}].");

            // First throws if no provider has the recorded ID. Every registered window came from a
            // provider found in Providers, so a match exists while that list is unchanged.
            Providers.Where(x =>
            {
                return (x.PluginID == wndInfo.PluginID);
            }).First().Provider.ShutdownTile(this, wndInfo.WindowID, WindowControlUtils.GetTileContent(wndInfo.Wnd));
            // Close comes after ShutdownTile, so the provider receives the tile content while the
            // window is still open.
            wndInfo.Wnd.Close();

            Logger.PrintPop();
        }

        Logger.PrintPop();
    }

    private WindowRestoreInfoList LoadWindowPositions()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Restore tile positions.");

        var path = Path.Combine(FileUtils.GetConfigDirectory(true).FullName, RESTORE_WINDOWS_FILENAME);
        var assignList = FileUtils.LoadFromJson<WindowRestoreInfoList>(path, Logger);

        Logger.PrintPop();
        return assignList;
    }
    private void SaveWindowPositions()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Save tile positions.");

        var infoList = CreateWindowPositionList(WindowStatus);
        var filepath = Path.Combine(FileUtils.GetConfigDirectory(true).FullName, RESTORE_WINDOWS_FILENAME);

        FileUtils.SaveToJson(infoList, filepath, Logger);

        Logger.PrintPop();
    }

    /// <summary>
    /// Left and Top become X and Y. For example, a window at Left 100, Top 40 is stored as X 100, Y
    /// 40 and later placed there again. ToArray below captures the values at save time rather than
    /// when serialized.
    /// </summary>
    private WindowRestoreInfoList CreateWindowPositionList(IEnumerable<ShownWindowInfo> windowList)
    {
        var windowRestoreInfoList = windowList.Select(x =>
        {
            return new WindowRestoreInfo()
            {
                PluginID = x.PluginID,
                WindowID = x.WindowID,
                X = x.Wnd.Left,
                Y = x.Wnd.Top
            };
        });

        return new WindowRestoreInfoList() { WindowList = windowRestoreInfoList.ToArray() };
    }

    private void SavePluginSessions()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Save plugin sessions.");

        foreach (var plugin in Providers)
        {
            Logger.PrintPush(LogLevel.VERBOSE, $"Save session plugin [{plugin.PluginName}] [{plugin.PluginID}].");

            plugin.Provider.SaveProviderSession(this);
            Logger.PrintPop();
        }

        Logger.PrintPop();
    }

    private void SaveWindowSessions()
    {
        Logger.PrintPush(LogLevel.DEBUG, "Save tile sessions.");

        foreach (var wndInfo in WindowStatus)
        {
            Logger.PrintPush(LogLevel.VERBOSE, $"Save session [{wndInfo.WindowID}] owned by plugin [{wndInfo.PluginID}].");

            Providers.Where(x =>
            {
                return (x.PluginID == wndInfo.PluginID);
            }).First().Provider.SaveTileSession(this, wndInfo.WindowID, WindowControlUtils.GetTileContent(wndInfo.Wnd));
            Logger.PrintPop();
        }

        Logger.PrintPop();
    }

    /// <summary>
    /// No duplicate check is made; registering the same WindowID twice yields two entries.
    /// </summary>
    private void RegisterWindow(Guid pluginID, TiledWindow wnd)
    {
        Logger.PrintPush(LogLevel.DEBUG, $"register window ID [{wnd.WindowID}] owned by [{pluginID.ToString()}]");
        WindowStatus.Add(new ShownWindowInfo() { PluginID = pluginID, WindowID = wnd.WindowID, Wnd = wnd });
        Logger.PrintPop();
    }
    /// <summary>
    /// RemoveAll drops every entry with the ID, so duplicates go together; true means at least one
    /// was removed. The window itself is not closed here.
    /// </summary>
    public bool DeleteWindow(Guid guid)
    {
        Logger.PrintPush(LogLevel.DEBUG, "remove window ID [" + guid.ToString() + "]");

        var count = WindowStatus.RemoveAll(x =>
        {
            return (x.WindowID == guid);
        });

        Logger.PrintPop();
        return (0 < count);
    }

    /// <summary>
    /// A tile without BackGroundColor gets the config background brush; the default is black at
    /// alpha 128, about half transparent. The tile content goes into the window's contentPanel
    /// grid, and the title is set only when the tile gives one.
    /// </summary>
    TiledWindow CreateBaseWindow(Guid windowID, TileInfo info)
    {
        var useTransparent = false;
        if (info.BackGroundColor is null)
        {
            useTransparent = true;
        }

        var wnd = new TiledWindow() { WindowID = windowID, Background = (useTransparent) ? new SolidColorBrush(Config.BackgroundColor) : info.BackGroundColor, Height = info.TileHeight, Width = info.TileWidth };
        (wnd.FindName("contentPanel") as Grid).Children.Add(info.TileContent);
        if (info.WindowTitle is not null)
        {
            wnd.Title = info.WindowTitle;
        }
        wnd.Show();

        // An explicit effect type wins. Otherwise UseAeroGlass picks BLUR_BEHIND or NONE.
        var aeroType = (Config.AeroglassEffectType is not AppConfig.AeroGlassType.UNDEFINED) ? Config.AeroglassEffectType : (Config.UseAeroGlass) ? AppConfig.AeroGlassType.BLUR_BEHIND : AppConfig.AeroGlassType.NONE;
        // A tile's own UseAeroGlass overrides the config choice. For example, with effect type
        // UNDEFINED and config UseAeroGlass false, aeroType is NONE, but a tile with UseAeroGlass
        // true still calls EnableBlur(NONE).
        if (info.UseAeroGlass.HasValue ? info.UseAeroGlass.Value : (aeroType is not AppConfig.AeroGlassType.NONE))
        {
            wnd.EnableBlur(aeroType);
        }

        return wnd;
    }
    /// <summary>
    /// Unlike Init, a failed load here falls back to fresh defaults rather than to the current
    /// Config.
    /// </summary>
    public void ReloadConfig()
    {
        Config = LoadConfig(CreateDefaultConfig());
    }
    AppConfig CreateDefaultConfig()
    {
        var config = new AppConfig()
        {
            UseAeroGlass = true,
            ForeGroundColor = Colors.White,
            BackgroundColor = Color.FromArgb(128, 0, 0, 0),
            UseAutoPosition = true,
            TileMargin = 10d
        };

        return config;
    }
    /// <summary>
    /// On success the file's config is returned and previousConfig is ignored; any exception
    /// returns a clone of previousConfig instead.
    /// </summary>
    AppConfig LoadConfig(AppConfig previousConfig)
    {
        try
        {
            previousConfig.Clone();
            return FileUtils.LoadFromJson<AppConfig>(AppConfig.FilePath, Logger);
        }
        catch (Exception)
        {
            return previousConfig.Clone();
        }
    }

    /// <summary>
    /// Defaults are set here so Config and the window list are usable before Init replaces the
    /// logger.
    /// </summary>
    public CoreController()
    {
        Logger = clUtils.log.LoggerFactory.CreateLogger("clUtils.log.NullLogger");
        WindowStatus = new List<ShownWindowInfo>();
        Config = CreateDefaultConfig();
    }
}

/// <summary>
/// One saved window in windows.conf: the owning plugin, the window ID passed back to RestoreTile,
/// and Left/Top as X/Y.
/// </summary>
[DataContract]
class WindowRestoreInfo
{
    [DataMember]
    public Guid PluginID { get; set; }
    [DataMember]
    public Guid WindowID { get; set; }
    [DataMember]
    public double X { get; set; }
    [DataMember]
    public double Y { get; set; }
}

/// <summary>
/// Root object of windows.conf, written by SaveWindowPositions and read by LoadWindowPositions.
/// </summary>
[DataContract]
class WindowRestoreInfoList
{
    [DataMember]
    public WindowRestoreInfo[] WindowList { get; set; }
}
