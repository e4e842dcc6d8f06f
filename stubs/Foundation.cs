// Stand-in for the warehouse framework's foundation helpers: logging (handed on to log4net),
// embedded resources and type names.
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;

namespace Fensanix.Foundation.Diagnostics
{
    public interface ILog
    {
        void Error(string message, Exception exception);
    }

    public static class LogProvider
    {
        private class Log : ILog
        {
            private readonly log4net.ILog m_log;

            public Log(log4net.ILog log)
            {
                m_log = log;
            }

            public void Error(string message, Exception exception)
            {
                m_log.Error(message, exception);
            }
        }

        public static ILog GetLogger(Type type)
        {
            return new Log(LogManager.GetLogger(type));
        }

        /// <summary>
        /// Writes the events at or above the threshold (a level name such as "WARN") to the console.
        /// </summary>
        public static void SetConsoleAppender(string threshold)
        {
            ILoggerRepository repository = LogManager.GetRepository(typeof(LogProvider).Assembly);
            ConsoleAppender appender = new ConsoleAppender();
            appender.Layout = new PatternLayout("%level %logger - %message%newline%exception");
            appender.Threshold = repository.LevelMap[threshold];
            appender.ActivateOptions();
            BasicConfigurator.Configure(repository, appender);
        }
    }
}

namespace Fensanix.Foundation.Resources
{
    public static class ResourceHelper
    {
        public static string ReadResourceContentAsString(Assembly assembly, string name)
        {
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

namespace Fensanix.Foundation.Reflection
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// "Full.Name, AssemblyName": the form Type.GetType loads the type from.
        /// </summary>
        public static string GetTypeAndAssemblyName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }
    }
}
