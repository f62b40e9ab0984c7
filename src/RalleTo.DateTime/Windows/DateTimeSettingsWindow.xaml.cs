/*
 * Date-format dialog whose OK and Cancel only set DialogResult; DateTimeTile copies the edited
 * formats back only when ShowDialog returns true.
 */
using System;
using System.Windows;

namespace RalleTo.DateTime.Windows
{
    /// <summary>
    /// DateTimeSettingsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DateTimeSettingsWindow : Window
    {
        public DateTimeSettingsWindow()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
