/*
 * Runs the POP3 and IMAP4 mail checkers against tiny local servers that send scripted replies from
 * a fixed three-message mailbox. It checks the fetched IDs, the decoded From and Subject headers,
 * and the tile view model stepping through subjects. It also checks the results for a wrong
 * password, a closed port, and SSL against a plain server. Serve listens on a loopback port chosen
 * by the OS, accepts a single client on a background task and returns the port straight away, so
 * each Fetch needs a server of its own. The headers cover Base64 UTF-8 words split across two
 * encoded words, a Q-encoded ISO-2022-JP word, and a word whose charset is unknown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RalleTo.Mail.Mail;
using RalleTo.Mail.VM;
using Xunit;

namespace RalleToTests
{
    public class MailTests
    {
        private const string USER = "taro";
        private const string PASSWORD = "secret";
        /// <summary>
        /// No Encoding knows this charset name, so the word cannot be decoded and the whole subject
        /// is expected back unchanged.
        /// </summary>
        private const string BROKEN_SUBJECT = "=?X-UNKNOWN?B?VGhpcmQ=?= Third";

        /// <summary>
        /// Each inner array holds the header lines of one message, numbered from 1. X-Note is an
        /// extra header that must not disturb parsing. The first subject's two adjacent encoded
        /// words must join with no space between them, giving the first entry of SUBJECTS.
        /// </summary>
        private static readonly string[][] MAILBOX = new[]
        {
            new[] { "Message-ID: <m1@example.com>", "From: =?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("山田 太郎")) + "?= <yamada@example.com>",
                    "Subject: =?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("会議の")) + "?= =?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("お知らせ")) + "?=",
                    "X-Note: see you." },
            new[] { "Message-ID: <m2@example.com>", "From: Hanako <hanako@example.com>", "Subject: =?ISO-2022-JP?Q?" + QEncode(Jis("予定の確認")) + "?= (2)" },
            new[] { "Message-ID: <m3@example.com>", "From: news@example.com", "Subject: " + BROKEN_SUBJECT },
        };

        private static byte[] Jis(string text)
        {
            // Code-page encodings such as ISO-2022-JP need the provider registered on .NET Core,
            // and this runs from the static MAILBOX initializer, so it registers the provider
            // itself.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding("iso-2022-jp").GetBytes(text);
        }

        /// <summary>
        /// Letters and digits stay as they are, and every other byte becomes =XX in uppercase hex;
        /// for example ESC (0x1B) becomes "=1B" and a space becomes "=20".
        /// </summary>
        private static string QEncode(byte[] bytes) => string.Concat(bytes.Select(b => char.IsAsciiLetterOrDigit((char)b) ? ((char)b).ToString() : $"={b:X2}"));

        /// <summary>
        /// A one-connection mail server on 127.0.0.1: each line it receives is answered by the
        /// given function (null ends the session). Returns its port.
        /// </summary>
        private static int Serve(string greeting, Func<string, string> answer)
        {
            // Port 0 makes the OS pick a free port, read back below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // AcceptTcpClient blocks until the checker connects, so the server runs on a
            // background task while Serve returns the port.
            Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine(greeting);
                    string line, reply;
                    // The session ends when the client closes (ReadLine gives null) or the answer
                    // function gives null; replies are written as they are, so they carry their
                    // own CRLFs and may span several lines.
                    while ((line = reader.ReadLine()) != null && (reply = answer(line)) != null)
                    {
                        writer.Write(reply);
                    }
                }
                // Once the single session is over the listener stops, and later connections to
                // that port are refused.
                listener.Stop();
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static int Pop3Server() => Serve("+OK POP3 ready", line =>
        {
            var words = line.Split(' ');
            switch (words[0])
            {
                case "USER": return "+OK\r\n";
                // Only the second word is compared with PASSWORD; a mismatch gives the -ERR reply
                // the checker must report as AUTH_FAILED.
                case "PASS": return words[1] == PASSWORD ? "+OK logged in\r\n" : "-ERR authentication failed\r\n";
                case "STAT": return $"+OK {MAILBOX.Length} 900\r\n";
                // UIDL n is answered in its single-line form, which is where the expected IDs
                // "uid-1" and "uid-2" come from.
                case "UIDL": return $"+OK {words[1]} uid-{words[1]}\r\n";
                // TOP n returns the headers of message n (1-based) and ends with the ".\r\n"
                // terminator line; the line-count argument is ignored.
                case "TOP": return "+OK\r\n" + string.Concat(MAILBOX[int.Parse(words[1]) - 1].Select(h => h + "\r\n")) + ".\r\n";
                // Any other command, QUIT for instance, ends the session.
                default: return null;
            }
        });

        private static int Imap4Server() => Serve("* OK IMAP4rev1 ready", line =>
        {
            var words = line.Split(' ');
            var tag = words[0];
            // IMAP lines start with a client tag, so the command is the second word and each final
            // reply must echo the tag.
            switch (words[1])
            {
                // The password is expected as the fourth word in double quotes, as LOGIN sends it.
                case "LOGIN": return words[3] == $"\"{PASSWORD}\"" ? $"{tag} OK LOGIN completed\r\n" : $"{tag} NO LOGIN failed\r\n";
                case "SELECT": return $"* {MAILBOX.Length} EXISTS\r\n{tag} OK [READ-WRITE] SELECT completed\r\n";
                case "SEARCH": return $"* SEARCH {string.Join(" ", Enumerable.Range(1, MAILBOX.Length))}\r\n{tag} OK SEARCH completed\r\n";
                case "FETCH":
                    // The header block ends with an empty line; every header here is ASCII, so its
                    // character count equals the byte count that the {n} literal announces.
                    var header = string.Concat(MAILBOX[int.Parse(words[2]) - 1].Select(h => h + "\r\n")) + "\r\n";
                    return $"* {words[2]} FETCH (RFC822.HEADER {{{header.Length}}}\r\n{header})\r\n{tag} OK FETCH completed\r\n";
                case "LOGOUT": return $"* BYE\r\n{tag} OK LOGOUT completed\r\n";
                default: return null;
            }
        });

        private static MailAccount Account(MailServerType type, int port, string password = PASSWORD) =>
            new MailAccount { ServerType = type, ServerName = "127.0.0.1", Port = port, UserName = USER, Password = password, MaxFetchCount = 2 };

        private static readonly string[] SUBJECTS = { "会議のお知らせ", "予定の確認 (2)" };

        /// <summary>
        /// The checker fetches the first two messages, and the tile steps through their subjects.
        /// </summary>
        private static void AssertFetchedAndShown(IMailChecker checker, params string[] mailIDs)
        {
            // Fetch must report success and leave the messages in FetchResult.
            Assert.Equal(MailCheckResult.SUCCEEDED, checker.Fetch());
            var mails = checker.FetchResult.ToArray();
            Assert.Equal(mailIDs, mails.Select(m => m.MailID));
            Assert.Equal(new[] { "山田 太郎 <yamada@example.com>", "Hanako <hanako@example.com>" }, mails.Select(m => m.From));
            Assert.Equal(SUBJECTS, mails.Select(m => m.Subject));

            var vm = new MailCheckerTileViewModel { MailInfo = new MailCheckInfo { AccountName = "Taro", MailBox = mails } };
            // The mail index is 1-based: with two mails MaxMailIndex is 2, and index 1 shows the
            // first subject.
            vm.CurrentMailIndex = 1;

            Assert.Equal(2, vm.MaxMailIndex);
            Assert.Equal(SUBJECTS[0], vm.CurrentMailSubject);
            // NextMail returns the new index and wraps from the last mail back to 1.
            Assert.Equal(2, vm.NextMail());
            Assert.Equal(SUBJECTS[1], vm.CurrentMailSubject);
            Assert.Equal(1, vm.NextMail());
            Assert.Equal(SUBJECTS[0], vm.CurrentMailSubject);
        }

        [Fact]
        public void Pop3CheckerFetchesTheFirstMessagesAndTheTileStepsThroughThem()
        {
            AssertFetchedAndShown(new Pop3MailChecker { Account = Account(MailServerType.POP3, Pop3Server()) }, "uid-1", "uid-2");
        }

        [Fact]
        public void Imap4CheckerFetchesTheFirstMessagesAndTheTileStepsThroughThem()
        {
            // IMAP mail IDs are expected to be the Message-ID header values, while the POP3 ones
            // come from UIDL.
            AssertFetchedAndShown(new Imap4MailChecker { Logger = new clUtils.log.NullLogger(), Account = Account(MailServerType.IMAP4, Imap4Server()) }, "<m1@example.com>", "<m2@example.com>");
        }

        [Fact]
        public void UndecodableSubjectStandsAsItIsAndTheOthersStillDecode()
        {
            var checker = new Pop3MailChecker { Account = Account(MailServerType.POP3, Pop3Server()) };
            // The count is raised after the Account is set so that message 3 with its broken
            // subject is fetched too.
            checker.Account.MaxFetchCount = 3;

            Assert.Equal(MailCheckResult.SUCCEEDED, checker.Fetch());
            Assert.Equal(SUBJECTS.Append(BROKEN_SUBJECT), checker.FetchResult.Select(m => m.Subject));
        }

        [Fact]
        public async Task SslAccountsOpenWithATlsHandshakeBeforeAnyCommand()
        {
            foreach (var checker in new IMailChecker[] { new Pop3MailChecker(), new Imap4MailChecker() })
            {
                // A plain server: its greeting is no TLS answer, and it records what the checker sends first.
                var firstLine = new TaskCompletionSource<string>();
                // The server only records the first line it receives and then closes, so it never
                // answers a TLS handshake.
                var port = Serve("+OK ready", line => { firstLine.TrySetResult(line); return null; });
                checker.Logger = new clUtils.log.NullLogger();
                // Port and UseSsl are set on the account each checker will use; the server type
                // passed here is POP3 for both checkers.
                checker.Account = Account(MailServerType.POP3, port);
                checker.Account.UseSsl = true;

                // The handshake cannot complete against the plain greeting, so the result must be
                // CONNECTION_FAILED.
                Assert.Equal(MailCheckResult.CONNECTION_FAILED, checker.Fetch());
                // A TLS handshake record starts with content type 0x16 followed by major version
                // 0x03; ASCII decoding keeps both bytes as they are. The wait is bounded so the
                // test fails rather than hangs.
                Assert.StartsWith("\u0016\u0003", await firstLine.Task.WaitAsync(TimeSpan.FromSeconds(10)));   // a TLS handshake record, not USER or LOGIN
            }
        }

        [Fact]
        public void WrongPasswordAndNoServerAreReportedForEachProtocol()
        {
            var logger = new clUtils.log.NullLogger();
            // Starting and then stopping a listener yields a port number that was free a moment
            // ago, so connecting to it is refused and gives CONNECTION_FAILED.
            var closedPort = new TcpListener(IPAddress.Loopback, 0);
            closedPort.Start();
            var port = ((IPEndPoint)closedPort.LocalEndpoint).Port;
            closedPort.Stop();

            Assert.Equal(MailCheckResult.AUTH_FAILED, new Pop3MailChecker { Account = Account(MailServerType.POP3, Pop3Server(), "wrong") }.Fetch());
            Assert.Equal(MailCheckResult.AUTH_FAILED, new Imap4MailChecker { Logger = logger, Account = Account(MailServerType.IMAP4, Imap4Server(), "wrong") }.Fetch());
            Assert.Equal(MailCheckResult.CONNECTION_FAILED, new Pop3MailChecker { Account = Account(MailServerType.POP3, port) }.Fetch());
            Assert.Equal(MailCheckResult.CONNECTION_FAILED, new Imap4MailChecker { Logger = logger, Account = Account(MailServerType.IMAP4, port) }.Fetch());

            // With a null mailbox the tile is expected to show a fixed Japanese message saying
            // that fetching mail failed.
            var tile = new MailCheckerTileViewModel { MailInfo = new MailCheckInfo { MailBox = null } };
            Assert.Equal("メールの取得に失敗しました。", tile.CurrentMailSubject);
        }
    }
}
