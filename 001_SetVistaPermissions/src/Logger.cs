using System;
using System.IO;

namespace SetVistaPermissions
{
    /// <summary>
    /// Appends each message, with the time, as a line of the log file.
    /// </summary>
    public class Logger
    {
        private readonly string m_path;
        private readonly object m_lock = new object();

        public Logger(string path)
        {
            m_path = path;
        }

        public void Log(string message)
        {
            lock (m_lock)
            {
                File.AppendAllText(m_path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
