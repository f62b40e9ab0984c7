using System;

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
        public static readonly int DEFAULT_FETCH_COUNT = 10;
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

        #endregion

        #region コンストラクタ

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
            return new MailAccount
            {
                ServerName = this.ServerName,
                ServerType = this.ServerType,
                Port = this.Port,
                UserName = this.UserName,
                Password = this.Password,
                MaxFetchCount = this.MaxFetchCount,
                FetchIntervalMinutes = this.FetchIntervalMinutes,
            };
        }

        #endregion
    }
}
