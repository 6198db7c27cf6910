using System;
using System.IO;
using Microsoft.Win32;

namespace Belnelia.SupplyChain.DotNet.Util
{
    public class Logging : ILogging
    {
        private Logging()
        {
        }

        public Logging(string outputPathFilename)
        {
            _outputPathFilename = outputPathFilename;
            // The registry is read once, so a later change to the setting applies only to new
            // Logging instances.
            IsLogging = SetIsLogging();
        }

        /// <summary>
        /// This method will  (really) delete the specified file if it exists and if it's length
        /// is greater than the specified max size.
        /// </summary>
        /// <param name="pathfilename"></param>
        /// <param name="maxSize"></param>
        public void FileMaintenance(string pathFilename, int maxSize)
        {
            // maxSize is in bytes, and only a strictly larger file is deleted. Any error, such as
            // a locked file, is ignored and the file stays.
            try
            {
                if (File.Exists(pathFilename))
                {
                    FileInfo fileInfo = new FileInfo(pathFilename);
                    if (fileInfo.Length > maxSize)
                        fileInfo.Delete();
                }
            }
            catch
            {
            }
        }

        public void DeleteFile(string filename)
        {
            try
            {
                new FileInfo(filename).Delete();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method will log the specified message along with a timestamp.
        /// </summary>
        /// <param name="msg"></param>
        public void LogMsg(string msg)
        {
            // output the specified msg with a timestamp
            OutputToFile(Timestamp + " " + msg + " " + Environment.NewLine);
        }

        /// <summary>
        /// Returns an empty string on success or when logging is off, and otherwise the exception
        /// message. The file is opened and closed on every call. AppendText creates the file, but
        /// not a missing directory.
        /// </summary>
        public string OutputToFile(string msg)
        {
            string err = "";

            if (IsLogging)
            {
                StreamWriter sw = null;

                try
                {
                    FileInfo fileInfo = new FileInfo(_outputPathFilename);
                    sw = fileInfo.AppendText();
                    sw.Write(msg);
                    sw.Flush();
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }
            }
            return err;
        }

        /// <summary>
        /// Determine if logging is turned on by querying this key in the Windows registry:
        ///		HKEY_CURRENT_USER\Software\BelneLia\PimsWin\Adapter
        ///		String Name = 'Logging'
        ///		String Value = 'On'
        ///	
        ///	If Value is on/yes/true then logging is on.
        ///
        /// </summary>
        private bool SetIsLogging()
        {
            string subkey = "Software\\BelneLia\\PimsWin\\Adapter";
            RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey);
            bool bLoggingOn = false;

            if (key != null)
            {
                // A missing value defaults to "NO". The comparison is case-insensitive.
                string stringValue = key.GetValue("Logging", "NO").ToString();
                bLoggingOn = (stringValue.ToLower().Equals("on") || stringValue.ToLower().Equals("yes") || stringValue.ToLower().Equals("true"));
                key.Close();
            }

            return bLoggingOn;
        }

        private string Timestamp
        {
            get
            {
                DateTime now = DateTime.Now;
                // The format is year.month.day.hour.minute, with every part except the year padded
                // to two digits and the hour on a 24-hour clock. Without seconds, entries within
                // the same minute share a stamp.
                return now.Year + "." + now.Month.ToString().PadLeft(2, '0')
                       + "." + now.Day.ToString().PadLeft(2, '0') + "." + now.Hour.ToString().PadLeft(2, '0') + "." + now.Minute.ToString().PadLeft(2, '0');
            }
        }

        /// <summary>
        /// This is a public field, so logging can be switched after construction.
        /// </summary>
        public bool IsLogging;

        private string _outputPathFilename = "";
    }



    public class LoggingFactory
    {
        private LoggingFactory()
        {
        }

        public static ILogging CreateLogger(string PathFilename)
        {
            return new Logging(PathFilename);
        }
    }
}
