/*
 * Builds the per-user settings folders under the roaming application data folder, and reads and
 * writes JSON files with System.Text.Json. The folders nest in three levels: the config root, one
 * folder per provider named by its ProviderID, and one folder per window inside that named by the
 * window ID. Each level calls the one above with the same createIfNotExists flag, so a single call
 * with true creates the whole chain. Both JSON methods wrap their work in a logger
 * PrintPush/PrintPop scope.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace RalleTo.Utils
{
    /// <summary>
    /// ファイル操作で共通の処理をまとめます。
    /// </summary>
    public class FileUtils
    {

        private static readonly string CONF_PATH = "./ObraTo/RalleTo/Config";

        /// <summary>
        /// 設定ファイルを格納するディレクトリのパスを取得します。
        /// ファイルの作成は行いません。
        /// </summary>
        /// <returns>設定ファイルを格納するディレクトリへのパス</returns>
        public static DirectoryInfo GetConfigDirectory(bool createIfNotExists) {
            DirectoryInfo providerConfigDir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), CONF_PATH));
            // Non-short-circuit & evaluates both operands but gives the same result as &&. With
            // createIfNotExists false, a missing directory is returned without being created, so
            // callers must check Exists.
            if (!providerConfigDir.Exists & createIfNotExists)
            {
                providerConfigDir.Create();
            }
            return providerConfigDir;
        }

        /// <summary>
        /// プロバイダついての設定ファイルを格納するディレクトリのパスを取得します。
        /// ファイルの作成は行いません。
        /// </summary>
        /// <param name="provider">プロバイダのオブジェクト</param>
        /// <returns>
        /// プロバイダに関する設定を格納するディレクトリへのパス
        /// </returns>
        public static DirectoryInfo GetProviderConfigDirectory(Plugins.ITileProvider provider, bool createIfNotExists)
        {
            // Format D writes the GUID as 32 hex digits in hyphenated groups without braces, so
            // the folder name is fixed for a given provider.
            DirectoryInfo providerConfigDir = new DirectoryInfo(Path.Combine(GetConfigDirectory(createIfNotExists).FullName, provider.ProviderID.ToString("D")));
            if (!providerConfigDir.Exists & createIfNotExists)
            {
                providerConfigDir.Create();
            }
            return providerConfigDir;
        }

        /// <summary>
        /// ウィンドウごとの設定ファイルを格納するディレクトリのパスを取得します。
        /// ファイルの作成は行いません。
        /// </summary>
        /// <param name="provider">プロバイダのオブジェクト</param>
        /// <param name="wndId">ウィンドウのID</param>
        /// <returns>
        /// ウィンドウに関する設定を格納するディレクトリへのパス
        /// </returns>
        public static DirectoryInfo GetWindowConfigDirectory(Plugins.ITileProvider provider, Guid wndId, bool createIfNotExists)
        {
            DirectoryInfo wndConfigDir = new DirectoryInfo(Path.Combine(GetProviderConfigDirectory(provider, createIfNotExists).FullName, wndId.ToString("D")));
            if (!wndConfigDir.Exists & createIfNotExists)
            {
                wndConfigDir.Create();
            }
            return wndConfigDir;
        }

        /// <summary>
        /// オブジェクトをjsonデータに変換しファイルへ保存します。
        /// </summary>
        /// <param name="o">オブジェクト</param>
        /// <param name="path">保存先ファイルパス</param>
        public static void SaveToJson(Object o, string path, clUtils.log.ILogger logger)
        {
            logger.PrintPush(clUtils.log.LogLevel.DEBUG, "write json file " + path);
            // FileMode.Create truncates an existing file, so a failed serialization leaves the
            // target file empty or partial. The log scope is closed even when writing throws.
            try
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(path, FileMode.Create)))
                {
                    JsonSerializerOptions settings = new JsonSerializerOptions()
                    {
                        WriteIndented = true,
                    };
                    var byteJson = JsonSerializer.SerializeToUtf8Bytes(o, settings);
                    // The bytes are decoded only for the debug log; the file receives the original
                    // bytes.
                    String s = new UTF8Encoding(false).GetString(byteJson);
                    logger.Print(clUtils.log.LogLevel.DEBUG, s);
                    // Write(byte[]) emits the raw bytes with no length prefix, and the serializer
                    // writes no byte order mark, so the file holds plain UTF-8 JSON.
                    binaryWriter.Write(byteJson);
                }
            }
            finally
            {
                logger.PrintPop();
            }
        }

        /// <summary>
        /// ファイルの内容をオブジェクトにデシリアライズします。
        /// </summary>
        /// <typeparam name="T">デシリアライズするオブジェクトの型</typeparam>
        /// <param name="path">ファイルへのパス</param>
        /// <returns>デシリアライズしたオブジェクト</returns>
        public static T LoadFromJson<T>(string path, clUtils.log.ILogger logger)
        {
            logger.PrintPush(clUtils.log.LogLevel.DEBUG, $"read json file {path}");
            try
            {
                // Opened for reading only, so a read-only file or one another program is reading
                // still loads.
                using (BinaryReader binaryReader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    var fi = new FileInfo(path);
                    // The whole file is read into one buffer sized from FileInfo.Length, cast to
                    // int.
                    var buf = binaryReader.ReadBytes((int)fi.Length);
                    Utf8JsonReader reader = new Utf8JsonReader(buf);
                    // A malformed document throws JsonException, which goes through the catch
                    // below. A document holding only null yields null for reference types.
                    var ret = JsonSerializer.Deserialize<T>(ref reader);
                    // PrintPop runs on this path and in the catch, so the PrintPush above is
                    // matched either way.
                    logger.PrintPop();
                    return ret;
                }
            }
            catch (Exception e)
            {
                logger.PrintPop();
                throw e;
            }
        }
    }
}
