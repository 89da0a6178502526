/*
 * Starts the Windows Forms application. It creates the shared logger and writes a header with
 * product name and version, OS, culture and whether Mono is running, then registers handlers for
 * unhandled exceptions. It then runs Form1 with the command-line arguments. Exceptions escaping
 * Application.Run are logged and passed to CrashReport.ReportCrash together with the main form.
 * The two event handlers report without the form.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Keyfile_editor
{
    static class Program
    {
        /// <summary>
        /// Static so gl can reach it from anywhere; it stays null until Main assigns it, so logging
        /// through gl only works after that.
        /// </summary>
        public static Form1.Logger AppLogger;

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {

            AppLogger = new Form1.Logger();

            AppLogger.LogLine(String.Format("This is the log-file created by {0} {1} for debugging reasons.\r\nIf you encounter a bug you should include this file in the bug-report.\r\n\r\n", Application.ProductName, Application.ProductVersion));
            AppLogger.LogLine(String.Format("Running on: {0}", System.Environment.OSVersion.ToString()));
            AppLogger.LogLine(String.Format("Culture: {0}", Application.CurrentCulture.Name));
            // Type.GetType returns null when no Mono.Runtime type is loaded, which is the case
            // outside Mono.
            if (Type.GetType("Mono.Runtime") != null)
                AppLogger.LogLine("Running through Mono.");
            AppLogger.LogLine("Program started.");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Attached before Application.Run so that errors raised in the message loop reach
            // CrashReport.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // This name appears in the text the two handlers below pass to CrashReport.
            Thread.CurrentThread.Name = "Mainthread";

            Form1 MainForm = new Form1(AppLogger);
            MainForm.CommandLineArguments = args;


            try
            {
                Application.Run(MainForm);
            }
            catch (Exception e)
            {
                // The two branches differ only in that the inner exception is appended to the
                // logged stack trace when one exists.
                if (e.InnerException != null)
                {
                    AppLogger.LogLine("Application.Run threw exception: " + e.Message);
                    AppLogger.LogLine("StackTrace: " + e.StackTrace + " Inner:" + e.InnerException);
                    CrashReport.ReportCrash(e, "Application.Run()", null, MainForm);
                }
                else
                {
                    AppLogger.LogLine("Application.Run threw exception: " + e.Message);
                    AppLogger.LogLine("StackTrace: " + e.StackTrace);
                    CrashReport.ReportCrash(e, "Application.Run()", null, MainForm);
                }
            }
            // Returns 0 whether or not Application.Run threw.
            return 0;
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            CrashReport.ReportCrash(e.Exception, "Unhandled thread exception in thread \"" + Thread.CurrentThread.Name + "\"", null, null);
        }
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so it is cast to Exception for the report.
            CrashReport.ReportCrash((Exception)e.ExceptionObject, "Unhandled UI exception in thread \"" + Thread.CurrentThread.Name + "\"", null, null);
        }
    }
}
