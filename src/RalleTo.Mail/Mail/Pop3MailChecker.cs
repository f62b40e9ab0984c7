/*
 * Checks a POP3 mailbox over one TCP connection. Fetch connects, lets the account wrap the socket
 * in TLS if set, reads the "+" greeting, sends USER and PASS, then STAT for the message count. For
 * messages 1 up to the smaller of that count and MaxFetchCount it sends UIDL and TOP n 0. Each
 * reply is judged by its first character, "-" meaning error. Headers become a lowercase-keyed
 * dictionary, from which MailInfo gets From and Subject, with the UIDL as MailID. One
 * NetworkStreamBuffer is shared by ref through all reads, QUIT is sent in a finally block, and the
 * outcome goes to Result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using clUtils.io;
using clUtils.log;
using clUtils.util;

namespace RalleTo.Mail.Mail
{
    /// <summary>
    /// POP3方式でメールチェックを行うクラス
    /// </summary>
    public class Pop3MailChecker : IMailChecker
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

        public Pop3MailChecker()
        {
            // The logger is created from a type name, so Fetch can log without a caller setting
            // one.
            this.Logger = LoggerFactory.CreateLogger("clUtils.log.NullLogger");
        }

        #endregion

        #region Public, Protected Methods

        /// <summary>
        /// メール情報のチェックを行う
        /// </summary>
        /// <returns>メール取得結果</returns>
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
                client.Connect(this.Account.ServerName, this.Account.Port);

                // One buffer is created per connection and passed by ref to every read, so all
                // replies on this connection go through the same buffer object.
                NetworkStreamBuffer streamBuffer = new NetworkStreamBuffer(RECEIVE_BUFFER_LENGTH) { Logger = this.Logger };

                // TcpClientからストリームを取得する（SSL/TLSの設定ならサーバ証明書を検証して暗号化する）
                using (Stream stream = this.Account.GetStream(client))
                {
                    // サーバーから受信
                    if (ReceivePrompt(stream, ref streamBuffer, this.Logger) == false)
                    {
                        // サーバから受け取った文字列が"+"で始まらない場合は接続失敗となる
                        return this.Result = MailCheckResult.CONNECTION_FAILED;
                    }

                    // The finally below sends QUIT on every path after a good greeting, including
                    // AUTH_FAILED and the other early returns. If QUIT itself throws, that
                    // exception replaces the pending return and the outer catch reports
                    // CONNECTION_FAILED.
                    try
                    {
                        // ユーザ認証
                        if (AuthUser(this.Account.UserName, this.Account.Password, stream, ref streamBuffer, Logger) == false)
                        {
                            return this.Result = MailCheckResult.AUTH_FAILED;
                        }

                        // -1 means STAT was refused. A malformed +OK reply parses to 0 and is
                        // treated as an empty mailbox, not as a failure.
                        int mailCount = GetMailCount(stream, ref streamBuffer, Logger);
                        if (mailCount < 0)
                        {
                            return this.Result = MailCheckResult.GET_MAIL_COUNT_FAILED;
                        }

                        // This is the smaller of the two: 25 messages with MaxFetchCount 10 gives
                        // 10, so messages 1 to 10 are read. A MaxFetchCount of 0 or less skips the
                        // loop and gives an empty success.
                        int maxMailCount = mailCount <= this.Account.MaxFetchCount
                                            ? mailCount
                                            : this.Account.MaxFetchCount;

                        var fetchedMailBox = new List<MailInfo>();
                        // 各メールのヘッダ部を取得していく
                        for (int cnt = 1; cnt <= maxMailCount; cnt++)
                        {
                            var mailItem = new MailInfo();
                            // UIDLを取得する
                            string uidl = GetMailUidl(cnt, stream, ref streamBuffer, Logger);
                            // null comes only from a "-" reply. A malformed +OK line gives "" and
                            // the loop goes on with an empty MailID.
                            if (uidl == null)
                            {
                                return this.Result = MailCheckResult.GET_UIDL_FAILED;
                            }

                            mailItem.MailID = uidl;

                            // ヘッダ部を取得する
                            string[] headerList = GetMailHeader(cnt, stream, ref streamBuffer, Logger);
                            // An empty array means the server answered TOP with "-". A successful
                            // reply always has at least its status line, so it is never empty.
                            if (headerList.Length == 0)
                            {
                                return this.Result = MailCheckResult.GET_MAIL_HEADER_FAILED;
                            }

                            // If a header is missing, From or Subject stays null on the MailInfo.
                            var values = CreateHeaderDictionary(headerList);
                            if (values.ContainsKey("from"))
                            {
                                // Fromを取得する。QP方式でエンコードされているので、QP文字列→Base64文字列→UTF-8文字列、と変換する。
                                mailItem.From = EncodingUtils.QPToString(EncodingUtils.Base64ToString(values["from"]));
                            }
                            if (values.ContainsKey("subject"))
                            {
                                // Subjectを取得する。QP方式でエンコードされているので、QP文字列→Base64文字列→UTF-8文字列、と変換する。
                                mailItem.Subject = EncodingUtils.QPToString(EncodingUtils.Base64ToString(values["subject"]));
                            }

                            fetchedMailBox.Add(mailItem);
                        }

                        // FetchResult is assigned only here, so on every failure path it keeps
                        // whatever a previous call left in it.
                        this.FetchResult = fetchedMailBox;
                        return this.Result = MailCheckResult.SUCCEEDED;
                    }
                    catch (Exception ex)
                    {
                        // Errors after the greeting are logged at debug level, while
                        // connection-stage errors in the outer catch use error level.
                        Logger.Print(LogLevel.D, "例外発生： " + ex.ToString() + "\n" + ex.StackTrace.ToString());
                        return this.Result = MailCheckResult.CONNECTION_FAILED;
                    }
                    finally
                    {
                        // 切断
                        Quit(stream, ref streamBuffer, Logger);
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch also takes connect failures and TLS handshake failures from
                // GetStream.
                Logger.Print(LogLevel.E, ex.Message);
                Logger.Print(LogLevel.E, ex.StackTrace);
                return this.Result = MailCheckResult.CONNECTION_FAILED;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 応答メッセージからメール数を解析する
        /// </summary>
        /// <param name="src">応答メッセージ</param>
        /// <returns>メール数</returns>
        private static int ParseMailCount(string src)
        {
            char[] delimiter = { ' ' };
            string[] data = src.Split(delimiter);
            // A STAT reply has exactly three words: "+OK 3 1200" gives 3. Any other word count, or
            // a count that is not an integer, gives 0.
            if (data.Length != 3)
            {
                return 0;
            }

            try
            {
                return int.Parse(data[1]);

            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 応答メッセージからUIDLを解析する。
        /// </summary>
        /// <param name="src">応答メッセージ</param>
        /// <returns>UIDL</returns>
        private static string ParseUIDL(string src)
        {
            char[] delimiter = { ' ' };
            string[] data = src.Split(delimiter);
            // A single-message UIDL reply has three words: "+OK 2 abc" gives "abc". Any other
            // shape gives "".
            if (data.Length != 3)
            {
                return "";
            }

            try
            {
                return data[2].Trim();

            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// メールの情報を取得する
        /// </summary>
        /// <param name="maxCount">取得する件数の最大値</param>
        /// <param name="stream">NetworkStreamオブジェクト</param>
        /// <returns>取得したメール情報</returns>
        private static List<MailInfo> GetMailItems(int maxCount, NetworkStream stream, TaskScheduler taskScheduler)
        {
            ILogger logger = LoggerFactory.CreateLogger("clUtils.log.ConsoleLogger");

            // バッファを初期化
            NetworkStreamBuffer streamBuffer = new NetworkStreamBuffer(RECEIVE_BUFFER_LENGTH);

            var mailList = new List<MailInfo>();
            for (int cnt = 1; cnt <= maxCount; cnt++)
            {
                var newItem = new MailInfo();

                Task.Factory.StartNew(() =>
                {
                    // UIDLを取得する
                    string message = "UIDL " + cnt.ToString() + "\r\n";
                    logger.Print(LogLevel.D, "SEND>" + message);
                    NetworkStreamUtil.SendAsciiString(stream, message);
                    string responce = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
                    logger.Print(LogLevel.D, "RECV>" + responce);
                    if (responce[0] == '-')
                    {
                        throw new Exception();
                    }
                    newItem.MailID = ParseUIDL(responce);
                }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, taskScheduler);

                mailList.Add(newItem);
            }
            return mailList;
        }

        /// <summary>
        /// サーバから受け取った文字列が"+"で始まるかどうか
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="streamBuffer">バッファオブジェクト</param>
        /// <returns>始まる場合はtrue、それ意外はfalse</returns>
        private static bool ReceivePrompt(Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            // If the greeting is an empty string, indexing [0] throws; the outer catch turns that
            // into CONNECTION_FAILED.
            string serverPrompt = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            logger.Print(LogLevel.D, $"RECV>{serverPrompt}");

            // POP3 replies start with "+OK" or "-ERR", so the first character alone decides
            // success.
            return serverPrompt[0] == '+';
        }

        /// <summary>
        /// ユーザ認証を行う
        /// </summary>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="stream">ストリーム</param>
        /// <param name="streamBuffer">バッファオブジェクト</param>
        /// <returns>認証に成功した場合はtrue、それ意外はfalse</returns>
        private static bool AuthUser(string userName, string password, Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            // ユーザ名送信
            string message = "USER " + userName + "\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);
            string responce = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            logger.Print(LogLevel.D, "RECV>" + responce);
            // The USER reply is checked only for a leading "-". PASS is sent only if USER was
            // accepted.
            if (responce[0] == '-')
            {
                // エラー
                return false;
            }

            // パスワード送信
            message = "PASS " + password + "\r\n";
            // The password is masked in the log, and the PASS reply is checked but not logged.
            logger.Print(LogLevel.D, "SEND>PASS ****\r\n");
            NetworkStreamUtil.SendAsciiString(stream, message);
            responce = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            if (responce[0] == '-')
            {
                // エラー
                return false;
            }

            return true;
        }

        /// <summary>
        /// メールの数を取得する
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="streamBuffer">バッファオブジェクト</param>
        /// <returns>メールの数</returns>
        private static int GetMailCount(Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            // STATコマンドを送信
            string message = "STAT\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);
            string responce = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            logger.Print(LogLevel.D, "RECV>" + responce);
            // Any reply not starting with "-" is handed to ParseMailCount, which decides between a
            // real count and 0.
            if (responce[0] != '-')
            {
                return ParseMailCount(responce);
            }
            else
            {
                //エラー
                return -1;
            }
        }

        /// <summary>
        /// メールのUIDLを取得する。
        /// </summary>
        /// <param name="index">メールのインデックス</param>
        /// <param name="stream">ストリーム</param>
        /// <param name="streamBuffer">バッファオブジェクト</param>
        /// <returns>UIDL</returns>
        private static string GetMailUidl(int index, Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            // The argument is the 1-based message number from the Fetch loop.
            string message = "UIDL " + index.ToString() + "\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);
            string responce = NetworkStreamUtil.ReceiveSingleLineString(stream, ref streamBuffer);
            logger.Print(LogLevel.D, "RECV>" + responce);
            if (responce[0] != '-')
            {
                return ParseUIDL(responce);
            }
            else
            {
                // エラー
                return null;
            }
        }

        /// <summary>
        /// メールのヘッダ部を取得する
        /// </summary>
        /// <param name="index">メールのインデックス</param>
        /// <param name="stream">ストリーム</param>
        /// <param name="streamBuffer">バッファオブジェクト</param>
        /// <returns>メールのヘッダ部</returns>
        private static string[] GetMailHeader(int index, Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            // ※ヘッダ部のみを取得
            string message = "TOP " + index.ToString() + " 0\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            NetworkStreamUtil.SendAsciiString(stream, message);
            string responce = NetworkStreamUtil.ReceiveMultiLineString(stream, ref streamBuffer, ".\r\n");
            logger.Print(LogLevel.D, "RECV>" + responce);
            if (responce[0] != '-')
            {
                // Splitting on CRLF with empty entries removed drops blank lines. The "+OK" status
                // line and the final "." stay in the array, and the header parser skips them
                // unless they contain a colon after the first character.
                return responce.Split(NEWLINE, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                // エラー
                return new string[0];
            }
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

        /// <summary>
        /// サーバに対して切断のコマンドを送る
        /// </summary>
        /// <param name="stream">ストリーム</param>
        private static void Quit(Stream stream, ref NetworkStreamBuffer streamBuffer, ILogger logger)
        {
            // Quitコマンドを送信
            string message = "QUIT\r\n";
            logger.Print(LogLevel.D, "SEND>" + message);
            // The server's reply to QUIT is not read; the stream is closed right after, when Fetch
            // leaves its using block.
            NetworkStreamUtil.SendAsciiString(stream, message);
        }

        #endregion

    }
}
