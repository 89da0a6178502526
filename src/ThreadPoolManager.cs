/*
 * Runs named pieces of work on .NET thread-pool threads and tracks each as a Worker. BeginWork
 * logs the request and builds a Worker, whose constructor queues its own BeginWork at once. On the
 * pool thread, the Worker records the thread, signals its started event and runs the delegate. It
 * then stores the return value, or reports the exception through CrashReport, and signals its
 * finished event. ReturnObject and ThreadInstance block on those two events. IsFinished only
 * polls.
 */
namespace Keyfile_editor
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class ThreadPoolManager
    {
        /// <summary>
        /// Every worker started here is added; nothing in this class removes one.
        /// </summary>
        public List<Worker> Workers = new List<Worker>();
        private Form1.Logger log;

        public ThreadPoolManager(Form1.Logger logger)
        {
            this.log = logger;
        }

        public Worker BeginWork(string Name, WorkDelegate WD, object State)
        {
            this.log.LogLine("Begin work: " + Name);
            Worker item = new Worker(Name, WD, State, this.log);
            if (item == null)
            {
                throw new NullReferenceException("Worker wasnt constructed");
            }
            this.Workers.Add(item);
            return item;
        }

        /// <summary>
        /// Blocks until a pool thread has picked up the work, because ThreadInstance waits for the
        /// started event.
        /// </summary>
        public Thread BeginWorkT(string Name, WorkDelegate WD, object State)
        {
            return this.BeginWork(Name, WD, State).ThreadInstance;
        }

        public class Worker
        {
            private ManualResetEvent _FinishedEvent = new ManualResetEvent(false);
            private bool _finished;
            private object _ReturnObject;
            private bool _started;
            private ManualResetEvent _StartedEvent = new ManualResetEvent(false);
            private Thread _ThreadInstance;
            private string _ThreadName;

            public Worker()
            {
            }

            /// <summary>
            /// WaitCallback carries one object, so the name, delegate, state and logger travel
            /// packed in an array in that order. The constructor returns before the work starts.
            /// </summary>
            public Worker(string Name, WorkDelegate wd, object state, Form1.Logger logger)
            {
                this._FinishedEvent.Reset();
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.BeginWork), new object[] { Name, wd, state, logger });
            }

            private void BeginWork(object o)
            {
                object[] args = (object[]) o;
                this._ThreadName = (string) args[0];
                WorkDelegate work = (WorkDelegate) args[1];
                object state = args[2];
                Form1.Logger logger = (Form1.Logger) args[3];
                logger.LogLine(this._ThreadName + " worker starting.");
                this._ThreadInstance = Thread.CurrentThread;
                // The pool thread is named only when not running on Mono, and only once: setting
                // Name on a .NET thread that already has one throws, so a pool thread reused by a
                // later worker keeps the first worker's name.
                if (Type.GetType("Mono.Runtime") == null && this._ThreadInstance.Name == null)
                {
                    this._ThreadInstance.Name = this._ThreadName;
                }
                // The flag is set before the event, so a reader that sees _started true can skip
                // waiting and still read _ThreadInstance.
                this._started = true;
                this._StartedEvent.Set();
                try
                {
                    this._ReturnObject = work(state);
                    logger.LogLine(this._ThreadName + " worker have returned.");
                }
                catch (Exception exception)
                {
                    logger.LogLine(this._ThreadName + " worker threw exception.");
                    // After an exception, _ReturnObject stays null, but the finished flag and
                    // event are still set below, so waiting readers wake up.
                    CrashReport.ReportCrash(exception, "Worker: " + this._ThreadName, new object[] { this }, null, true);
                }
                this._finished = true;
                this._FinishedEvent.Set();
            }

            public object ReturnObject
            {
                get
                {
                    if (!this._finished)
                    {
                        // The event is set once and stays set, so every reader waiting here
                        // returns when the work has finished.
                        this._FinishedEvent.WaitOne();
                    }
                    return this._ReturnObject;
                }
            }

            /// <summary>
            /// Waits until the pool thread has started the work, then returns that thread.
            /// </summary>
            public Thread ThreadInstance
            {
                get
                {
                    if (!this._started)
                    {
                        this._StartedEvent.WaitOne();
                    }
                    return this._ThreadInstance;
                }
            }

            public bool IsFinished
            {
                get
                {
                    return this._finished;
                }
            }
        }

        /// <summary>
        /// Receives the state passed to BeginWork. Its return value becomes the Worker's
        /// ReturnObject.
        /// </summary>
        public delegate object WorkDelegate(object Params);
    }
}
