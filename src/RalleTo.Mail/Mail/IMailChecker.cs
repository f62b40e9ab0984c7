using System.Collections.Generic;
using clUtils.log;

namespace RalleTo.Mail.Mail
{
    /// <summary>
    /// メール確認処理の結果を表す列挙値
    /// </summary>
    public enum MailCheckResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        SUCCEEDED,

        /// <summary>
        /// サーバに接続失敗
        /// </summary>
        CONNECTION_FAILED,

        /// <summary>
        /// 認証失敗（パスワードが違う等）
        /// </summary>
        AUTH_FAILED,

        /// <summary>
        /// メール数の取得に失敗（POP3の場合、STATに対する返事が取得できない）
        /// </summary>
        GET_MAIL_COUNT_FAILED,

        /// <summary>
        /// UIDLの取得に失敗（POP3の場合、UIDLに対する返事が取得できない）
        /// </summary>
        GET_UIDL_FAILED,

        /// <summary>
        /// メールのヘッダが取得できなかった
        /// </summary>
        GET_MAIL_HEADER_FAILED,
    }

    /// <summary>
    /// Only SUCCEEDED means success; every other MailCheckResult names the step that failed. Result
    /// is documented as holding the outcome of Fetch, and FetchResult the mails that Fetch
    /// retrieved.
    /// </summary>
    public interface IMailChecker
    {
        /// <summary>
        /// The caller supplies the logger through this settable property, just as it supplies
        /// Account.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// 確認対象となるアカウント情報
        /// </summary>
        public MailAccount Account { get; set; }

        /// <summary>
        /// Fetchメソッドの結果
        /// </summary>
        public MailCheckResult Result { get; set; }

        /// <summary>
        /// 取得したメール情報
        /// </summary>
        public IEnumerable<MailInfo> FetchResult { get; set; }

        /// <summary>
        /// メール情報のチェックを行う
        /// </summary>
        /// <returns>メール取得結果</returns>
        public MailCheckResult Fetch();
    }
}
