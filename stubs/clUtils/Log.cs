// Replaces the outside library clUtils (clUtils.log): a small working stand-in with only the members RalleTo calls.
using System;

namespace clUtils.log
{
    /// <summary>
    /// ログ出力の重要度
    /// </summary>
    public enum LogLevel
    {
        ALL,
        TRACE,
        VERBOSE,
        DEBUG,
        Debug = DEBUG,
        D = DEBUG,
        INFO,
        WARNING,
        E,
        CRITICAL,
    }

    /// <summary>
    /// ログ出力先。PrintPush と PrintPop でログのスコープを入れ子にします。
    /// </summary>
    public interface ILogger
    {
        void Print(LogLevel level, string message);
        void PrintPush(LogLevel level, string message);
        void PrintPop();
    }

    /// <summary>
    /// 出力をすべて破棄するロガー
    /// </summary>
    public class NullLogger : ILogger
    {
        public void Print(LogLevel level, string message) { }
        public void PrintPush(LogLevel level, string message) { }
        public void PrintPop() { }
    }

    public static class LoggerFactory
    {
        /// <summary>
        /// 型名で指定したロガーを生成します。
        /// </summary>
        public static ILogger CreateLogger(string typeName)
        {
            return (ILogger)Activator.CreateInstance(typeof(LoggerFactory).Assembly.GetType(typeName, true));
        }
    }
}
