/*
 * Lazily creates one NLogHandler and reuses it for the whole program, reached as NLog.handler,
 * with daily log files nested by year and month under the base directory.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace MyScanForDesktop
{
    public static class NLog
    {
        static private NLogHandler _nlogger;

        public static NLogHandler handler
        {
            get
            {
                if (_nlogger == null)
                {
                    _nlogger = new NLogHandler("${basedir}/Logs/${date:format=yyyy}/${date:format=MM}/MyScanForDesktop_${shortdate}.log"
                        , "${time} - [${threadid}]: [${level}] ${message}"
                    );
                }

                return _nlogger;
            }
        }
    }
}
