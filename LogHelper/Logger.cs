/*
 * Static helpers that write info and error messages to two log4net loggers named "loginfo" and
 * "logerror". Each method writes only when its level is enabled, and any exception raised while
 * logging is thrown again to the caller.
 */
using log4net;
using System;

namespace LogHelper
{
    public class Logger
    {
        /// <summary>
        /// Each logger is looked up by name only once, when the class is first used; the log4net
        /// configuration decides where its output goes.
        /// </summary>
        private static readonly ILog loginfo = LogManager.GetLogger("loginfo");
        private static readonly ILog logerror = LogManager.GetLogger("logerror");

        /// <summary>
        /// 写信息日志
        /// </summary>
        public static void WriteInfo(string info)
        {
            try
            {
                // Skips the write when the info level is turned off for this logger.
                if (loginfo.IsInfoEnabled)
                {
                    loginfo.Info(info);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 写入错误信息
        /// </summary>
        public static void WriteError(string error)
        {

            try
            {
                if (logerror.IsErrorEnabled)
                {
                    logerror.Error(error);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 写入错误信息
        /// </summary>
        public static void WriteError(string info, Exception ex)
        {

            try
            {
                if (logerror.IsErrorEnabled)
                {
                    // Passing the exception lets log4net record its details with the message.
                    logerror.Error(info, ex);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            
        }

    }
}
