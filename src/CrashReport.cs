/*
 * Shows a modal crash dialog with a text report on an exception, and on Exit tears down joystick
 * wrappers before ending the application. ReportCrash finds the main Form1 when none is given and
 * moves onto its UI thread through Invoke if needed. DoReportInv then builds the report: the
 * exception chain with each level's public properties, XML of each suspected object, the pool
 * workers' states and stacks, and the debug log from gl. It stores the main form, the suspected
 * objects and the exit flag on the dialog instance, where exitbutton_Click reads them. The button
 * pressed sets the DialogResult handed back to the caller.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Resources;

namespace Keyfile_editor
{
    public partial class CrashReport : Form
    {

        /// <summary>
        /// Holds the full report text shown in textBox1 and put on the clipboard; DoReportInv
        /// replaces the default before the dialog opens.
        /// </summary>
        private string TechnicalDetails = "No details.";

		public CrashReport()
        {
            InitializeComponent();
        }

        private void copybutton_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText needs an STA thread, so DoReportInv hides this button on any
                // other apartment.
                Clipboard.SetText(TechnicalDetails);
                MessageBox.Show("Text copied to clipboard");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetType() + " while copying to clipboard:\n\n" + ex.Message);
            }
        }

        private void exitbutton_Click(object sender, EventArgs e)
        {
            // Handle_Exit is false only when a caller passes HandleExit false; the dialog then
            // just closes with Abort and leaves teardown to the caller.
            if (Handle_Exit)
            {
                try
                {
                    try
                    {
                        if (MainForm.jw != null)
                        {
                            gl.LogLine("Killing JoystickWrapper");
                            MainForm.jw.Destroy();
                        }
                        // The exact type match skips subclasses of JoystickWrapper. If suspobj is
                        // null, the loop throws, the catch below logs it, and exit still goes
                        // ahead.
                        foreach (object o in suspobj)
                            if (o.GetType() == typeof(JoystickWrapper))
                            {
                                gl.LogLine("JoystickWrapper found. Killing.");
                                JoystickWrapper jw = (JoystickWrapper)o;
                                jw.Destroy();
                            }
                    }
                    catch (Exception ex)
                    {
                        gl.LogLine("Exception: " + ex.GetType());
                    }
                }
                finally
                {
                    gl.LogLine("Exiting");
                    Application.Exit();
                    // Under Mono, Application.Exit in this dialog's modal loop ends neither
                    // Application.Run nor the process.
                    if (Type.GetType("Mono.Runtime") != null) Environment.Exit(0);
                }

            }
            // Runs whether or not Handle_Exit is set (under Mono the process has ended by then if
            // it is), so the caller always gets Abort from Exit.
            this.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.Close();
        }

        /// <summary>
        /// Ignore closes without teardown, so the caller can carry on.
        /// </summary>
        private void Ignorebutton_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.Close();
        }

        /// <summary>
        /// suspobj, Handle_Exit and MainForm are set by DoReportInv before ShowDialog and are read
        /// only by exitbutton_Click.
        /// </summary>
        private object[] suspobj = null;
        public bool Handle_Exit = true;
        private Form1 MainForm = null;


        /// <summary>
        /// Matches DoReportInv's signature so Control.Invoke can pass the five arguments as an
        /// object array.
        /// </summary>
        private delegate DialogResult DoReportDel(Exception Exception, string Comment, object[] SuspectedObjects, Form mainform, bool HandleExit);
		public static DialogResult ReportCrash(Exception Exception, string Comment, object[] SuspectedObjects, Form mainform)
        {
            return ReportCrash(Exception, Comment, SuspectedObjects, mainform, true);
        }

        public static DialogResult ReportCrash(Exception Exception,
            string Comment,
            object[] SuspectedObjects,
            Form mainform,
            bool HandleExit)
        {
            // The cast to Form1 is used when the caller has no form at hand. A null lookup result
            // stays null, and the dialog then opens unowned on the current thread.
            if (mainform == null)
                mainform = (Form1)System.Windows.Forms.Application.OpenForms["Form1"];

            if (mainform != null && mainform.InvokeRequired)
            {
                // Invoke blocks this worker thread until the dialog closes on the UI thread, then
                // unboxes its DialogResult.
                return (DialogResult)mainform.Invoke(new DoReportDel(DoReportInv),
                    Exception,
                    Comment,
                    SuspectedObjects,
                    mainform,
                    HandleExit);
            }
            else
            {
                return DoReportInv(Exception,
                    Comment,
                    SuspectedObjects,
                    mainform,
                    HandleExit);
            }
        }

        /// <summary>
        /// Exception must not be null, because its properties are read below. A null
        /// SuspectedObjects array gives "No suspected objects.", an empty one gives an empty
        /// section, and each null entry gives "Object is null.".
        /// </summary>
        private static DialogResult DoReportInv(Exception Exception,
            string Comment,
            object[] SuspectedObjects,
            Form mainform,
            bool HandleExit)
        {
            CrashReport cr = new CrashReport();

            cr.Handle_Exit = HandleExit;

            string serializedObjects = "No suspected objects.";
            
            if (SuspectedObjects != null)
            {
                serializedObjects = "";
                foreach (var o in SuspectedObjects)
                {
                    if (o != null)
                    {
                        serializedObjects += SerializeObj(o, o.GetType()) + "\n\n";
                    }
                    else { serializedObjects += "Object is null.\n\n"; }
                }
            }

            // mainform must be a Form1. Without one the details list no workers.
            cr.MainForm = (Form1)mainform;
            cr.suspobj = SuspectedObjects;

            string log = gl.LogText;

            // Only placeholders 0 and 5 to 8 appear in the format. The exception's stack trace
            // still reaches the report as the StackTrace property listed by GetObjectMembers.
            cr.TechnicalDetails = String.Format("Technical details:\r\n\r\nException type: {0}\r\n\r\n\r\nComment: {5}\r\n\r\nSuspected objects:\r\n{6}\r\n{7}\r\n\r\nDebug log:\r\n{8}",
                GetException(Exception),
                null,
                Exception.StackTrace,
                null,
                null,
                Comment,
                serializedObjects, // suspected objects
                cr.MainForm != null ? GetManagedThreads(cr.MainForm.tpm) : "",
                log);

            cr.textBox1.Text = cr.TechnicalDetails;

            // disable the copy button when we're in an MTA, since the clipboard uses STA
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                cr.copybutton.Visible = false;
                // 106 is the old height 77 plus the copy button's 23 and the 6-pixel gap, so the
                // box now reaches down to the Exit button row.
                cr.textBox1.Height = 106;
                cr.Ignorebutton.Visible = false;
            }
            cr.Focus();

            return cr.ShowDialog();
        }

        /// <summary>
        /// XmlSerializer fails on types it cannot handle, for example ones without a public
        /// parameterless constructor. The error then becomes the text for that object, so one bad
        /// object does not stop the report.
        /// </summary>
        private static string SerializeObj(object obj, Type t)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(t);
                StringWriter sr = new StringWriter();
                xs.Serialize(sr, obj);
                return sr.ToString();
            }
            catch (Exception e)
            {
                return "Error while serializing object: " + GetException(e);
            }
        }

        /// <summary>
        /// Recurses down the InnerException chain, so a wrapper holding one inner exception yields
        /// two blocks, outer first, each with its type, message and properties.
        /// </summary>
        private static string GetException(Exception ex)
        {
            if (ex.InnerException != null)
                return ex.GetType() + "\r\nMessage: " + ex.Message + "\r\n" + GetObjectMembers(ex) + "\r\nInner exception: " + GetException(ex.InnerException);
            return ex.GetType() + "\r\nMessage: " + ex.Message + "\r\n" + GetObjectMembers(ex);
        }

        /// <summary>
        /// Lists only public instance properties, using each value's ToString; a null value prints
        /// as empty.
        /// </summary>
        private static string GetObjectMembers(object o)
        {
            StringBuilder sb = new StringBuilder("\r\nObject members:\r\n");

            Type exType = o.GetType();
            PropertyInfo[] pi = exType.GetProperties();
            foreach (PropertyInfo pro in pi)
            {
                sb.AppendFormat("{0}: {1}\r\n", pro.Name, pro.GetValue(o, null));
            }

            return sb.ToString();
        }

        /// <summary>
        /// A worker whose stack cannot be taken prints an empty Threadstack, since String.Format
        /// writes null as nothing.
        /// </summary>
        private static string GetManagedThreads(ThreadPoolManager tpm)
        {
            StringBuilder sb = new StringBuilder("\r\nManaged threads (workers):\r\n");
            foreach (ThreadPoolManager.Worker worker in tpm.Workers)
            {
                sb.AppendLine(String.Format("Worker: {0}", worker.ThreadInstance.Name));
                sb.AppendLine(String.Format("   Threadstate: {0}", worker.ThreadInstance.ThreadState));
                sb.AppendLine(String.Format("   Is finished: {0}", worker.IsFinished));
                sb.AppendLine(String.Format("   Threadstack: {0}", GetStackTrace(worker.ThreadInstance, 0)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads from the operating system's view of the process threads, not from the managed
        /// pool.
        /// </summary>
        private static string GetThreads()
        {
            StringBuilder sb = new StringBuilder("\r\nProcess threads:\r\n");
            Process thisProcess = Process.GetCurrentProcess();
            ProcessThreadCollection threads = thisProcess.Threads;
            DateTime startTime;
            TimeSpan cpuTime;
            int priorityLevel;
            System.Diagnostics.ThreadState state;
            foreach (ProcessThread thread in threads)
            {
                startTime = thread.StartTime;
                cpuTime = thread.TotalProcessorTime;
                priorityLevel = thread.BasePriority;
                state = thread.ThreadState;
                sb.AppendFormat("Thread:  {0}\r\n", thread.Id);
                sb.AppendFormat("    Started: {0}\r\n", startTime.ToString());
                sb.AppendFormat("    CPU time: {0}\r\n", cpuTime);
                sb.AppendFormat("    Priority: {0}\r\n", priorityLevel);
                sb.AppendFormat("    Thread state: {0}\r\n\r\n", state.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Suspends the target, takes its trace with file and line info and resumes it, trying at
        /// most six times (retries 0 to 5) before giving up with null.
        /// </summary>
        private static StackTrace GetStackTrace(Thread targetThread, int retries)
        {
            if (retries > 5)
                return null;
            StackTrace stackTrace = null;
            var ready = new ManualResetEvent(false);
            new Thread(
                new ThreadStart(
                    delegate
                    {
                        // Backstop to release thread in case of deadlock:
                        ready.Set();
                        // If the target is suspended while holding a lock that the StackTrace
                        // constructor needs, this thread is what releases it after 200 ms.
                        Thread.Sleep(200);
                        try { targetThread.Resume(); }
                        catch { }
                    })).Start();
            // Waiting here makes sure the helper is running, so its 200 ms countdown has begun
            // before the target is suspended.
            ready.WaitOne();
            ready.Close();
            // A worker's pool thread that has ended cannot be suspended: it gets no trace.
            try { targetThread.Suspend(); }
            catch (ThreadStateException) { return null; }
            try { stackTrace = new StackTrace(targetThread, true); }
            catch { }
            finally
            {
                // A Resume that throws here usually means the helper already resumed the thread.
                // The trace taken in that case is dropped, and the retry's is returned.
                try { targetThread.Resume(); }
                catch
                {
                    // Only the retry's trace is returned. That trace is null once the retries run
                    // out or the thread can no longer be suspended.
                    stackTrace = GetStackTrace(targetThread, retries + 1);
                }
            }
            return stackTrace;
        }
    }
}
