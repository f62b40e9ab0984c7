// Replaces the outside library clUtils (clUtils.util): a small working stand-in with only the members RalleTo calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace clUtils.util
{
    /// <summary>
    /// コマンドラインオプション(--LongSwitch)の定義
    /// </summary>
    public class CommandLineOptionDefinition
    {
        public bool RequireParam { get; set; }
        public bool AllowMultiple { get; set; }
        public string LongSwitch { get; set; }
    }

    /// <summary>
    /// 解析結果。指定されたオプション名(ダッシュなし)とその値の一覧
    /// </summary>
    public class CommandLineParseResult
    {
        public Dictionary<string, List<string>> Options { get; } = new Dictionary<string, List<string>>();
    }

    public static class CommandLineUtils
    {
        /// <summary>
        /// 文字列を空白で引数に分割します。二重引用符で囲んだ部分は空白を含めて一つの引数になります。
        /// </summary>
        public static string[] ParseCommandLineArgs(string commandLine)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, hasArg = false;
            foreach (var ch in commandLine)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    hasArg = true;
                }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (hasArg) { args.Add(current.ToString()); }
                    current.Clear();
                    hasArg = false;
                }
                else
                {
                    current.Append(ch);
                    hasArg = true;
                }
            }
            if (hasArg) { args.Add(current.ToString()); }
            return args.ToArray();
        }

        /// <summary>
        /// 引数をオプション定義に従って解析します。
        /// 値を要するオプションに値がない場合、定義にない引数、許されない重複指定は ArgumentException になります。
        /// </summary>
        /// <param name="allowUnknown">定義にないオプションや引数を無視するかどうか</param>
        public static CommandLineParseResult Parse(IEnumerable<string> args, IEnumerable<CommandLineOptionDefinition> definitions, bool allowUnknown)
        {
            var result = new CommandLineParseResult();
            var list = args.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                var def = list[i].StartsWith("--") ? definitions.FirstOrDefault(d => d.LongSwitch == list[i].Substring(2)) : null;
                if (def == null)
                {
                    if (allowUnknown) { continue; }
                    throw new ArgumentException($"Unknown argument: {list[i]}");
                }
                if (result.Options.ContainsKey(def.LongSwitch) && !def.AllowMultiple)
                {
                    throw new ArgumentException($"--{def.LongSwitch} can be given only once.");
                }
                if (!result.Options.ContainsKey(def.LongSwitch))
                {
                    result.Options.Add(def.LongSwitch, new List<string>());
                }
                if (def.RequireParam)
                {
                    if (list.Count <= i + 1 || list[i + 1].StartsWith("--"))
                    {
                        throw new ArgumentException($"--{def.LongSwitch} requires a value.");
                    }
                    result.Options[def.LongSwitch].Add(list[++i]);
                }
            }
            return result;
        }
    }
}
