namespace RalleTo.Mail.Mail
{
    /// <summary>
    /// 受信したメールの情報
    /// </summary>
    public class MailInfo
    {
        /// <summary>
        /// メールID
        /// </summary>
        public string MailID { get; set; }

        /// <summary>
        /// 件名
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 差出人
        /// </summary>
        public string From { get; set; }
    }
}
