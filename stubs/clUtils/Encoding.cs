// Replaces the outside library clUtils (clUtils.util): a small working stand-in with only the members RalleTo calls.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UtfUnknown;

namespace clUtils.util
{
    public static class EncodingUtils
    {
        static EncodingUtils()
        {
            // Shift_JIS, EUC-JP and ISO-2022-JP are code-page encodings.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// バイト列の日本語エンコーディング(Shift_JIS, EUC-JP, ISO-2022-JP, UTF-8)を判定します。判定できない場合は fallback を返します。
        /// </summary>
        public static Encoding DetectJapanese(byte[] bytes, Encoding fallback)
        {
            var name = CharsetDetector.DetectFromBytes(bytes).Detected?.EncodingName?.ToLowerInvariant();
            switch (name)
            {
                case "shift_jis":
                case "shift-jis":
                    return Encoding.GetEncoding("shift_jis");
                case "euc-jp":
                    return Encoding.GetEncoding("euc-jp");
                case "iso-2022-jp":
                    return Encoding.GetEncoding("iso-2022-jp");
                case "utf-8":
                    return new UTF8Encoding(false);
                default:
                    return DetectByDecoding(bytes) ?? fallback;
            }
        }

        /// <summary>
        /// 検出器が日本語を答えない短いテキスト用: ESCシーケンスがあれば ISO-2022-JP、なければ UTF-8, Shift_JIS, EUC-JP の順に
        /// 不正なバイトなしで復号できた最初のもの。ASCIIだけの場合や、どれも復号できない場合は null を返します。
        /// </summary>
        private static Encoding DetectByDecoding(byte[] bytes)
        {
            if (Array.IndexOf(bytes, (byte)0x1B) >= 0) { return Encoding.GetEncoding("iso-2022-jp"); }
            if (Array.TrueForAll(bytes, b => b < 0x80)) { return null; }
            foreach (var name in new[] { "utf-8", "shift_jis", "euc-jp" })
            {
                try
                {
                    Encoding.GetEncoding(name, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback).GetString(bytes);
                    return name == "utf-8" ? new UTF8Encoding(false) : Encoding.GetEncoding(name);
                }
                catch (DecoderFallbackException) { }
            }
            return null;
        }

        /// <summary>
        /// B方式のMIMEエンコードワード(=?charset?B?...?=)を復号します。それ以外の部分はそのまま残します。
        /// </summary>
        public static string Base64ToString(string src)
        {
            return DecodeWords(src, "B", text => Convert.FromBase64String(text));
        }

        /// <summary>
        /// Q方式のMIMEエンコードワード(=?charset?Q?...?=)を復号します。それ以外の部分はそのまま残します。
        /// </summary>
        public static string QPToString(string src)
        {
            return DecodeWords(src, "Q", text =>
            {
                var bytes = new MemoryStream();
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '=' && i + 2 < text.Length)
                    {
                        bytes.WriteByte(byte.Parse(text.Substring(i + 1, 2), NumberStyles.HexNumber));
                        i += 2;
                    }
                    else
                    {
                        bytes.WriteByte(text[i] == '_' ? (byte)' ' : (byte)text[i]);
                    }
                }
                return bytes.ToArray();
            });
        }

        private static string DecodeWords(string src, string kind, Func<string, byte[]> decode)
        {
            if (src == null) { return null; }
            var word = $@"=\?([^?]+)\?{kind}\?([^?]*)\?=";
            // White space between two adjacent encoded words is not part of the text.
            src = Regex.Replace(src, $@"(?<={word})\s+(?={word})", "", RegexOptions.IgnoreCase);
            return Regex.Replace(src, word, m =>
            {
                // RFC 2047 6.3: a word that cannot be decoded (unknown or unsupported charset, bad base64 or hex) is shown as it stands.
                try { return Encoding.GetEncoding(m.Groups[1].Value).GetString(decode(m.Groups[2].Value)); }
                catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is NotSupportedException) { return m.Value; }
            }, RegexOptions.IgnoreCase);
        }
    }
}
