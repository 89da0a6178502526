using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Keyfile_editor.Tests
{
    /// <summary>
    /// A UI thread with a message loop, shared by the tests, on which they open the main window the
    /// way Program.Main does and drive it.
    /// </summary>
    public sealed class Ui : IDisposable
    {
        public static readonly string Example = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../example.key"));
        private Control marshal;
        private IAsyncResult modal;

        public Ui()
        {
            // The program reads CallbackReference.xml from the working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Program.AppLogger = new Form1.Logger();
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                marshal = new Control();
                IntPtr handle = marshal.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        public T Run<T>(Func<T> f)
        {
            return (T)marshal.Invoke(f);
        }

        public void Run(Action a)
        {
            marshal.Invoke(a);
        }

        /// <summary>Starts an action on the UI thread that opens a modal dialog; Wait waits for its end.</summary>
        public void Begin(Action a)
        {
            modal = marshal.BeginInvoke(a);
        }

        /// <summary>Opens the main window with a key file on its command line and waits for the load.</summary>
        public Form1 Open(string keyfile)
        {
            Form1 form = Run(() =>
            {
                Form1 f = new Form1(Program.AppLogger);
                f.CommandLineArguments = keyfile == null ? new string[0] : new[] { keyfile };
                f.Show();
                return f;
            });
            Wait(form);
            return form;
        }

        /// <summary>
        /// Waits until the action begun last (which takes a closed dialog's result) and the form's
        /// workers are done, and the UI thread has shown their results.
        /// </summary>
        public void Wait(Form1 form)
        {
            if (modal != null && !modal.AsyncWaitHandle.WaitOne(10000)) throw new TimeoutException("The dialog did not close.");
            modal = null;
            // Lets the form's Shown event, which starts the work, run first.
            Run(() => { });
            foreach (ThreadPoolManager.Worker worker in form.tpm.Workers.ToList())
                if (!SpinWait.SpinUntil(() => worker.IsFinished, 10000)) throw new TimeoutException("A worker did not finish.");
            Run(() => { });
        }

        /// <summary>Waits for an open form of type T other than the main window.</summary>
        public T Dialog<T>() where T : Form
        {
            for (int i = 0; i < 200; i++)
            {
                T dialog = Run(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => !(f is Form1) && f.Visible));
                if (dialog != null) return dialog;
                Thread.Sleep(50);
            }
            throw new TimeoutException(typeof(T).Name + " did not open.");
        }

        public void Close(Form1 form)
        {
            Run(() => form.Close());
        }

        public void Dispose()
        {
            Run(() => Application.ExitThread());
        }
    }

    [CollectionDefinition("UI")]
    public class UiCollection : ICollectionFixture<Ui>
    {
    }
}
