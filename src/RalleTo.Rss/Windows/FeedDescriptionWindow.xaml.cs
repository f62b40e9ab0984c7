/*
 * Code-behind for the article detail window: it closes on OK and opens clicked links.
 */
using RalleTo.Rss.Rss;
using RalleTo.Rss.VM;
using System;
using System.Windows;
using System.Windows.Navigation;

namespace RalleTo.Rss.Windows
{
	/// <summary>
	/// FeedDescriptionWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FeedDescriptionWindow
	{
		public FeedDescriptionWindow()
		{
			InitializeComponent();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// Only absolute http or https links are opened, through explorer.exe; the event is
			// marked handled in every case, so other links do nothing.
			if (null != e.Uri && e.Uri.IsAbsoluteUri
				&& (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps))
			{
				System.Diagnostics.Process.Start("explorer.exe", e.Uri.AbsoluteUri);
			}
			e.Handled = true;
		}
	}
}
