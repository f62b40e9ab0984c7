/*
 * Code-behind for the mail tile. It creates the tile's view model with a placeholder account name.
 * A one-second DispatcherTimer rotates the shown message and starts periodic fetches. The settings
 * button opens the account dialog; a confirmed result is applied and fetched at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RalleTo.Mail.Mail;
using RalleTo.Mail.VM;
using RalleTo.Mail.Windows;

namespace RalleTo.Mail
{
    /// <summary>
    /// MailCheckerTile.xaml の相互作用ロジック
    /// </summary>
    public partial class MailCheckerTile : UserControl
    {
        /// <summary>
        /// Both values are in seconds. The fetch default applies until an account's own interval
        /// replaces it.
        /// </summary>
        private static readonly int DEFAULT_MAIL_FETCH_INTERVAL = 600;
        private static readonly int DEFAULT_MAIL_VIEW_INTERVAL = 10;

        private DispatcherTimer timer;
        private int _remainMailFetch; //次回のメール受信までの残り時間（単位: s)
        private int _remainCurrentMailChange; //次回表示メール切り替えまでの残り時間(単位: s)

        public MailCheckerTile()
        {
            InitializeComponent();
            var vm = new MailCheckerTileViewModel();
            vm.MailInfo = new MailCheckInfo();

            //仮設定
            vm.MailInfo.AccountName = "no account.";

            DataContext = vm;

            _remainMailFetch = DEFAULT_MAIL_FETCH_INTERVAL;
            _remainCurrentMailChange = DEFAULT_MAIL_VIEW_INTERVAL;

            timer = new DispatcherTimer();
            // The timer ticks every 1000 ms, so each tick subtracts one second from both
            // countdowns.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
            // A closed tile stops fetching.
            Unloaded += (sender, e) => timer.Stop();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as MailCheckerTileViewModel;

            MailAccount account;
            // With no account yet, the dialog starts from a new MailAccount prefilled with sample
            // values.
            if (vm.MailInfo.Account == null)
            {
                account = new MailAccount();
                account.ServerName = "example.com";
                account.Port = 110;
                account.UserName = "username@example.com";
                account.Password = "xxx";
            }
            else
            {
                // The dialog edits the object returned by Clone, and the view model's Account is
                // replaced only when the dialog returns true.
                account = vm.MailInfo.Account.Clone() as MailAccount;
            }

            var setttingWindow = new AccountConfigWindow();
            setttingWindow.DataContext = new AccountConfigWindowViewModel()
            {
                AccountName = vm.AccountName,
                Account = account
            };

            var ret = setttingWindow.ShowDialog();
            // ShowDialog returns a nullable bool, and null is treated the same as false.
            if (ret ?? false)
            {
                var dataContext = setttingWindow.DataContext as AccountConfigWindowViewModel;
                vm.MailInfo.AccountName = dataContext.AccountName;
                vm.MailInfo.Account = dataContext.Account;
                vm.CheckMail(this); //メールチェック
                // Restarts the countdown from the account's interval after this immediate check.
                // For example, a 15-minute interval gives 900 seconds.
                this._remainMailFetch = vm.MailInfo.Account.FetchIntervalMinutes * 60;
            }
        }

        private void btnMailTitle_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Timer_Tick(object sender, EventArgs e) //1 second tick
        {
            var vm = DataContext as MailCheckerTileViewModel;

            //表示メール順切り替え
            this._remainCurrentMailChange -= 1;
            // The check is "< 0", so rotation happens on the 11th tick: the countdown goes from 10
            // down to -1 before NextMail runs.
            if (this._remainCurrentMailChange < 0)
            {
                vm.NextMail();
                this._remainCurrentMailChange = DEFAULT_MAIL_VIEW_INTERVAL;
            }

            //メール受信
            this._remainMailFetch -= 1;
            if (this._remainMailFetch < 0)
            {
                vm.CheckMail(this);
                // With no account, CheckMail returns at once and the countdown restarts at 600.
                // Otherwise a 30-minute interval sets it to 1800, and the next fetch comes 1801
                // ticks later.
                this._remainMailFetch = vm.MailInfo.Account != null ? vm.MailInfo.Account.FetchIntervalMinutes * 60 : DEFAULT_MAIL_FETCH_INTERVAL;
            }
        }
    }
}
