using RalleTo.Rss.Rss;
using RalleTo.Rss.Utils;
using RalleTo.Rss.VM;
using System.Windows;
using System.Windows.Interop;

namespace RalleTo.Rss.Windows
{
	/// <summary>
	/// FeedConfigWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FeedConfigWindow
	{
		public FeedConfigWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// ウインドウがアンロードされた時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// ＯＫボタンを押した時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult makes ShowDialog return true, which the tile treats as
			// acceptance.
			this.DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// キャンセルボタンを押した時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// False tells the caller to skip the reload, though edits to a shared config already
			// took effect.
			this.DialogResult = false;
			this.Close();
		}

	}
}
