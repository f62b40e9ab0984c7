/*
 * Reads TBL timetable files. One method guesses the Japanese text encoding from the whole file's
 * bytes, passing BOM-less UTF-8 to the detector, and the other reads the full text with the chosen
 * encoding.
 */
using System.IO;
using System.Text;

using Microsoft.Win32;

namespace RalleTo.NextTrain.Utils
{
	public static class NextTrainUtils
	{
		public static Encoding DetectFileEncoding(string path)
		{
			var fi = new FileInfo(path);
			var all = new byte[fi.Length];
			using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				fs.Read(all, 0, (int)fi.Length);
			}

			return clUtils.util.EncodingUtils.DetectJapanese(all, new UTF8Encoding(false));
		}

		public static string LoadTblFile(string path, Encoding encoding)
		{
			using (var sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read), encoding))
			{
				return sr.ReadToEnd();
			}
		}
	}
}
