/*
 * Finds tile plugins by loading every DLL in one directory and creating each class that implements
 * ITileProvider. For each plugin it creates, it calls InitProvider with this controller. A failure
 * in one type or one file is logged as a warning and skipped, so one bad plugin never stops the
 * rest. GetEntryPointDirectory supplies the scanned directory, which is the folder of the assembly
 * holding this code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using clUtils.log;
using RalleTo.Plugins;

namespace RalleTo.Controllers;

public partial class CoreController
{
    IEnumerable<PluginInfo> LoadPlugins(DirectoryInfo baseDir)
    {
        Logger.PrintPush(LogLevel.DEBUG, $"scan plugins in directory [{baseDir.FullName}]");

        var loadedTypes = new List<PluginInfo>();
        // The pattern search covers only the top level of baseDir; subfolders are not scanned.
        foreach (var file in baseDir.GetFiles("*.dll"))
        {
            try
            {
                var assm = Assembly.LoadFrom(file.FullName);
                // The interface itself is excluded, so only concrete or abstract implementers
                // remain; an abstract type or one without a parameterless constructor fails in
                // CreateInstance and lands in the inner catch.
                var types = assm.GetTypes().Where(x => { return (typeof(ITileProvider).IsAssignableFrom(x)) && (x != typeof(ITileProvider)); });
                foreach (var type in types)
                {
                    try
                    {
                        var typeInstance = Activator.CreateInstance(type) as ITileProvider;
                        // A provider returning false is logged and left out, so Providers only
                        // ever holds successfully initialized plugins.
                        if (typeInstance.InitProvider(this))
                        {
                            loadedTypes.Add(new PluginInfo() { PluginLocation = file, PluginID = typeInstance.ProviderID, PluginName = typeInstance.Name, Provider = typeInstance });
                            Logger.Print(LogLevel.VERBOSE, $"plugin id [{typeInstance.ProviderID}], type [{typeInstance.GetType().FullName}] added as [{typeInstance.Name}]");
                        }
                        else
                        {
                            Logger.Print(LogLevel.WARNING, $"plugin id [{typeInstance.ProviderID}], type [{typeInstance.GetType().FullName}] initialize failed.");
                        }
                    }
                    catch (Exception)
                    {
                        Logger.Print(LogLevel.WARNING, "plugin [" + type.FullName + "] failed initialize");
                    }
                }
            }
            catch (Exception)
            {
                Logger.Print(LogLevel.WARNING, "Failed load assembly from [" + file.FullName + "]");
            }
        }

        Logger.PrintPop();
        // If no file yields a plugin, the result is an empty list, not null.
        return loadedTypes;
    }

    /// <summary>
    /// プラグインディレクトリを取得します
    /// </summary>
    DirectoryInfo GetEntryPointDirectory()
    {
        return new FileInfo(Assembly.GetExecutingAssembly().Location).Directory;
    }
}
