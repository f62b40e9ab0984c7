/*
 * Provides two tile types, wide and square, that show train timetables loaded from a TBL text
 * file. The shared base creates a tile from an optional file path, taken from the parameter string
 * or from the window's config directory. It hands the loaded text to a view model that parses it.
 * Saving runs in two steps: SaveTileSession writes each tile's text to nexttrain.tbl and records
 * its window ID, then SaveProviderSession deletes the config directories whose IDs were not
 * recorded. The recorded set is state shared between those calls, so every open tile must be saved
 * before the provider session.
 */
using clUtils.gui;

using RalleTo.Controllers;
using RalleTo.NextTrain.NextTrain;
using RalleTo.NextTrain.Utils;
using RalleTo.NextTrain.VM;
using RalleTo.Plugins;
using RalleTo.Utils;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace RalleTo.NextTrain
{
	public abstract class AbstractNextTrainProvider : ITileProvider
	{
		public abstract Guid ProviderID
		{
			get;
		}

		public abstract string Name
		{
			get;
		}

		public clUtils.log.ILogger Logger
		{
			get;
			set;
		}

		/// <summary>
		/// Holds the window IDs saved since the last provider save. It is created on first use and
		/// cleared by SaveProviderSession.
		/// </summary>
		protected HashSet<Guid> SavedTileIDList
		{
			get;
			set;
		}

		public bool InitProvider(IAppController controller)
		{
			Logger = controller.Logger;
            // Makes code-page encodings such as Shift_JIS obtainable on .NET Core, which reading
            // Japanese-encoded TBL files can need.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			return true;
		}

		protected abstract TileInfo CreateNextTrainTile(IAppController controller, string tblFilePath);

		public TileInfo CreateTile(IAppController controller, string parameter)
		{
			// A blank parameter gives a tile with no timetable. Otherwise the path comes from the
			// file option, and a parameter without that option also yields null.
			return CreateNextTrainTile(controller, string.IsNullOrWhiteSpace(parameter) ? null : ParseConfig(parameter));
		}

		public TileInfo RestoreTile(IAppController controller, Guid windowID)
		{
			var configDirectory = FileUtils.GetWindowConfigDirectory(this, windowID, false);
			var configFilePath = Path.Combine(configDirectory.FullName, "nexttrain.tbl");
			// A missing directory or file restores the tile empty instead of failing.
			return CreateNextTrainTile(controller, configDirectory.Exists && new FileInfo(configFilePath).Exists ? configFilePath : null);
		}

		public void SaveProviderSession(IAppController controller)
		{
			Logger.PrintPush(clUtils.log.LogLevel.Debug, $"[{nameof(AbstractNextTrainProvider)}] save provider session");

			if (SavedTileIDList == null)
				SavedTileIDList = new HashSet<Guid>();

			var configDirectory = FileUtils.GetProviderConfigDirectory(this, true);
			// Each subdirectory name is read as a window ID. A name that is not a GUID throws in
			// the Guid constructor, and that directory is left alone.
			foreach (var savedConfigDir in configDirectory.GetDirectories())
			{
				try
				{
					Guid savedID = new Guid(savedConfigDir.Name);

					// Example: tiles A and B were saved, and a directory is left over from closed
					// tile C, so only C's directory is removed. If no tile was saved since the
					// last call, deletion is attempted for every GUID-named directory.
					if (!SavedTileIDList.Contains(savedID))
					{
						Logger.PrintPush(clUtils.log.LogLevel.Debug, $"[{nameof(AbstractNextTrainProvider)}] remove directory removed tile id [{savedConfigDir.FullName}]");
						// A failed delete is logged, and the log scope is still closed.
						try
						{
							savedConfigDir.Delete(true);
						}
						catch (Exception ex)
						{
							Logger.Print(clUtils.log.LogLevel.E, ex.Message);
						}
						Logger.PrintPop();
					}
				}
				catch (Exception)
				{
					// ignore continue
				}
			}

			// The next save starts with an empty set, so a tile closed after this save loses its
			// directory then.
			SavedTileIDList.Clear();
			Logger.PrintPop();
		}

		public void SaveTileSession(IAppController controller, Guid windowID, UserControl tile)
		{
			Logger.PrintPush(clUtils.log.LogLevel.Debug, $"[{nameof(AbstractNextTrainProvider)}] save tile session id {windowID.ToString()}");

			var vm = tile.DataContext as NextTrainTileViewModel;

			if (vm != null)
			{
				try
				{
					var configDirectory = FileUtils.GetWindowConfigDirectory(this, windowID, true);
					var configFilePath = Path.Combine(configDirectory.FullName, "nexttrain.tbl");

					// FileMode.Create truncates any earlier file, and the text is written as UTF-8
					// without a byte order mark.
					using (var sw = new StreamWriter(new FileStream(configFilePath, FileMode.Create, FileAccess.Write), new UTF8Encoding(false)))
					{
						sw.Write(vm.TblDataString);
					}
				}
				catch (Exception)
				{
					// ignore continue
				}
			}

			// The ID is recorded even when no view model was found or the write failed, so the
			// tile's existing directory survives the next provider save.
			if (SavedTileIDList == null)
				SavedTileIDList = new HashSet<Guid>();

			SavedTileIDList.Add(windowID);

			Logger.PrintPop();
		}

		public void ShutdownProvider(IAppController controller)
		{
			// Drops the logger; InitProvider sets it again from the controller.
			Logger = null;
		}

		public void ShutdownTile(IAppController controller, Guid windowID, UserControl tile)
		{
		}

		protected string ParseConfig(string parameter)
		{
			clUtils.util.CommandLineOptionDefinition[] optionDefinitions = new[] {
				new clUtils.util.CommandLineOptionDefinition { RequireParam = true, AllowMultiple = false, LongSwitch = "file" }
			};

			var option = clUtils.util.CommandLineUtils.Parse(clUtils.util.CommandLineUtils.ParseCommandLineArgs(parameter), optionDefinitions, false);

			if (option.Options.ContainsKey("file"))
				return option.Options["file"].ElementAt(0);

			return null;
		}
	}

	public class NextTrainLargeProvider : AbstractNextTrainProvider
	{
		public override Guid ProviderID
		{
			get => new Guid("{0F407EC1-9B68-44A6-B35B-482A35A98CCD}");
		}

		public override string Name
		{
			get => "NextTrain (Large)";
		}

		/// <summary>
		/// Builds the wide tile: styles its three departure rows, loads the file text with a
		/// detected encoding, and binds a new view model.
		/// </summary>
		protected override TileInfo CreateNextTrainTile(IAppController controller, string tblFilePath)
		{
			var view = new NextTrainLargeTile { Provider = this };
			WindowControlUtils.ApplyTileControlStylle(
				new FrameworkElement[] { view.TitleLabel, view.NextTrainIconLabel, view.SettingsButton,
						view.DepartureTime0Label, view.DepartureTime1Label, view.DepartureTime2Label,
						view.DepartureName0Label, view.DepartureName1Label, view.DepartureName2Label,
				},
				new SolidColorBrush(controller.Config.ForeGroundColor), new SolidColorBrush(Colors.Gray));

			string tblString = null;
			if (tblFilePath != null)
			{
				try
				{
					// A file that cannot be read leaves the text null, so the view model shows
					// empty slots instead of tile creation failing.
					tblString = NextTrainUtils.LoadTblFile(tblFilePath, NextTrainUtils.DetectFileEncoding(tblFilePath));
				}
				catch (Exception)
				{
					// ignode continue
				}
			}

			// Parser must be assigned before TblDataString, because initializer assignments run in
			// order and the text setter throws when no parser is set.
			view.DataContext = new NextTrainTileViewModel
			{
				Parser = new NextTrainParser { Logger = Logger },
				TblDataString = tblString,
			};

			return new TileInfo
			{
				UseAeroGlass = null,
				WindowTitle = Name,
				BackGroundColor = null,
				TileContent = view,
				TileHeight = 150,
				TileWidth = 310,
			};
		}
	}

	public class NextTrainSmallProvider : AbstractNextTrainProvider
	{
		public override Guid ProviderID
		{
			get => new Guid("{8DECC2DA-0D0D-4AE0-8DE5-02A8BA4D9078}");
		}

		public override string Name
		{
			get => "NextTrain (Small)";
		}

		/// <summary>
		/// Works the same as the wide provider but styles only two departure rows and returns a 150
		/// by 150 tile.
		/// </summary>
		protected override TileInfo CreateNextTrainTile(IAppController controller, string tblFilePath)
		{
			var view = new NextTrainSmallTile { Provider = this };
			WindowControlUtils.ApplyTileControlStylle(
				new FrameworkElement[] { view.TitleLabel, view.NextTrainIconLabel, view.SettingsButton,
						view.DepartureTime0Label, view.DepartureTime1Label,
						view.DepartureName0Label, view.DepartureName1Label,
				},
				new SolidColorBrush(controller.Config.ForeGroundColor), new SolidColorBrush(Colors.Gray));

			string tblString = null;
			if (tblFilePath != null)
			{
				try
				{
					tblString = NextTrainUtils.LoadTblFile(tblFilePath, NextTrainUtils.DetectFileEncoding(tblFilePath));
				}
				catch (Exception)
				{
					// ignode continue
				}
			}

			view.DataContext = new NextTrainTileViewModel
			{
				Parser = new NextTrainParser { Logger = Logger },
				TblDataString = tblString,
			};

			return new TileInfo
			{
				UseAeroGlass = null,
				WindowTitle = Name,
				BackGroundColor = null,
				TileContent = view,
				TileHeight = 150,
				TileWidth = 150,
			};
		}
	}
}
