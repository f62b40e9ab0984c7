/*
 * Fills the about window with the company name and product version read from the application
 * assembly's file, plus one row per plugin. Each row is a string array of plugin name, file name
 * and product version, bound to the list view.
 */
using RalleTo.Controllers;
using RalleTo.Plugins;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace RalleTo.Windows
{
    /// <summary>
    /// AboutDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();

            // Version details come from the file's version resource, not from assembly attributes.
            var appInfo = FileVersionInfo.GetVersionInfo(typeof(App).Assembly.Location);
            this.txtAuthor.Content = appInfo.CompanyName;
            this.txtVersion.Text = appInfo.ProductVersion;

            var versions = new ObservableCollection<string[]>();
            foreach (var plugin in AppControllerProvider.Instance.Providers)
            {
                // Each plugin's version is read from its own file, found through its full path.
                var info = FileVersionInfo.GetVersionInfo(plugin.PluginLocation.FullName);
                versions.Add(new string[] { plugin.PluginName, plugin.PluginLocation.Name, info.ProductVersion });
            }
            this.pluginVersionView.ItemsSource = versions;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ManualPage_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute opens the link with the system's default handler. Handled stops the
            // hyperlink from also navigating itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
