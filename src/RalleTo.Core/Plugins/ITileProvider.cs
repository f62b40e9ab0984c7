/*
 * Defines the contract every tile plugin implements, keyed by ProviderID. A false InitProvider
 * keeps the plugin unloaded. The remaining calls build tiles for new or saved window IDs, and save
 * or shut down each tile and the provider.
 */
using System;
using System.Windows.Controls;
using RalleTo.Controllers;

namespace RalleTo.Plugins;
public interface ITileProvider
{
    Guid ProviderID { get; }
    string Name { get; }
    bool InitProvider(IAppController controller);
    void SaveProviderSession(IAppController controller);
    void ShutdownProvider(IAppController controller);
    TileInfo CreateTile(IAppController controller, string parameter);
    TileInfo RestoreTile(IAppController controller, Guid windowID);
    void SaveTileSession(IAppController controller, Guid windowID, UserControl tile);
    void ShutdownTile(IAppController controller, Guid windowID, UserControl tile);
}
