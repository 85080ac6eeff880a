/*
 * Keeps one shared log writer: Init opens it and logs a start line, Write drops text whenever
 * opening failed or Init never ran, and Close logs an end line before closing.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace CyriRen
{
    public static class LogFile
    {
        private static StreamWriter _LogFile;
        internal static void Init()
        {
            string File = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            try
            {
                // The name is relative, so the log lands in the working directory and replaces any
                // earlier log.
                _LogFile = new StreamWriter(File + ".log");
                Write("Program starting. " + DateTime.Now.ToString());
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error opening log file");
            }
        }
        public static void Write(string S)
        {
            if (_LogFile != null)
                _LogFile.WriteLine(S);
        }
        internal static void Close()
        {
            Write("Program ending. " + DateTime.Now.ToString());
            if (_LogFile != null)
                _LogFile.Close();
        }
    }
}
