/*
 * Code-behind for the run-as dialog. OK and Cancel set DialogResult, which is the value
 * App.RunAsMenu_Click reads from ShowDialog.
 */
using System.Windows;

namespace RalleTo.Windows
{
    /// <summary>
    /// RunAsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RunAsWindow : Window
    {
        public RunAsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OK押下時の処理
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window ends ShowDialog with this value; the
            // following Close then has no further effect on the result.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Cancel押下時の処理
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
