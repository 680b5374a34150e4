/*
 * Sends debug text and exception reports to the Trace listeners, tagged with the category DEBUG or
 * ERROR.
 */
using System;
using System.Diagnostics;

namespace EasyPrinterManagerV2.Model.Common
{
    /// <summary>
    /// Writes the program's log through <see cref="Trace"/>.
    /// </summary>
    public static class LOG
    {
        #region Methods

        public static void Debug(string message)
        {
            Trace.WriteLine(message, "DEBUG");
        }

        public static void Debug(string format, params object[] args)
        {
            // Any error in the format string or its arguments is raised by string.Format before
            // anything is logged.
            Debug(string.Format(format, args));
        }

        public static void Error(Exception e)
        {
            Trace.WriteLine(e.ToString(), "ERROR");
        }

        #endregion
    }
}
