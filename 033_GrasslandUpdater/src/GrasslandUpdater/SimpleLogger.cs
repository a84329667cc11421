/*
 * Logger that exposes a single instance, created on first access, and appends timestamped lines to
 * updater.log. The path is relative to the process's current directory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace GrasslandUpdater
{
    public class SimpleLogger
    {
        private SimpleLogger()
        {
        }
        private static SimpleLogger instance;
        public static SimpleLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SimpleLogger();
                }
                return instance;
            }
        }
        public void WriteLog(string log)
        {
            // Each call opens the file, appends one UTF-8 line and closes it again. The
            // timestamp's hh field is the 12-hour clock.
            File.AppendAllLines("updater.log", new List<string> { string.Format("{0:yyyy-MM-dd hh:mm:ss}: {1}", DateTime.Now, log) }, Encoding.UTF8);
        }
    }
}
