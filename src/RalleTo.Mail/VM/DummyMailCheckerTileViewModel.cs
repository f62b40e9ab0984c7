/*
 * A MailCheckerTileViewModel preloaded with a fixed POP3 account and two sample messages, so its
 * bindings show content without any fetch.
 */
using System.Collections.Generic;
using RalleTo.Mail.Mail;

namespace RalleTo.Mail.VM
{
    public class DummyMailCheckerTileViewModel : MailCheckerTileViewModel
    {
        public DummyMailCheckerTileViewModel()
        {
            var info = new MailCheckInfo
            {
                AccountName = "Dummy Account",
                Account = new MailAccount
                {
                    ServerName = "mail.example.com",
                    Port = 110,
                    ServerType = MailServerType.POP3,
                    MaxFetchCount = 10,
                    FetchIntervalMinutes = 30,

                    UserName = "mailuser",
                    Password = "p@ssw0rd",
                },
                MailBox = new List<MailInfo>
                {
                    new MailInfo
                    {
                        From = "sender@example.com",
                        MailID = "12345",
                        Subject = "Dummy Mail"
                    },
                    new MailInfo
                    {
                        From = "sender@example.com",
                        MailID = "98765",
                        Subject = "Dummy Mail 2"
                    }
                }
            };

            // MailInfo must be set before the index below, because the CurrentMailIndex setter
            // limits its value by the current MailBox and would store 0 if MailInfo were still
            // null.
            this.MailInfo = info;
            // Index 1 selects the first message, so CurrentMailSubject returns "Dummy Mail".
            this.CurrentMailIndex = 1;
        }
    }
}
