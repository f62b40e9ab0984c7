/*
 * Code-behind for the account settings dialog: OK closes it with DialogResult true and Cancel with
 * false, and the tile reads this through ShowDialog.
 */
using System.Windows;

namespace RalleTo.Mail.Windows
{
    /// <summary>
    /// AccountConfigWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AccountConfigWindow : Window
    {
        public AccountConfigWindow()
        {
            InitializeComponent();
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
