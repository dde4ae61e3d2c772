/*
 * Wraps log4net behind ILogger. The static constructor loads log4net.config from the executing
 * assembly's directory, watches that file for changes and sets a "host" property to the machine
 * name. Each method logs at one level through a single static log field, checks first that its
 * level is enabled, and writes any exception raised while logging to the console instead of
 * passing it on.
 */
using System;
using log4net;
using System.Globalization;
using System.IO;
using System.Reflection;
using log4net.Config;
using log4net.Core;

namespace LorneDex
{
    class Logger : ILogger
    {
        static Logger()
        {
            try
            {
                XmlConfigurator.ConfigureAndWatch(
                    new FileInfo(
                        Path.Combine(
                            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                            "log4net.config")));

                log = log4net.LogManager.GetLogger(typeof(Logger));
                log4net.GlobalContext.Properties["host"] = Environment.MachineName;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Because log is static, each new Logger switches the shared logger to the given type for
        /// every instance.
        /// </summary>
        public Logger(Type logClass)
        {
            log = LogManager.GetLogger(logClass);
        }

        public void LogException(Exception exception)
        {
            try
            {
                // The exception object is passed along with its message, so log4net receives the
                // whole exception and not only the text.
                if (log.IsErrorEnabled)
                    log.Error(string.Format(CultureInfo.InvariantCulture,
                        "{0}", exception.Message), exception);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        public void LogError(string message)
        {
            try
            {
                // Passing the message as the argument to "{0}" keeps any braces inside it from
                // being read as format placeholders.
                if (log.IsErrorEnabled)
                    log.ErrorFormat(CultureInfo.InvariantCulture,
                        "{0}", message);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        public void LogWarningMessage(string message)
        {
            try
            {
                if (log.IsWarnEnabled)
                    log.WarnFormat(CultureInfo.InvariantCulture,
                        "{0}", message);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        public void LogInfoMessage(string message)
        {
            try
            {
                if (log.IsInfoEnabled)
                    log.InfoFormat(CultureInfo.InvariantCulture,
                        "{0}", message);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        public void LogDebugMessage(string message)
        {
            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat(CultureInfo.InvariantCulture,
                        "{0}", message);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Shared by all instances; the static constructor sets it first, and each instance
        /// constructor replaces it.
        /// </summary>
        private static ILog log;

    }
}
