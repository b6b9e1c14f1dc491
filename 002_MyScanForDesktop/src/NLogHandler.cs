/*
 * Builds a logger on a private NLog LogFactory that writes to one UTF-8 file target with the given
 * path and layout. One constructor adds daily archiving, keeping up to 30 sequence-numbered
 * archives. The level range is copied from the first rule of the global NLog configuration, so
 * that configuration must already exist with at least one rule. The logger is exposed as dynamic
 * through nlogger.
 */
using System.Text;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Layouts;

namespace MyScanForDesktop
{
    public class NLogHandler
    {
        /// <summary>
        /// Comes from the private factory, not the global LogManager.
        /// </summary>
        Logger _logger;

        public NLogHandler(string _FileName, string _ArchiveFileName, string _Layout)
        {
            var logger = global::NLog.LogManager.GetLogger("*");
            var logfactory = new global::NLog.LogFactory();

            var myTarget = new FileTarget()
            {
                Name = "Log",
                FileName = _FileName,
                Layout = _Layout,
                KeepFileOpen = false,
                Encoding = Encoding.UTF8,
                ArchiveEvery = FileArchivePeriod.Day,
                ArchiveFileName = _ArchiveFileName,
                MaxArchiveFiles = 30,
                ArchiveNumbering = ArchiveNumberingMode.Sequence
            };

            // Levels lists the rule's enabled levels in ascending order. A rule enabling Debug and
            // above gives Debug as the first entry and Fatal as the last.
            var checkRule = logger.Factory.Configuration.LoggingRules[0];
            var logLevels = checkRule.Levels;
            var config = new LoggingConfiguration();

            // Only the lowest and highest levels are kept, so any gap between them in the global
            // rule is filled in here.
            config.AddRule(logLevels[0], logLevels[logLevels.Count - 1], myTarget);
            logfactory.Configuration = config;
            _logger = logfactory.GetLogger("Log");
        }
        /// <summary>
        /// Same setup without archiving.
        /// </summary>
        public NLogHandler(string _FileName, string _Layout)
        {
            var logger = global::NLog.LogManager.GetLogger("*");
            var logfactory = new global::NLog.LogFactory();

            var myTarget = new FileTarget()
            {
                Name = "Log",
                FileName = _FileName,
                Layout = _Layout,
                KeepFileOpen = false,
                Encoding = Encoding.UTF8
            };

            var checkRule = logger.Factory.Configuration.LoggingRules[0];
            var logLevels = checkRule.Levels;
            var config = new LoggingConfiguration();
            
            config.AddRule(logLevels[0], logLevels[logLevels.Count - 1], myTarget);
            logfactory.Configuration = config;
            _logger = logfactory.GetLogger("Log");
        }

        /// <summary>
        /// Typed as dynamic, so calls such as Debug(string) are bound at run time.
        /// </summary>
        public dynamic nlogger
        {
            get { return _logger; }
        }
    }
}
