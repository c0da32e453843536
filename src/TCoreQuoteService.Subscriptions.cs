/*
 * Turns subscribe and unsubscribe calls into QueueObject requests, each tagged with an ApiParam
 * data type (or the literal 900) and an optional ExtParam string, for a background Worker to send.
 * Every request method follows the same steps. It returns early only through the logging branch
 * when _quoteApi is null. Otherwise it enqueues on SubUnsubQueue, and only if _isConnected is true
 * does it create and start the shared worker or resume the existing one. Some minute-feed
 * unsubscribes also drop an entry from a per-kind dictionary under a lock. SubSnapshot first
 * replays cached per-day snapshot data through _quoteWorkSet and requests only the days whose
 * cache is incomplete. RemoveHistoryCache skips the queue and publishes a topic on _quoteApi
 * directly.
 */
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using System;
using System.Threading;
using Puzzle.Predefine.Utilities;
using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService
    {
        /// <summary>
        /// Queues an unsubscribe for the minute raw greeks feed (EF_GreeksRawData with no
        /// ExtendGreeks flag) over StartTime..EndTime, then removes the matching local entry from
        /// dict_minGreeks. A null or empty PiecewiseKey leaves ExtParam unset, so the request then
        /// carries only symbol, type and times.
        /// </summary>
        public void UnSubMinGreeks(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    // Each call builds a fresh QueueObject and sets every field before Enqueue,
                    // because from then on the queue holds the object for the worker.
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;

                    // Without a PiecewiseKey the request has no ExtParam at all, which is how this
                    // feed differs from the ExtendGreeks variants below that share the same data
                    // type.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        q.ExtParam = "PiecewiseKey=" + PiecewiseKey;
                    }
                    // Enqueue happens before the worker is started or resumed, so a worker woken
                    // here finds the item. When _isConnected is false the request just stays
                    // queued, and this method does not touch the worker.
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        // The worker is created lazily on the first request made while connected.
                        // Later calls reuse that instance and only call Resume on it.
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }
                    // Local cleanup runs only with a non-empty PiecewiseKey. The key has the form
                    // "Symbol,PiecewiseKey,EndTime", so Symbol "ABC", PiecewiseKey "P1" and
                    // EndTime 1530 give "ABC,P1,1530". With no PiecewiseKey, no entry is removed.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        // The dictionary instance itself is the lock, so the ContainsKey check and
                        // the Remove form one step with respect to any other code that locks the
                        // same object.
                        lock (dict_minGreeks)
                        {
                            if (dict_minGreeks.ContainsKey(Symbol + "," + PiecewiseKey + "," + EndTime.ToString()))
                            {
                                dict_minGreeks.Remove(Symbol + "," + PiecewiseKey + "," + EndTime.ToString());
                            }
                        }
                    }

                }
                else
                {
                    // With no quote API nothing is queued and no dictionary entry is removed. The
                    // call is only logged.
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubVolK[{1}] fail, QuoteAPI is null",
                          _shortID, Symbol));
                }

                // This message depends only on _isConnected, not on _quoteApi, so it can follow
                // the null-API message in the log.
                if (_isConnected)
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubVolK[{1}]", _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from building or enqueuing the request, is logged
                // here and swallowed. The caller gets no return value or rethrow to signal
                // failure.
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubVolK[{1}] Exception[{2}]",
                         _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Same flow as UnSubMinGreeks, but ExtParam always begins with "ExtendGreeks=1;" and the
        /// local entry is removed from dict_minIv. The ExtendGreeks value (absent, 1 or 2) is what
        /// separates the three minute feeds that share EF_GreeksRawData.
        /// </summary>
        public void UnSubMinIv(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // The trailing semicolon separates the flag from an appended key, so
                    // PiecewiseKey "P1" yields "ExtendGreeks=1;PiecewiseKey=P1". Without a key,
                    // the string ends at the semicolon.
                    q.ExtParam = "ExtendGreeks=1;";
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        q.ExtParam += "PiecewiseKey=" + PiecewiseKey;
                    }
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    // Same "Symbol,PiecewiseKey,EndTime" key scheme as the other minute feeds,
                    // applied to dict_minIv. Nothing is removed when PiecewiseKey is empty.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        lock (dict_minIv)
                        {
                            if (dict_minIv.ContainsKey(Symbol + "," + PiecewiseKey + "," + EndTime.ToString()))
                            {
                                dict_minIv.Remove(Symbol + "," + PiecewiseKey + "," + EndTime.ToString());
                            }
                        }
                    }
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubMinIv[{1}] fail, QuoteAPI is null",
                            _shortID, Symbol));
                }

                if (_isConnected)
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubMinIv[{1}]", _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubMinIv[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Minute-feed unsubscribe that uses "ExtendGreeks=2;" in ExtParam and removes its local
        /// entry from dict_minPCRatio. Otherwise it matches UnSubMinIv step for step.
        /// </summary>
        public void UnSubMinPCRatio(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // The flag value 2 is the only thing telling this request apart from the
                    // UnSubMinIv request with the same symbol and times.
                    q.ExtParam = "ExtendGreeks=2;";
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        q.ExtParam += "PiecewiseKey=" + PiecewiseKey;
                    }
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    // The key is built from EndTime only, not StartTime, so two subscriptions
                    // differing only in StartTime map to the same dictionary entry.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        lock (dict_minPCRatio)
                        {
                            if (dict_minPCRatio.ContainsKey(Symbol + "," + PiecewiseKey + "," + EndTime.ToString()))
                            {
                                dict_minPCRatio.Remove(Symbol + "," + PiecewiseKey + "," + EndTime.ToString());
                            }
                        }
                    }
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubMinPCRatio[{1}] fail, QuoteAPI is null",
                            _shortID, Symbol));
                }

                if (_isConnected)
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubMinPCRatio[{1}]", _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubMinPCRatio[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Subscribes to the day-level feed (EF_GreeksRawDataDay) with "ExtendGreeks=1;". It takes
        /// no PiecewiseKey and keeps no local dictionary entry.
        /// </summary>
        public void SubDayIv(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawDataDay;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    q.ExtParam = "ExtendGreeks=1;";
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    // This success message is written whenever _quoteApi is non-null, even when
                    // disconnected and the request is only waiting in the queue.
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubDayIv[{1}]",
                           _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubDayIv[{1}] fail, QuoteAPI is null",
                           _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService SubDayIv[{1}] Exception[{2}]",
                          _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Day-level counterpart using "ExtendGreeks=2;". It is built exactly like SubDayIv apart
        /// from that flag.
        /// </summary>
        public void SubDayPCRatio(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawDataDay;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    q.ExtParam = "ExtendGreeks=2;";
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubDayPCRatio[{1}]",
                            _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubDayPCRatio[{1}] fail, QuoteAPI is null",
                            _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService SubDayPCRatio[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Unsubscribes the day-level ExtendGreeks=1 feed. For the request to match its
        /// subscription, the symbol and times should be the same values passed to SubDayIv. No
        /// local cache is touched.
        /// </summary>
        public void UnSubDayIv(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawDataDay;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    q.ExtParam = "ExtendGreeks=1;";
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubDayIv[{1}] fail, QuoteAPI is null",
                            _shortID, Symbol));
                }

                // As in the minute unsubscribes, this log depends only on the connection flag.
                if (_isConnected)
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubDayIv[{1}]", _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubDayIv[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Unsubscribes the day-level ExtendGreeks=2 feed queued by SubDayPCRatio. No local cache
        /// is touched.
        /// </summary>
        public void UnSubDayPCRatio(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawDataDay;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    q.ExtParam = "ExtendGreeks=2;";
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubDayPCRatio[{1}] fail, QuoteAPI is null",
                            _shortID, Symbol));
                }

                if (_isConnected)
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubDayPCRatio[{1}]", _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubDayPCRatio[{1}] Exception[{2}]",
                       _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Queues an unsubscribe with data type 900, the same literal SubSnapshot uses. StartTime
        /// and EndTime are passed exactly as given, without the 8-digit normalization SubSnapshot
        /// applies. The snapshot cache dictionaries are left as they are.
        /// </summary>
        public void UnSubSnapshot(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = 900;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubSnapshot[{1}]", _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubSnapshot[{1}] fail, QuoteAPI is null",
                           _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubSnapshot[{1}] Exception[{2}]",
                         _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// For each day from StartTime to EndTime inclusive, replays cached snapshot quotes and
        /// greeks for Product through _quoteWorkSet. For any day where either cache is empty, it
        /// also queues a one-day request with data type 900.
        /// </summary>
        public void SubSnapshot(string Product, int StartTime, int EndTime)
        {
            try
            {
                // A null or empty product returns at once, without logging or queuing anything.
                if (String.IsNullOrEmpty(Product))
                {
                    return;
                }

                // An 8-digit yyyyMMdd value gains two trailing zeros, giving yyyyMMdd00. This is
                // the same shape the per-day requests below send, and dividing by 100 then
                // recovers the 8-digit date.
                if (StartTime.ToString().Length == 8)
                {
                    StartTime *= 100;
                }

                if (EndTime.ToString().Length == 8)
                {
                    EndTime *= 100;
                }


                // Integer division by 100 drops the last two digits. Only inputs that were 8 or 10
                // digits long end up with an 8-digit date here.
                string startDate = StartTime / 100 + "";
                string endDate = EndTime / 100 + "";

                // Any other length returns silently, without logging.
                if (startDate.Length != 8 || endDate.Length != 8)
                {
                    return;
                }

                // The date is rebuilt as "yyyy/MM/dd" and parsed. An impossible date such as month
                // 13 makes Parse throw, and the catch at the end logs it.
                DateTime startDay = DateTime.Parse(String.Format("{0}/{1}/{2}",
                        startDate.Substring(0, 4), startDate.Substring(4, 2), startDate.Substring(6, 2)));

                DateTime endDay = DateTime.Parse(String.Format("{0}/{1}/{2}",
                        endDate.Substring(0, 4), endDate.Substring(4, 2), endDate.Substring(6, 2)));

                string date = null;
                bool isQuoteCached = false;
                bool isGreeksCached = false;

                // The loop is inclusive of endDay. If startDay is after endDay, Days is negative
                // on the first check and no day is processed.
                DateTime day = startDay;

                while (endDay.Subtract(day).Days >= 0)
                {
                    date = day.ToString("yyyyMMdd");
                    // Both flags reset for every day, so whether to request is decided per day,
                    // not for the whole range.
                    isQuoteCached = false;
                    isGreeksCached = false;

                    // The outer key is "Product,date". The inner dictionary maps each key to its
                    // cached snapshot for that day.
                    if (dict_date_symbol_snap_quote.ContainsKey(Product + "," + date))
                    {
                        foreach (string key in dict_date_symbol_snap_quote[Product + "," + date].Keys)
                        {
                            QuoteData quote = dict_date_symbol_snap_quote[Product + "," + date][key];
                            // The flag turns true whenever any cached entry exists, even with no
                            // OnSnapshotQuoteData handler. So the presence of data, not its
                            // delivery, decides whether a request is sent.
                            isQuoteCached = true;
                            if (OnSnapshotQuoteData != null)
                            {
                                if (_quoteWorkSet == null)
                                {
                                    _logManager.Warn(String.Format("[{0}] TCoreQuoteService QuoteAPI_OnQuoteData[{1}] fail, _quoteWorkSet is null",
                                            _shortID, key));
                                }
                                else
                                {
                                    // Each cached quote is paired with its yyyyMMdd date and
                                    // handed to _quoteWorkSet, not raised as an event here.
                                    var dataContext = new SnapshotQuoteWorkSetDataContext()
                                    {
                                        Key = key,
                                        Value = Tuple.Create<string, QuoteData>(date, quote)
                                    };

                                    _quoteWorkSet.Feed(dataContext);
                                }
                            }
                        }
                    }

                    // Greeks are replayed the same way from dict_date_symbol_snap_greeks. The same
                    // _quoteWorkSet null check applies.
                    if (dict_date_symbol_snap_greeks.ContainsKey(Product + "," + date))
                    {
                        foreach (string key in dict_date_symbol_snap_greeks[Product + "," + date].Keys)
                        {
                            GreeksData greeks = dict_date_symbol_snap_greeks[Product + "," + date][key];
                            isGreeksCached = true;
                            if (OnSnapshotGreeksData != null)
                            {
                                if (_quoteWorkSet == null)
                                {
                                    _logManager.Warn(String.Format("[{0}] TCoreQuoteService QuoteAPI_OnQuoteData[{1}] fail, _quoteWorkSet is null",
                                            _shortID, key));
                                }
                                else
                                {
                                    var dataContext = new SnapshotGreeksWorkSetDataContext()
                                    {
                                        Key = key,
                                        Value = Tuple.Create<string, GreeksData>(date, greeks)
                                    };

                                    _quoteWorkSet.Feed(dataContext);
                                }
                            }
                        }
                    }

                    // One request is sent if either the quote cache or the greeks cache is empty
                    // for the day. So a day with only cached quotes is still requested, and its
                    // quotes are replayed as well.
                    if (!isQuoteCached || !isGreeksCached)
                    {
                        // Start and end are both that day's yyyyMMdd times 100, so each request
                        // covers exactly one day. A three-day range with nothing cached queues
                        // three separate requests.
                        int requestStart = int.Parse(day.ToString("yyyyMMdd")) * 100;
                        int requestEnd = int.Parse(day.ToString("yyyyMMdd")) * 100;

                        if (_quoteApi != null)
                        {
                            QueueObject q = new QueueObject();
                            q.DataType = 900;
                            q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                            q.Symbol = Product;
                            q.StartTime = requestStart;
                            q.EndTime = requestEnd;
                            SubUnsubQueue.Enqueue(q);
                            if (_isConnected)
                            {
                                if (worker == null)
                                {
                                    worker = new Worker(this);
                                    worker.Start();
                                }
                                else
                                {
                                    worker.Resume();
                                }
                            }

                            _logManager.Info(string.Format("[{0}] TCoreQuoteService SubSnapshot[{1}][{2}][{3}]",
                                  _shortID, Product, requestStart, requestEnd));
                        }
                        else
                        {
                            _logManager.Info(string.Format("[{0}] TCoreQuoteService SubSnapshot[{1}][{2}][{3}] fail, QuoteAPI is null",
                                   _shortID, Product, requestStart, requestEnd));
                            // Returning here ends the loop, so later days in the range are neither
                            // replayed from cache nor requested.
                            return;
                        }
                    }

                    // Moves to the next calendar day. AddDays handles month and year rollover.
                    day = day.AddDays(1);
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService SubSnapshot[{1}] Exception[{2}]",
                        _shortID, Product, ex.ToString()));
            }
        }

        /// <summary>
        /// Subscribes to the real-time feed (EF_RealQryData) by symbol alone. The request carries
        /// no times and no ExtParam.
        /// </summary>
        public void SubSymbol(string Symbol)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_RealQryData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubSymbol[{1}]", _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubSymbol[{1}] fail, QuoteAPI is null",
                           _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService SubSymbol[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Mirror of SubSymbol with the Unsub type. It keeps no local state and only enqueues the
        /// request.
        /// </summary>
        public void UnSubSymbol(string Symbol)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_RealQryData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubSymbol[{1}]", _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubSymbol[{1}] fail, QuoteAPI is null",
                            _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubSymbol[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Subscribes to real-time greeks (EF_GreeksRealQryData). GreeksType is copied through
        /// unchanged, and the default empty string is sent as is.
        /// </summary>
        public void SubGreeks(string Symbol, string GreeksType = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRealQryData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.GreeksType = GreeksType;
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubGreeks[{1}]", _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService SubGreeks[{1}] fail, QuoteAPI is null",
                          _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService SubGreeks[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Mirror of SubGreeks with the Unsub type. GreeksType is copied as given, so the value
        /// passed decides which greeks subscription the request names.
        /// </summary>
        public void UnSubGreeks(string Symbol, string GreeksType = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRealQryData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.GreeksType = GreeksType;
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubGreeks[{1}]", _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubGreeks[{1}] fail, QuoteAPI is null",
                            _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubGreeks[{1}] Exception[{2}]",
                       _shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Maps the history kind to a numeric flag and publishes a REMOVEHISTORYCACHE topic with it
        /// on _quoteApi straight away, bypassing the queue and the worker. There is no try/catch
        /// here, so an exception from the publish call reaches the caller.
        /// </summary>
        public void RemoveHistoryCache(
            HistoryType enumType,
            string strSymbol)
        {
            // 700 is both the value for HistoryType.All and the fallback for any enum value the
            // switch does not list.
            int timeFlag = 700;

            switch (enumType)
            {
                case HistoryType.All:
                    timeFlag = 700;
                    break;
                case HistoryType.Minute1:
                    timeFlag = 20;
                    break;
                case HistoryType.Day1:
                    timeFlag = 2;
                    break;
                case HistoryType.Month1:
                    timeFlag = 4;
                    break;
                case HistoryType.OptionMinute1:
                    timeFlag = 5;
                    break;
                case HistoryType.OptionSettlement1:
                    timeFlag = 9;
                    break;
            }

            _logManager.Info($"RemoveHistoryCache({enumType}, {strSymbol}) {timeFlag}");

            object result = null;
            // The result passed by ref is not read afterwards.
            _quoteApi.TopicPublish("REMOVEHISTORYCACHE", timeFlag, strSymbol, ref result);

            // Blocks the calling thread for 100 ms after publishing before returning.
            Thread.Sleep(100);

            return;
        }

        /// <summary>
        /// Subscribes to one-second bars (EF_SecKLine) over StartTime..EndTime. ExtParam is set
        /// only when PiecewiseKey is non-empty, and no local dictionary entry is kept.
        /// </summary>
        public void Sub1Sec(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_SecKLine;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        // Unlike the ExtendGreeks feeds, the key is the whole ExtParam, with no
                        // preceding flag or separator.
                        q.ExtParam = "PiecewiseKey=" + PiecewiseKey;
                    }
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }

                    _logManager.Info(string.Format("[{0}] TCoreQuoteService Sub1Sec[{1}]", _shortID, Symbol));
                }
                else
                {
                    _logManager.Info(string.Format("[{0}] TCoreQuoteService Sub1Sec[{1}] fail, QuoteAPI is null",
                          _shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(string.Format("[{0}] TCoreQuoteService Sub1Sec[{1}] Exception[{2}]",
                        _shortID, Symbol, ex.ToString()));
            }
        }
    }
}
