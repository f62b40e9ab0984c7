/*
 * Declares what plugins get from the host: logger, config, screens and loaded providers, along
 * with calls to create, restore, list and delete windows, and to start, save, restore and shut
 * down the session.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using clUtils.log;
using RalleTo.Plugins;
using RalleTo.Windows;

namespace RalleTo.Controllers;
public interface IAppController
{
    ILogger Logger { get; }
    AppConfig Config { get; }
    Screen[] ScreenInfoList { get; }
    IEnumerable<PluginInfo> Providers { get; }

    /// <summary>
    /// Returns the controller itself, so creation and Init can be chained.
    /// </summary>
    IAppController Init(ILogger logger);
    void Shutdown();
    void SaveSession();
    void RestoreSession();
    void RestartWindows();
    TiledWindow CreateWindow(Guid pluginID);
    TiledWindow CreateWindow(Guid pluginID, Guid guid);
    TiledWindow CreateWindow(Guid pluginID, string arg);
    TiledWindow CreateWindow(Guid pluginID, Guid guid, string arg);
    TiledWindow RestoreWindow(Guid pluginID, Guid guid);
    IEnumerable<TiledWindow> GetAllWindowList();
    bool DeleteWindow(Guid guid);
    void ReloadConfig();

}
