/*
 * View model for the account settings dialog: it exposes the display name and the MailAccount
 * being edited, maps two booleans onto the account's ServerType, and keeps a port text box in sync
 * with Account.Port. The Account setter fills PortNumberText, and the PortNumberText setter writes
 * into _account. Account must therefore be assigned before the port text or server type is used.
 */
using System.Windows;
using RalleTo.Mail.Mail;
using clUtils.gui;

namespace RalleTo.Mail.VM
{
    public class AccountConfigWindowViewModel : NotifiableViewModel
    {
        /// <summary>
        /// 表示用メールアカウント名
        /// </summary>
        private string _accountName;
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                this._accountName = value;
                this.OnPropertyChanged("AccountName");
            }
        }

        /// <summary>
        /// アカウント設定情報
        /// </summary>
        private MailAccount _account;
        public MailAccount Account
        {
            get { return _account; }
            set
            {
                this._account = value;
                // Setting the account also sets the port text from the account's port, which
                // raises the port-related notifications.
                this.PortNumberText = this._account.Port.ToString();
                this.OnPropertyChanged("Account");
                this.OnPropertyChanged("IsPOP3");
                this.OnPropertyChanged("IsIMAP4");
            }
        }

        /// <summary>
        /// ポート番号入力
        /// </summary>
        string _portNumberText;
        public string PortNumberText
        {
            get { return _portNumberText; }
            set
            {
                this._portNumberText = value;

                //有効な数字なら反映
                int num;
                // Only positive integers are written back to Port. For example, "995" sets Port to
                // 995, while "0", "-5" or "abc" keep the old Port but still keep the typed text.
                if (int.TryParse(value, out num))
                {
                    if (0 < num)
                    {
                        // Writes into the existing account object, which the tile later adopts
                        // when the dialog is confirmed.
                        this._account.Port = num;
                        this.OnPropertyChanged("Account");
                    }
                }

                this.OnPropertyChanged("PortNumberText");
                // Validity is recomputed from the stored text, so it must be notified after every
                // edit.
                this.OnPropertyChanged("ValidPortNumber");
            }
        }

        /// <summary>
        /// ポート番号入力検証
        /// </summary>
        public Visibility ValidPortNumber
        {
            get
            {
                int num;
                // This returns Visible for text that is not a positive integer, including null or
                // empty text, and Hidden otherwise; Hidden still keeps the element's layout space
                // in WPF.
                if (!int.TryParse(this.PortNumberText, out num) || 0 >= num)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// POP3かどうか
        /// </summary>
        public bool IsPOP3
        {
            get
            {
                return (_account.ServerType == MailServerType.POP3);
            }
            set
            {
                // Assigning false is ignored; only an assignment of true changes ServerType, after
                // which both flags are re-notified so the other one reads false.
                if (value)
                {
                    _account.ServerType = MailServerType.POP3;
                    this.OnPropertyChanged("IsPOP3");
                    this.OnPropertyChanged("IsIMAP4");
                }
            }
        }

        /// <summary>
        /// IMAP4かどうか
        /// </summary>
        public bool IsIMAP4
        {
            get
            {
                return (_account.ServerType == MailServerType.IMAP4);
            }
            set
            {
                if (value)
                {
                    _account.ServerType = MailServerType.IMAP4;
                    this.OnPropertyChanged("IsPOP3");
                    this.OnPropertyChanged("IsIMAP4");
                }
            }
        }

        public AccountConfigWindowViewModel()
        {
        }
    }
}
