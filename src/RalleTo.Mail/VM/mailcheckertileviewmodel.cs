/*
 * Holds one account's MailCheckInfo and derives the tile's bound values from it: account name,
 * status glyph, current subject, a 1-based message index and the message count. CheckMail fetches
 * on a new thread with a POP3 or IMAP4 checker. It sets a fetching flag and refreshes every
 * property through the tile's dispatcher before and after the fetch. NextMail cycles through the
 * fetched messages. The tile's timer calls both.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using RalleTo.Controllers;

using RalleTo.Mail.Mail;
using RalleTo.Mail.Resources;
using clUtils.gui;

namespace RalleTo.Mail.VM
{
    public class MailCheckerTileViewModel : NotifiableViewModel
    {
        private static readonly string ICON_MAIL_EMPTY = new string(',', 1);
        private static readonly string ICON_MAIL_RECEIVED = new string('.', 1);
        private static readonly string ICON_MAIL_ERROR = new string('M', 1); //受信未実施

        private MailCheckInfo _mailInfo;
        private int _currentMailIndex;
        /// <summary>
        /// Read by CurrentMailSubject; it is set and cleared on the fetch thread inside CheckMail.
        /// </summary>
        private bool _fetchingMail;

        /// <summary>
        /// メールチェック情報
        /// </summary>
        public MailCheckInfo MailInfo
        {
            get { return _mailInfo; }
            set
            {
                // Every derived property depends on MailInfo, so all of them are re-notified;
                // _currentMailIndex itself is not reset here.
                this._mailInfo = value;
                this.OnPropertyChanged("MailInfo");
                this.OnPropertyChanged("AccountName");
                this.OnPropertyChanged("MailIcon");
                this.OnPropertyChanged("CurrentMailSubject");
                this.OnPropertyChanged("CurrentMailIndex");
                this.OnPropertyChanged("MaxMailIndex");
            }
        }

        /// <summary>
        /// 表示用アカウント名
        /// </summary>
        public string AccountName
        {
            get
            {
                if (this._mailInfo == null)
                {
                    return "";
                }
                return this._mailInfo.AccountName;
            }
        }

        /// <summary>
        /// メール状態アイコン
        /// </summary>
        public string MailIcon
        {
            get
            {
                // MailBox is null before any successful fetch and after a failed one, so both
                // cases show the error glyph; a fetched but empty box shows the empty glyph.
                if (this._mailInfo == null || this._mailInfo.MailBox == null)
                {
                    return ICON_MAIL_ERROR;
                }
                if (0 >= this._mailInfo.MailBox.Count())
                {
                    return ICON_MAIL_EMPTY;
                }
                return ICON_MAIL_RECEIVED;
            }
        }

        /// <summary>
        /// 表示中メールの件名
        /// </summary>
        public string CurrentMailSubject
        {
            get
            {
                // The fetching check comes first, so while a fetch runs the fetching text replaces
                // the subject even when mail is already listed.
                if (this._fetchingMail)
                {
                    return Strings.INFO_FETCHING_MAIL;
                }
                if (this._mailInfo == null)
                {
                    return Strings.ERR_NO_ACCOUNT;
                }
                if (this._mailInfo.MailBox == null)
                {
                    return Strings.ERR_FETCH_ERROR;
                }
                if (this._mailInfo.MailBox.Count() == 0)
                {
                    return Strings.ERR_NO_MAIL;
                }
                // The index is 1-based: with CurrentMailIndex 2, this reads element 1, the second
                // message.
                return this._mailInfo.MailBox.ElementAt(this.CurrentMailIndex - 1).Subject;
            }
        }

        /// <summary>
        /// 表示中メールの番号(1始まり)
        /// </summary>
        public int CurrentMailIndex
        {
            get { return _currentMailIndex; }
            set
            {
                if (this._mailInfo == null)
                {
                    this._currentMailIndex = 0;
                }
                else if (this.MailInfo.MailBox == null)
                {
                    this._currentMailIndex = 0;
                }
                else if (this._mailInfo.MailBox.Count() < value)
                {
                    this._currentMailIndex = this._mailInfo.MailBox.Count();
                }
                else
                {
                    this._currentMailIndex = value;
                }
                this.OnPropertyChanged("CurrentMailIndex");
                this.OnPropertyChanged("CurrentMailSubject");
            }
        }

        /// <summary>
        /// 受信メール件数
        /// </summary>
        public int MaxMailIndex
        {
            get
            {
                if (this._mailInfo == null || this._mailInfo.MailBox == null)
                {
                    return 0;
                }
                if (0 >= this._mailInfo.MailBox.Count())
                {
                    return 0;
                }
                return this._mailInfo.MailBox.Count();
            }
        }

        /// <summary>
        /// 全表示項目の更新通知
        /// </summary>
        public void UpdateDataContext()
        {
            // Needed when MailBox is replaced inside the existing MailInfo, because that change
            // does not go through the MailInfo setter that would otherwise raise these
            // notifications.
            this.OnPropertyChanged("MailInfo");
            this.OnPropertyChanged("AccountName");
            this.OnPropertyChanged("MailIcon");
            this.OnPropertyChanged("CurrentMailSubject");
            this.OnPropertyChanged("CurrentMailIndex");
            this.OnPropertyChanged("MaxMailIndex");
        }

        /// <summary>
        /// 別スレッドでメールを受信する
        /// </summary>
        /// <param name="tile"></param>
        public void CheckMail(MailCheckerTile tile)
        {
            // Without an account no thread starts, so the fetching flag stays false and the
            // subject keeps its current text.
            if (this.MailInfo == null || this.MailInfo.Account == null)
            {
                return;
            }

            new Thread(() =>
            {
                this._fetchingMail = true;
                // Invoke blocks the fetch thread until the UI has refreshed, so the fetching text
                // appears before the network work begins.
                tile.Dispatcher.Invoke(new Action(() => this.UpdateDataContext()));

                IMailChecker checker;
                // Any ServerType other than POP3 uses the IMAP4 checker.
                if (this.MailInfo.Account.ServerType == MailServerType.POP3)
                {
                    checker = new Pop3MailChecker();
                }
                else
                {
                    checker = new Imap4MailChecker();
                }

                checker.Logger = AppControllerProvider.Instance.Logger;
                checker.Account = this.MailInfo.Account;
                // Each fetch starts with a new empty list, and on success that list becomes the
                // MailBox.
                checker.FetchResult = new List<MailInfo>();
                if (checker.Fetch() == MailCheckResult.SUCCEEDED)
                {
                    this.MailInfo.MailBox = checker.FetchResult;
                    // This is set after MailBox so the clamp sees the new count; a successful
                    // fetch of zero messages leaves the index at 0.
                    this.CurrentMailIndex = 1;
                }
                else
                {
                    // A null MailBox makes MailIcon return the error glyph, CurrentMailSubject
                    // return the fetch-error text, and MaxMailIndex return 0.
                    this.MailInfo.MailBox = null;
                }

                this._fetchingMail = false;
                tile.Dispatcher.Invoke(new Action(() => this.UpdateDataContext()));
            }).Start();
        }

        /// <summary>
        /// 表示メールを次に進める
        /// </summary>
        /// <returns></returns>
        public int NextMail()
        {
            if (this.MaxMailIndex == 0)
            {
                return 0;
            }
            // Wraps from the last message back to the first. For example, with 3 messages the
            // sequence is 1, 2, 3, 1; when there is no mail the method returns 0 and changes
            // nothing.
            this.CurrentMailIndex = this.CurrentMailIndex == this.MaxMailIndex ? 1 : this.CurrentMailIndex + 1;
            return this.CurrentMailIndex;
        }
    }
}
