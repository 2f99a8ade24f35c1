/*
 * Writes log lines to a file through a shared Logger that Instance creates on first use if none
 * was set. The constructor falls back to Log.txt and the current directory when the name is empty,
 * or the path is empty or does not exist. Unless Quiet is set, it reports those fallbacks through
 * the supplied delegate or Helper.ShowMessage. Passing ReplaceInstance makes the new logger the
 * one Instance returns, which is how the other classes here reach it.
 */
using System;
using System.IO;

namespace LANVONEX
{
    /// <summary>
    /// Appends timestamped lines to FileName in Path. Write failures are swallowed, so logging never
    /// throws to the caller.
    /// </summary>
    public class Logger
    {
        public static Logger _i;
        public static Logger Instance
        {
            get
            {
                if (_i == null)
                {
                    // The default logger is quiet and has no delegate, so it shows nothing and
                    // writes Log.txt in the current directory.
                    _i = new Logger("", "", null, false, true);
                }
                return _i;
            }
            set
            {
                _i = value;
            }
        }
        protected NormalEvent<string> OtherMessageBox;
        public string FileName { get; protected set; }
        public string Path { get; set; }
        protected void ShowMessagebox(string Message)
        {
            if (OtherMessageBox != null)
            {
                OtherMessageBox.Invoke(Message);
            }
            else
            {
                Helper.ShowMessage(Message, "日志提示");
            }
        }
        public Logger(string Path, string FileName, NormalEvent<string> MessageboxShow, bool ReplaceInstance = false, bool Quiet = false)
        {
            // Fallback notes collect here, joined by CRLF; an empty name plus a missing path give
            // two lines shown in one message.
            string okMessage = string.Empty;
            OtherMessageBox = MessageboxShow;
            this.FileName = FileName;
            if (string.IsNullOrEmpty(this.FileName))
            {
                if (!string.IsNullOrEmpty(okMessage))
                {
                    okMessage = okMessage + "\r\n";
                }
                okMessage += "未指定日志文件名，使用默认文件名Log.txt";
                this.FileName = "Log.txt";
            }
            this.Path = Path;
            if (string.IsNullOrEmpty(this.Path))
            {
                if (!string.IsNullOrEmpty(okMessage))
                {
                    okMessage = okMessage + "\r\n";
                }
                okMessage = okMessage + "未指定日志路径，使用默认路径:" + Environment.CurrentDirectory;
                this.Path = Environment.CurrentDirectory;
            }
            else if (!Directory.Exists(this.Path))
            {
                if (!string.IsNullOrEmpty(okMessage))
                {
                    okMessage = okMessage + "\r\n";
                }
                okMessage = okMessage + "未找到指定的日志路径，使用默认路径:" + Environment.CurrentDirectory;
                // A path that does not exist is not created; the logger writes to the current
                // directory instead.
                this.Path = Environment.CurrentDirectory;
            }
            if (ReplaceInstance)
            {
                Instance = this;
            }
            if (!Quiet)
            {
                if (!string.IsNullOrEmpty(okMessage))
                {
                    ShowMessagebox(okMessage);
                }
            }
        }
        public void Log(string Information)
        {
            string mess = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ":" + Information;
            // The lock is on the FileName string, so it only serializes writers holding the same
            // string object; loggers defaulted to the Log.txt literal share one.
            lock (FileName)
            {
                try
                {
                    // Append mode creates the file if it is missing, and the file is opened and
                    // closed on every call.
                    using (StreamWriter stream = new StreamWriter(System.IO.Path.Combine(Path, FileName), true))
                    {
                        stream.WriteLine(mess);
                    }
                }
                catch { }
            }
        }
    }

}
