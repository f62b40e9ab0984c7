/*
 * Holds the connection settings for one mail account and supplies the stream both checkers talk
 * over. The defaults set by the constructor are POP3, 10 messages per check and a 60-minute
 * interval. Clone gives a separate copy of every property. GetStream turns an already connected
 * TcpClient into either the plain network stream or a TLS stream checked against ServerName.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;

namespace RalleTo.Mail.Mail
{
    /// <summary>
    /// メールサーバの種類を表す列挙値。POP3かIMAP4か
    /// </summary>
    public enum MailServerType
    {
        POP3,
        IMAP4,
    }

    public class MailAccount : ICloneable

    {
        /// <summary>
        /// Used by the constructor as the starting MaxFetchCount, the cap on messages read per
        /// check.
        /// </summary>
        public static readonly int DEFAULT_FETCH_COUNT = 10;
        /// <summary>
        /// Starting value for FetchIntervalMinutes, so 60 means one hour.
        /// </summary>
        public static readonly int DEFAULT_FETCH_INTERVAL = 60;

        #region プロパティ

        /// <summary>
        /// メールサーバの種類（POP3、IMAP4）
        /// </summary>
        public MailServerType ServerType { get; set; }

        /// <summary>
        /// サーバ名
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// ユーザ名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 取得件数の最大値
        /// </summary>
        public int MaxFetchCount { get; set; }

        /// <summary>
        /// フェッチ時間間隔［分］
        /// </summary>
        public int FetchIntervalMinutes { get; set; }

        /// <summary>
        /// SSL/TLSで接続するかどうか（通常はPOP3が995番、IMAP4が993番ポート）
        /// </summary>
        public bool UseSsl { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Port, ServerName, UserName and Password stay at their type defaults (0 and null), and
        /// UseSsl stays false, until set.
        /// </summary>
        public MailAccount()
        {
            this.ServerType = MailServerType.POP3;
            this.MaxFetchCount = DEFAULT_FETCH_COUNT;
            this.FetchIntervalMinutes = DEFAULT_FETCH_INTERVAL;
        }

        #endregion

        #region Public Methods

        // ICloneable interface

        public object Clone()
        {
            // Every one of the eight properties is copied. Strings are immutable, so changing the
            // clone never affects the original.
            return new MailAccount
            {
                ServerName = this.ServerName,
                ServerType = this.ServerType,
                Port = this.Port,
                UserName = this.UserName,
                Password = this.Password,
                MaxFetchCount = this.MaxFetchCount,
                FetchIntervalMinutes = this.FetchIntervalMinutes,
                UseSsl = this.UseSsl,
            };
        }

        /// <summary>
        /// 接続済みのTcpClientから通信に使うストリームを取得する。
        /// UseSslの場合はサーバ証明書をServerNameで検証し、SSL/TLSで暗号化したストリームを返す。
        /// </summary>
        /// <param name="client">サーバに接続済みのTcpClient</param>
        /// <returns>通信に使うストリーム</returns>
        public Stream GetStream(TcpClient client)
        {
            if (this.UseSsl == false)
            {
                // Without TLS the raw NetworkStream is used as is.
                return client.GetStream();
            }

            var sslStream = new SslStream(client.GetStream());
            // The handshake validates the server certificate against ServerName and throws if it
            // fails or the handshake fails. In both checkers that exception reaches the outer
            // catch and becomes CONNECTION_FAILED.
            sslStream.AuthenticateAsClient(this.ServerName);
            // Disposing this SslStream also closes the wrapped network stream, because it was
            // created without the leave-open option.
            return sslStream;
        }

        #endregion
    }
}
