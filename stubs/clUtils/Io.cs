// Replaces the outside library clUtils (clUtils.io): a small working stand-in with only the members RalleTo calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using clUtils.log;

namespace clUtils.io
{
    /// <summary>
    /// ストリームから行単位で読むための受信バッファ。行末より先に読んだ分を次の読み込みに残します。
    /// </summary>
    public class NetworkStreamBuffer
    {
        public ILogger Logger { get; set; } = new NullLogger();

        internal byte[] ReadBuffer { get; }

        internal List<byte> Pending { get; } = new List<byte>();

        public NetworkStreamBuffer(int size)
        {
            ReadBuffer = new byte[size];
        }
    }

    public static class NetworkStreamUtil
    {
        public static void SendAsciiString(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// CRLFで終わる1行を受信し、改行を除いて返します。行の途中で接続が閉じられた場合は IOException になります。
        /// </summary>
        public static string ReceiveSingleLineString(Stream stream, ref NetworkStreamBuffer buffer)
        {
            while (true)
            {
                var end = IndexOfCrLf(buffer.Pending);
                if (0 <= end)
                {
                    var line = Encoding.UTF8.GetString(buffer.Pending.GetRange(0, end).ToArray());
                    buffer.Pending.RemoveRange(0, end + 2);
                    buffer.Logger.Print(LogLevel.DEBUG, line);
                    return line;
                }
                var read = stream.Read(buffer.ReadBuffer, 0, buffer.ReadBuffer.Length);
                if (read <= 0)
                {
                    throw new IOException("Connection closed before the end of a line.");
                }
                buffer.Pending.AddRange(new ArraySegment<byte>(buffer.ReadBuffer, 0, read));
            }
        }

        /// <summary>
        /// 複数行の応答を終端行(terminator、例えば".\r\n")まで受信し、CRLF区切りで返します。終端行は含めません。
        /// 先頭行が'-'で始まるエラー応答の場合は、その1行だけを返します。
        /// </summary>
        public static string ReceiveMultiLineString(Stream stream, ref NetworkStreamBuffer buffer, string terminator)
        {
            var endLine = terminator.TrimEnd('\r', '\n');
            var line = ReceiveSingleLineString(stream, ref buffer);
            var sb = new StringBuilder(line).Append("\r\n");
            if (line.StartsWith("-"))
            {
                return sb.ToString();
            }
            while ((line = ReceiveSingleLineString(stream, ref buffer)) != endLine)
            {
                // A line that begins with the terminator character is sent with it doubled.
                sb.Append(line.StartsWith(endLine) ? line.Substring(endLine.Length) : line).Append("\r\n");
            }
            return sb.ToString();
        }

        private static int IndexOfCrLf(List<byte> bytes)
        {
            for (int i = 0; i + 1 < bytes.Count; i++)
            {
                if (bytes[i] == '\r' && bytes[i + 1] == '\n') { return i; }
            }
            return -1;
        }
    }
}
