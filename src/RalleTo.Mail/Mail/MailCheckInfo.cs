/*
 * View model binding an account name, its MailAccount settings and the last fetched mails. Each
 * setter stores the value and raises a property change notification, so bound views refresh.
 */
using System.Collections.Generic;
using clUtils.gui;

namespace RalleTo.Mail.Mail
{
    /// <summary>
    /// The notification is raised on every assignment, even when the new value equals the old one.
    /// </summary>
    public class MailCheckInfo : NotifiableViewModel
    {
        /// <summary>
        /// アカウント名
        /// </summary>
        private string _accountName;
        public string AccountName
        {
            get => _accountName;
            set
            {
                _accountName = value;
                OnPropertyChanged(nameof(AccountName));
            }
        }

        /// <summary>
        /// 情報取得設定
        /// </summary>
        private MailAccount _account;
        public MailAccount Account
        {
            get => _account;
            set
            {
                _account = value;
                OnPropertyChanged(nameof(Account));
            }
        }

        private IEnumerable<MailInfo> _mailBox;
        public IEnumerable<MailInfo> MailBox
        {
            get => _mailBox;
            set
            {
                _mailBox = value;
                base.OnPropertyChanged(nameof(MailBox));
            }
        }

        public MailCheckInfo()
        {
            // MailBox starts as an empty list, not null, so bindings can enumerate it before any
            // fetch.
            MailBox = new List<MailInfo>();
        }
    }
}
