/*
 * Checks an IMAP4 mailbox over one TCP connection. Fetch connects, lets the account wrap the
 * socket in TLS if set, reads the greeting, then sends LOGIN, SELECT INBOX, SEARCH ALL, one FETCH
 * RFC822.HEADER for each of the first MaxFetchCount message numbers, and LOGOUT. Each command gets
 * a new tag from the per-instance counter, and ReceiveImap4Responce collects lines up to the
 * tagged completion line, whose second word GetResponceCode reads as the status. One
 * NetworkStreamBuffer is passed by ref through every read. The outcome goes to Result, and on
 * success the parsed headers become MailInfo items in FetchResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using clUtils.log;
using clUtils.io;
using clUtils.util;

namespace RalleTo.Mail.Mail
{
    public class Imap4MailChecker : IMailChecker
    {
        #region Constants

        /// <summary>
        /// 通信タイムアウト時間の初期値
        /// </summary>
        public static readonly int DEFAULT_TIMEOUT_TIME = 1000 * 30;     // ミリ単位なので、30秒

        /// <summary>
        /// 受信バッファサイズの初期値
        /// </summary>
        public static readonly int RECEIVE_BUFFER_LENGTH = 1024 * 4;     // 4Kbytes

        public static readonly string[] NEWLINE = new string[] { "\r\n" };

        #endregion

        #region Properties and Constructors

        public ILogger Logger { get; set; }

        public MailAccount Account { get; set; }

        public MailCheckResult Result { get; set; }

        public IEnumerable<MailInfo> FetchResult { get; set; }

        private int Seq { get; set; }

        private string GetCommandTag()
        {
            // Seq starts at 0 and is never reset, so tags run A000, A001, A002 across all Fetch
            // calls on the same instance. The "000" format pads to three digits; from 1000 on the
            // tag simply grows to four digits.
            return $"A{Seq++:000}";
        }

        #endregion

        #region Public, Protected Methods

        public MailCheckResult Fetch()
        {
            // TcpClientオブジェクトを作成（終了時に接続を閉じる）
            using TcpClient client = new TcpClient();
            // Both timeouts are in milliseconds and apply to every blocking read and write on this
            // connection.
            client.ReceiveTimeout = DEFAULT_TIMEOUT_TIME;
            client.SendTimeout = DEFAULT_TIMEOUT_TIME;

            try
            {
                // サーバーに接続する
                client.Connect(Account.ServerName, Account.Port);

                // One buffer is created per connection and passed by ref to every read below, so
                // all reads on this connection go through the same buffer object.
                NetworkStreamBuffer streamBuffer = new NetworkStreamBuffer(RECEIVE_BUFFER_LENGTH) { Logger = this.Logger };

                // TcpClientからストリームを取得する（SSL/TLSの設定ならサーバ証明書を検証して暗号化する）
                using (Stream stream = this.Account.GetStream(client))
                {

                    // サーバーから受信
                    if (ReceivePrompt(stream, ref streamBuffer, Logger) == false)
                    {
                        // サーバから受け取った文字列が"* OK"で始まらない場合は接続失敗となる
                        return this.Result = MailCheckResult.CONNECTION_FAILED;
                    }

                    // Failures after a good greeting land in the catch below as CONNECTION_FAILED.
                    // No LOGOUT is sent on that path or on the AUTH_FAILED path.
                    try
                    {
                        // ユーザ認証
                        if (AuthUser(this.Account.UserName, this.Account.Password, stream, ref streamBuffer, Logger) == false)
                        {
                            return this.Result = MailCheckResult.AUTH_FAILED;
                        }

                        // INBOXを選択
                        if (SelectMailbox("INBOX", stream, ref streamBuffer, Logger) == false)
                        {
                            // After a successful login but a failed SELECT, the session is closed
                            // politely before reporting GET_MAIL_HEADER_FAILED.
                            Logout(stream, ref streamBuffer, Logger);
                            return this.Result = MailCheckResult.GET_MAIL_HEADER_FAILED;
                        }

                        List<MailInfo> fetchedMailBox = new List<MailInfo>();
                        // Take keeps the first MaxFetchCount IDs in the order the SEARCH reply
                        // lists them; with MaxFetchCount 10 and a reply of 25 IDs, only the first
                        // 10 are fetched. A token that is not an integer makes int.Parse throw,
                        // which ends in CONNECTION_FAILED.
                        foreach (var mailID in SearchMail(stream, ref streamBuffer, Logger).Take(this.Account.MaxFetchCount))
                        {
                            var mailInfo = FetchHeader(int.Parse(mailID), stream, ref streamBuffer, Logger);
                            fetchedMailBox.Add(mailInfo);
                        }

                        Logout(stream, ref streamBuffer, Logger);

                        // FetchResult is assigned only here, so on every failure path it keeps
                        // whatever a previous call left in it.
                        this.FetchResult = fetchedMailBox;
                        return this.Result = MailCheckResult.SUCCEEDED;
                    }
                    catch (Exception)
                    {
                        return this.Result = MailCheckResult.CONNECTION_FAILED;
                    }
                }
            }
            catch (Exception)
            {
                // サーバに接続できない場合も接続失敗となる
                return this.Result = MailCheckResult.CONNECTION_FAILED;
            }
        }

        /// <summary>
        /// サーバから受け取った文字列が"* OK"で始まるかどうか
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="streamBuffer">バッファオブジェクト</param>
        /// <returns>始まる場合はtrue、それ意外はfalse</returns>
        private static bool ReceivePrompt(Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            // The first line the server sends after connecting is its greeting; an untagged "* OK"
            // means it is ready for commands.
            string serverPrompt = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            logger.Print(LogLevel.D, $"RECV>{serverPrompt}");

            return serverPrompt.StartsWith("* OK");
        }

        private bool AuthUser(string userName, string password, Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            //{tag} LOGIN {username} {passwd}
            var tag = GetCommandTag();
            // Both credentials go through QuoteString so that spaces, quotes or backslashes in
            // them stay inside one IMAP argument.
            string message = $"{tag} LOGIN {QuoteString(userName)} {QuoteString(password)}\r\n";
            // The logged form masks the password; only the user name appears in the debug log.
            logger.Print(LogLevel.D, $"SEND>{tag} LOGIN {QuoteString(userName)} ****\r\n");
            NetworkStreamUtil.SendAsciiString(stream, message);

            var responces = ReceiveImap4Responce(tag, stream, ref streamBuffer, logger);
            return GetResponceCode(responces) == "OK";
        }

        /// <summary>
        /// IMAP4の引用文字列に変換する。
        /// </summary>
        /// <param name="value">変換する文字列</param>
        /// <returns>引用符で囲んだ文字列</returns>
        private static string QuoteString(string value)
        {
            // CR and LF are removed so the value cannot end the command line early. Backslashes
            // are doubled before quotes are escaped, otherwise the backslash added for each quote
            // would itself be doubled. Example: a"b\c becomes "a\"b\\c", and null becomes "".
            var escaped = (value ?? "").Replace("\r", "").Replace("\n", "").Replace("\\", "\\\\").Replace("\"", "\\\"");
            return "\"" + escaped + "\"";
        }

        private bool SelectMailbox(string mailboxName, Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            var tag = GetCommandTag();
            // The mailbox name is placed inside quotes as given, with no escaping; the only caller
            // passes "INBOX".
            string message = tag + " SELECT \"" + mailboxName + "\"\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);

            var responces = ReceiveImap4Responce(tag, stream, ref streamBuffer, logger);
            return GetResponceCode(responces) == "OK";
        }

        private IEnumerable<string> SearchMail(Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            var tag = GetCommandTag();
            string message = tag + " SEARCH ALL\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);

            var responces = ReceiveImap4Responce(tag, stream, ref streamBuffer, logger);
            // On a non-OK reply an empty sequence is returned, so Fetch succeeds with an empty
            // FetchResult.
            if (GetResponceCode(responces) == "OK")
            {
                return GetMessageID(responces);
            }
            else return new string[] { };
        }

        private MailInfo FetchHeader(int messageNumber, Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            var tag = GetCommandTag();
            // RFC822.HEADER asks for the header block only, without the body. The header lines
            // arrive as untagged lines in the reply collected below.
            string message = $"{tag} FETCH {messageNumber} RFC822.HEADER\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);
            var responces = ReceiveImap4Responce(tag, stream, ref streamBuffer, logger);

            if (GetResponceCode(responces) == "OK")
            {
                // The whole reply, including the untagged FETCH line and the tagged completion
                // line, goes to the parser; only lines with a colon after the first character
                // become entries.
                var values = CreateHeaderDictionary(responces);
                return new MailInfo()
                {
                    // Fromを取得する。QP方式でエンコードされているので、QP文字列→Base64文字列→UTF-8文字列、と変換する。
                    From = values.ContainsKey("from") ? EncodingUtils.QPToString(EncodingUtils.Base64ToString(values["from"])) : "",

                    // Subjectを取得する。QP方式でエンコードされているので、QP文字列→Base64文字列→UTF-8文字列、と変換する。
                    Subject = values.ContainsKey("subject") ? EncodingUtils.QPToString(EncodingUtils.Base64ToString(values["subject"])) : "",

                    // Message-IDを取得する。QP方式でエンコードされているので、QP文字列→Base64文字列→UTF-8文字列、と変換する。
                    MailID = values.ContainsKey("message-id") ? EncodingUtils.QPToString(EncodingUtils.Base64ToString(values["message-id"])) : "",
                };
            }
            else
            {
                // A non-OK reply yields null, and Fetch adds that null to its list as it is.
                return null;
            }
        }

        private void Logout(Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            var message = GetCommandTag() + " LOGOUT\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);
            // Only one line is read and logged after LOGOUT. The reply is not checked, and the
            // tagged completion line is not waited for.
            var responce = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            logger.Print(LogLevel.D, "RECV<" + responce);
        }

        private string[] ReceiveImap4Responce(string tag, Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            logger.Print(LogLevel.D, $"Responce for tag {tag}");
            List<string> recvString = new List<string>();
            var line = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            logger.Print(LogLevel.D, "RECV<" + line);
            // Lines not starting with the tag are untagged data (for example "* SEARCH 2 5" or
            // header lines) and are kept in order. The tagged line ends the loop and is always the
            // last array element, which GetResponceCode relies on.
            while (line.StartsWith(tag) == false)
            {
                recvString.Add(line);
                line = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
                logger.Print(LogLevel.D, "RECV<" + line);
            }
            recvString.Add(line);
            logger.PrintPop();
            return recvString.ToArray();
        }

        /// <summary>
        /// 受け取ったレスポンスから応答コードを取得する。
        /// </summary>
        /// <param name="responces">IMAP4の受信データ</param>
        /// <returns>レスポンスコード</returns>
        private string GetResponceCode(string[] responces)
        {
            //{tag} OK login succeeded

            var fin = responces[responces.Length - 1].Split(' ');
            // The completion line needs at least three words. "A001 OK LOGIN completed" splits
            // into four and yields "OK", while a bare "A001 OK" yields "", which callers treat as
            // failure.
            if (2 < fin.Length)
            {
                return fin[1];    // OK | NO | BAD
            }
            else
            {
                return "";    // 応答コードが取得できない
            }
        }

        /// <summary>
        /// メールのメッセージID群を返す。
        /// </summary>
        /// <param name="responces">IMAP4の受信データ</param>
        /// <returns>メッセージID群</returns>
        private IEnumerable<string> GetMessageID(string[] responces)
        {
            var result = new List<string>();
            foreach (var responce in responces)
            {
                // The match ignores case. From "* SEARCH 2 5 9" the tokens after index 1 give "2",
                // "5" and "9"; a bare "* SEARCH" adds nothing, and several SEARCH lines are joined
                // in order.
                if (responce.ToLower().StartsWith("* search"))
                {
                    var tokens = responce.Split(' ');
                    for (int i = 2; i < tokens.Length; i++)
                    {
                        result.Add(tokens[i]);
                    }
                }
            }
            return result;
        }



        /// <summary>
        /// ヘッダをキー－値形式Dictionaryにして返す。キーは小文字。
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        private static Dictionary<string, string> CreateHeaderDictionary(string[] headers)
        {
            var values = new Dictionary<string, string>();
            foreach (var item in headers)
            {
                // Lines without a colon, or starting with one, are skipped. The value keeps
                // everything after the first colon, so "X-Note: a:b" gives key "x-note" and value
                // "a:b". If a header name repeats, the first value wins.
                if (0 < item.IndexOf(':'))
                {
                    var index = item.IndexOf(':');
                    var headerName = item.Substring(0, index).Trim().ToLower();
                    var headerValue = item.Substring(index + 1).Trim();
                    if (values.ContainsKey(headerName) == false)
                    {
                        values.Add(headerName, headerValue);
                    }
                }
            }

            return values;
        }

        #endregion
    }
}
