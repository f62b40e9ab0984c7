/*
 * Keeps one process-wide IAppController in Instance. Init finds a type in the executing assembly
 * that implements IAppController and creates it with its parameterless constructor. It then runs
 * that object's Init with the logger and stores what Init returns. Shutdown shuts the controller
 * down and clears Instance, after which Init may run again.
 */
using System;
using System.Linq;
using System.Reflection;

using RalleTo.Resources;
using static RalleTo.Resources.Strings;

namespace RalleTo.Controllers
{
    /// <summary>
    /// 制御オブジェクトの工場
    /// 固定的に制御オブジェクトを提供します。
    /// </summary>
    public static class AppControllerProvider
    {
        /// <summary>
        /// アプリケーション共有の制御オブジェクト
        /// </summary>
        public static IAppController Instance { get; private set; } = null;

        /// <summary>
        /// プロバイダの制御オブジェクトをインスタンス化，初期化します。
        /// </summary>
        /// <returns></returns>
        public static IAppController Init(clUtils.log.ILogger logger)
        {
            if (Instance != null)
            {
                throw new InvalidOperationException(ERR_CONTROLLER_ALREADY_INITIALIZED);
            }

            try
            {
                logger.PrintPush(clUtils.log.LogLevel.INFO, "Starting search controller object.");
                // First takes whichever match GetTypes lists first and throws when there is none;
                // that case lands in the catch below.
                var t = Assembly.GetExecutingAssembly().GetTypes().First(x => typeof(IAppController).IsAssignableFrom(x) && x != typeof(IAppController));
                logger.Print(clUtils.log.LogLevel.INFO, $"Controller class is ${t.FullName}");
                Instance = (Activator.CreateInstance(t) as IAppController).Init(logger);
                return Instance;
            }
            catch (Exception e)
            {
                logger.Print(clUtils.log.LogLevel.CRITICAL, $"Controller initialization failed: {e.ToString()}");
                Instance = null;
                // Instance is reset so a later Init is not refused. The cause is only logged, and
                // callers see the generic not-found message.
                throw new Exception(ERR_CONTROLLER_NOT_FOUND);
            }
            finally
            {
                logger.PrintPop();
            }
        }

        public static void Shutdown()
        {
            if (Instance == null)
            {
                return;
            }
            Instance.Shutdown();
            Instance = null;
        }
    }
}
