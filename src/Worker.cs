using System;
using System.Threading;

namespace TCoreQuoteService
{
    /// <summary>
    /// A background thread that runs its work once per signal. Start creates the thread on first
    /// use, and Resume signals it again; signals that arrive while a pass runs are merged into one
    /// further pass. Param is handed to the work on every pass.
    /// </summary>
    public class Worker
    {
        private readonly Action<object> _work;
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);
        private Thread _thread;

        public object Param { get; set; }

        public Worker(Action<object> work)
        {
            _work = work;
        }

        /// <summary>
        /// A worker that drains the subscription queue of the given service.
        /// </summary>
        public Worker(TCoreQuoteService service)
            : this(TCoreQuoteService.UnSubExpiredSymbol)
        {
            Param = service;
        }

        public void Start()
        {
            lock (_signal)
            {
                if (_thread == null)
                {
                    _thread = new Thread(Run) { IsBackground = true };
                    _thread.Start();
                }
            }
            _signal.Set();
        }

        public void Resume()
        {
            Start();
        }

        private void Run()
        {
            while (true)
            {
                _signal.WaitOne();
                try
                {
                    _work(Param);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }
    }

    /// <summary>
    /// The worker that hands coalesced quote and Greeks updates to the host.
    /// </summary>
    public class QuoteUpdateWorker : Worker
    {
        public QuoteUpdateWorker(Action<object> work)
            : base(work)
        {
        }
    }
}
