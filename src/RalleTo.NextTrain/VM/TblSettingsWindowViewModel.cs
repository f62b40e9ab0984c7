/*
 * Backs the timetable settings dialog. TblString holds the editable text, and the always-enabled
 * open command replaces it with the contents of a file picked in an open dialog, read with its
 * detected encoding.
 */
using clUtils.gui;

using RalleTo.NextTrain.Utils;

using Microsoft.Win32;

namespace RalleTo.NextTrain.VM
{
	public class TblSettingsWindowViewModel : NotifiableViewModel
	{
		private string _tblString;

		public string TblString
		{
			get => _tblString;
			set
			{
				_tblString = value;
				OnPropertyChanged("TblString");
			}
		}

		public RelayCommand OpenAsCommand
		{
			get; set;
		}

		private void OpenTblFile()
		{
			var dlg = new OpenFileDialog
			{
				Multiselect = false,
				FilterIndex = 1,
				Filter = "NextTrain Data File (*.tbl)|*.tbl|"
						+ "Text File (*.txt)|*.txt|"
						+ "All Files (*.*)|*.*"
			};

			var result = dlg.ShowDialog();
			// A cancelled dialog leaves the current text untouched.
			if (result.HasValue && result.Value)
			{
				string str = NextTrainUtils.LoadTblFile(dlg.FileName, NextTrainUtils.DetectFileEncoding(dlg.FileName));
				TblString = str;
			}
		}

		public TblSettingsWindowViewModel()
		{
			OpenAsCommand = new RelayCommand(x => true, sender => OpenTblFile());
		}
	}
}
