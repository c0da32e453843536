/*
 * Turns subscribe and unsubscribe calls for several quote data streams into QueueObject requests
 * on SubUnsubQueue, and reads cached per-symbol results back out of shared dictionaries. Each
 * request names a data type, a sub or unsub flag, the symbol, the time window and an optional
 * ExtParam string. When the service is connected, the same Worker is created and started on first
 * use and resumed on later calls. Unsubscribes for some streams also drop the matching cache
 * entry, using the key "Symbol,PiecewiseKey,EndTime" or "Symbol,StartTime,EndTime". Readers lock
 * the dictionary they use, and borrow TimeAndSalesItem objects from a pool that they return after
 * copying the values out.
 */
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Utilities;
using System;
using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        #region ISymbolInfoService
        /// <summary>
        /// Subscribes to the EF_SecGreeksRawData stream with ExtendGreeks=0, the setting that tells
        /// this request apart from Sub1SecIv. It returns nothing and never throws; success or
        /// failure shows only in the log.
        /// </summary>
        public void Sub1SecGreeks(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                // If _quoteApi is null, nothing is queued and the call only logs a failure line.
                if (_quoteApi != null)
                {
                    // A new QueueObject is built on each call, so two identical calls queue two
                    // identical requests. No duplicates are filtered here.
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_SecGreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // ExtParam holds ';'-terminated settings. With PiecewiseKey "P1" the result is
                    // "ExtendGreeks=0;PiecewiseKey=P1".
                    q.ExtParam = "ExtendGreeks=0;";

                    // A piecewise key is appended after the ExtendGreeks setting.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                        q.ExtParam += "PiecewiseKey=" + PiecewiseKey;

                    // The request is queued before the connection check, so it stays queued even
                    // when the service is disconnected.
                    SubUnsubQueue.Enqueue(q);

                    // When not connected, the request is only queued. This method neither creates
                    // nor resumes the worker.
                    if (_isConnected)
                    {
                        // The worker is created lazily and then reused. Later calls resume the
                        // existing instance instead of starting another.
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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService Sub1SecGreeks[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService Sub1SecGreeks[" + Symbol + "] fail, QuoteAPI is null");

            }
            catch (Exception e)
            {
                // Any exception in building, queuing or waking the worker is logged here and
                // swallowed.
                _logManager.Error("[" + _shortID + "] TCoreQuoteService Sub1SecGreeks[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Subscribes to the same EF_SecGreeksRawData stream as Sub1SecGreeks. The only difference
        /// is ExtendGreeks=1 in ExtParam.
        /// </summary>
        public void Sub1SecIv(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_SecGreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // With PiecewiseKey "P1" this gives "ExtendGreeks=1;PiecewiseKey=P1". With no
                    // key it stays "ExtendGreeks=1;".
                    q.ExtParam = "ExtendGreeks=1;";
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                        q.ExtParam += "PiecewiseKey=" + PiecewiseKey;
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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService Sub1SecIv[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService Sub1SecIv[" + Symbol + "] fail, QuoteAPI is null");

            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService Sub1SecIv[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }
        #endregion

        #region IQuoteService
        /// <summary>
        /// Subscribes by Symbol and time window with the EF_Kline data type. It sets no ExtParam,
        /// so no piecewise key can be passed.
        /// </summary>
        public void SubMatchList(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    // GetMatchListData reads dict_matchListData under the key
                    // "Symbol,StartTime,EndTime" built from these same values.
                    q.DataType = (int)ApiParam.EF_Kline;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubMatchList[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubMatchList[" + Symbol + "] fail, QuoteAPI is null");

            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService SubMatchList[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Unsubscribes the EF_SecKLine stream. When a piecewise key is given, it also removes that
        /// key's cached time-and-sales entry from dict_matchListData.
        /// </summary>
        public void UnSub1Sec(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_SecKLine;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;

                    // Unlike the subscribe calls for greeks and IV, ExtParam here is only the
                    // piecewise setting, and it stays unset when the key is empty.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                        q.ExtParam = "PiecewiseKey=" + PiecewiseKey;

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
                    // The cache is cleaned only for piecewise requests. Without a key, any entry
                    // under "Symbol,StartTime,EndTime" is left in dict_matchListData.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        lock (dict_matchListData)
                        {
                            // The key matches the one Get1SecData builds when a PiecewiseKey is
                            // given. Symbol "X", key "P1" and EndTime 93000 give "X,P1,93000".
                            // StartTime plays no part in the key.
                            if (dict_matchListData.ContainsKey(Symbol + "," + PiecewiseKey + "," + EndTime.ToString()))
                            {
                                dict_matchListData.Remove(Symbol + "," + PiecewiseKey + "," + EndTime.ToString());
                            }
                        }
                    }
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSub1Sec[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSub1Sec[" + Symbol + "] fail, QuoteAPI is null");
            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService UnSub1Sec[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Unsubscribes the greeks stream. A piecewise unsubscribe also removes the cached entry
        /// from dict_SecGreeks under "Symbol,PiecewiseKey,EndTime".
        /// </summary>
        public void UnSub1SecGreeks(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_SecGreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // ExtParam carries no ExtendGreeks setting here, only "PiecewiseKey=..." when
                    // a key is given.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                        q.ExtParam = "PiecewiseKey=" + PiecewiseKey;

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

                    // Removal happens under the dictionary's own lock, so it cannot interleave
                    // with other code that locks dict_SecGreeks.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        lock (dict_SecGreeks)
                        {
                            if (dict_SecGreeks.ContainsKey(Symbol + "," + PiecewiseKey + "," + EndTime.ToString()))
                            {
                                dict_SecGreeks.Remove(Symbol + "," + PiecewiseKey + "," + EndTime.ToString());
                            }
                        }
                    }
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSub1SecGreeks[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSub1SecGreeks[" + Symbol + "] fail, QuoteAPI is null");
            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService UnSub1SecGreeks[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Unsubscribes the IV variant: same data type as the greeks stream, with ExtendGreeks=1. A
        /// piecewise unsubscribe then clears the entry from dict_SecIv.
        /// </summary>
        public void UnSub1SecIv(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_SecGreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // The ExtParam text matches what Sub1SecIv sends for the same piecewise key,
                    // for example "ExtendGreeks=1;PiecewiseKey=P1".
                    q.ExtParam = "ExtendGreeks=1;";
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                        q.ExtParam += "PiecewiseKey=" + PiecewiseKey;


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

                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        // The cached IV data sits in its own dictionary, dict_SecIv, and is keyed
                        // the same way as dict_SecGreeks.
                        lock (dict_SecIv)
                        {
                            if (dict_SecIv.ContainsKey(Symbol + "," + PiecewiseKey + "," + EndTime.ToString()))
                            {
                                dict_SecIv.Remove(Symbol + "," + PiecewiseKey + "," + EndTime.ToString());
                            }
                        }
                    }
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSub1SecIv[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSub1SecIv[" + Symbol + "] fail, QuoteAPI is null");
            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService UnSub1SecIv[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Unsubscribes the EF_Kline request made by SubMatchList. It does not touch
        /// dict_matchListData, so cached data stays readable through GetMatchListData afterwards.
        /// </summary>
        public void UnSubMatchList(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_Kline;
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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubMatchList[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubMatchList[" + Symbol + "] fail, QuoteAPI is null");

            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService UnSubMatchList[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Subscribes the EF_PKline stream for a time window. Results are read back through
        /// GetPriceListData under "Symbol,StartTime,EndTime".
        /// </summary>
        public void SubPriceList(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_PKline;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubPriceList[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubPriceList[" + Symbol + "] fail, QuoteAPI is null");
            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService SubPriceList[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Unsubscribes EF_PKline and always removes the cached price list for the window, whether
        /// or not the service is connected.
        /// </summary>
        public void UnSubPriceList(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_PKline;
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

                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubPriceList[" + Symbol + "]");
                    // This removal runs after the request is queued and logged. It is skipped only
                    // when _quoteApi is null or an earlier step throws.
                    lock (dict_priceListData)
                    {
                        // Symbol "X", StartTime 90000 and EndTime 93000 give the key
                        // "X,90000,93000", the same key GetPriceListData reads.
                        if (dict_priceListData.ContainsKey(Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()))
                        {
                            dict_priceListData.Remove(Symbol + "," + StartTime.ToString() + ","
                                + EndTime.ToString());
                        }
                    }
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubPriceList[" + Symbol + "] fail, QuoteAPI is null");
            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService UnSubPriceList[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Subscribes the EF_MinK stream. ExtParam is set only when a piecewise key is given, as
        /// "PiecewiseKey=&lt;key&gt;".
        /// </summary>
        public void SubMinK(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_MinK;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;

                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                        q.ExtParam = "PiecewiseKey=" + PiecewiseKey;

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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubMinK[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubMinK[" + Symbol + "] fail, QuoteAPI is null");

            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService SubMinK[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Unsubscribes EF_MinK. A piecewise unsubscribe also removes the cached entry in dict_minK
        /// under "Symbol,PiecewiseKey,EndTime".
        /// </summary>
        public void UnSubMinK(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_MinK;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                        q.ExtParam = "PiecewiseKey=" + PiecewiseKey;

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

                    // Without a piecewise key, no entry is removed from dict_minK.
                    if (!Utility.IsNullOrEmpty(PiecewiseKey))
                    {
                        lock (dict_minK)
                        {
                            if (dict_minK.ContainsKey(Symbol + "," + PiecewiseKey + "," + EndTime.ToString()))
                            {
                                dict_minK.Remove(Symbol + "," + PiecewiseKey + "," + EndTime.ToString());
                            }
                        }
                    }
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubMinK[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubMinK[" + Symbol + "] fail, QupteAPI is null");
            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService UnSubMinK[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Subscribes the EF_DayK stream by symbol and time window, with no ExtParam.
        /// </summary>
        public void SubDayK(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_DayK;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubDayK[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService SubDayK[" + Symbol + "] fail, QuoteAPI is null");

            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService SubDayK[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }

        /// <summary>
        /// Unsubscribes EF_DayK. No cache entry is removed here.
        /// </summary>
        public void UnSubDayK(string Symbol, int StartTime, int EndTime)
        {
            try
            {
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_DayK;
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
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubDayK[" + Symbol + "]");
                }
                else
                    _logManager.Info("[" + _shortID + "] TCoreQuoteService UnSubDayK[" + Symbol + "] fail, QuoteAPI is null");
            }
            catch (Exception e)
            {
                _logManager.Error("[" + _shortID + "] TCoreQuoteService UnSubDayK[" + Symbol + "] Exception[" + e.ToString() + "]");
            }
        }
        /// <summary>
        /// Returns true only when the quote API's isHoliday result is exactly 1; every other value
        /// gives false. There is no null check on _quoteApi and no try/catch, so any exception from
        /// the call reaches the caller.
        /// </summary>
        public bool IsHoliday(string strDate, string strSymbol)
        {
            if (_quoteApi.isHoliday(strDate, strSymbol) == 1)
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Gives the lot size for a symbol: 100 only for a stock on the exchange "SSE", and 1 for
        /// everything else.
        /// </summary>
        protected int GetRoundLots(string exchange, SymbolType symbolType, string symbol)
        {
            // The exchange comparison is an exact, case-sensitive string match, so "sse" falls
            // through to 1.
            if (symbolType.Equals(SymbolType.Stock) && "SSE".Equals(exchange))
                return 100;
            else
                return 1;
        }
        #endregion

        /// <summary>
        /// Copies one time-and-sales record at position Index out of the cached batch into a new
        /// SecData. It returns null when the key is not cached or any step throws.
        /// </summary>
        public SecData Get1SecData(string Symbol, int StartTime, int EndTime, int Index, string PiecewiseKey = "")
        {
            try
            {
                string Ks = "";
                // The key depends on whether a piecewise key is given. Symbol "X", StartTime
                // 90000, EndTime 93000 gives "X,90000,93000". Adding PiecewiseKey "P1" gives
                // "X,P1,93000", which matches the entry UnSub1Sec removes.
                if (Utility.IsNullOrEmpty(PiecewiseKey))
                    Ks = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();
                else
                    Ks = Symbol + "," + PiecewiseKey + "," + EndTime.ToString();
                // The lock is held for the whole read, so an unsubscribe cannot remove the entry
                // while the item is being copied.
                lock (dict_matchListData)
                {
                    if (dict_matchListData.ContainsKey(Ks))
                    {
                        TimeAndSales sec = dict_matchListData[Ks];
                        // A pooled item serves as scratch space; GetItem fills it in place for
                        // this Index.
                        TimeAndSalesItem item = GetTimeAndSalesItem();
                        sec.GetItem(Index, item);
                        SecData d1 = new SecData(sec.Symbol, item.Ask, item.Bid, item.TradingPrice, item.Date, item.FilledTime, item.ItemIndex
                            , item.TradeQuantity, item.TradeVolume);

                        d1.TradingPriceString = TCoreConvertToDisplay(sec.Symbol, item.TradingPrice);
                        // The item goes back to the pool only after SecData has copied every
                        // field, because later callers will overwrite it.
                        ReleaseTimeAndSalesItem(item);
                        return d1;
                    }
                }
            }
            catch (Exception e)
            {
                _logManager.Error(e.Message + Environment.NewLine + e.StackTrace
                );
            }
            // Null covers both a missing cache entry and a caught exception, so callers cannot
            // tell the two apart.
            return null;
        }

        /// <summary>
        /// Works like Get1SecData but builds MatchListData. It always uses the
        /// "Symbol,StartTime,EndTime" key, so entries stored under a piecewise key are never found
        /// here.
        /// </summary>
        public MatchListData GetMatchListData(string Symbol, int StartTime, int EndTime, int Index)
        {
            try
            {
                lock (dict_matchListData)
                {
                    // Symbol "X" with window 90000 to 93000 looks up "X,90000,93000".
                    if (dict_matchListData.ContainsKey(Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()))
                    {
                        TimeAndSales sec = dict_matchListData[Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()];
                        TimeAndSalesItem item = GetTimeAndSalesItem();
                        sec.GetItem(Index, item);
                        MatchListData d1 = new MatchListData(sec.Symbol, item.Ask, item.Bid, item.TradingPrice, item.Date, item.FilledTime, item.ItemIndex
                            , item.TradeQuantity, item.TradeVolume);

                        d1.TradingPriceString = TCoreConvertToDisplay(sec.Symbol, item.TradingPrice);
                        ReleaseTimeAndSalesItem(item);
                        return d1;
                    }
                }
            }
            catch (Exception e)
            {
                _logManager.Error(e.Message + Environment.NewLine + e.StackTrace
                 );
            }
            return null;
        }

        /// <summary>
        /// Hands out a reusable TimeAndSalesItem from queueTimeAndSalesItem, or a new one when the
        /// pool has none. The result is never null.
        /// </summary>
        public TimeAndSalesItem GetTimeAndSalesItem()
        {
            TimeAndSalesItem item = null;
            lock (queueTimeAndSalesItem)
            {
                // The empty check and the dequeue run under one lock. If TryDequeue still fails, a
                // fresh item is created instead of returning null.
                if (queueTimeAndSalesItem.IsEmpty)
                {
                    item = new TimeAndSalesItem();
                }
                else if (queueTimeAndSalesItem.TryDequeue(out item))
                {

                }
                else
                    item = new TimeAndSalesItem();
            }
            return item;
        }

        /// <summary>
        /// Returns an item to the pool for reuse. The caller must stop using it afterwards, since
        /// the next GetTimeAndSalesItem may hand it out and overwrite it.
        /// </summary>
        public void ReleaseTimeAndSalesItem(TimeAndSalesItem item)
        {
            lock (queueTimeAndSalesItem)
            {
                // The pool has no size limit; every released item is kept.
                queueTimeAndSalesItem.Enqueue(item);
            }
        }
        /// <summary>
        /// Returns the price levels Index1 to Index2 of the cached price-by-volume batch, each with
        /// its display text and volume, or null when no batch is cached under
        /// "Symbol,StartTime,EndTime" or reading it fails.
        /// </summary>
        public PriceListData GetPriceListData(string Symbol, int StartTime, int EndTime, int Index1, int Index2)
        {
            try
            {
                lock (dict_priceListData)
                {
                    if (dict_priceListData.ContainsKey(Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()))
                    {
                        PriceByVolume pv = dict_priceListData[Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()];
                        PriceListData d1 = new PriceListData(pv.Symbol);
                        // The range is inclusive at both ends. Index1 2 and Index2 4 read levels
                        // 2, 3 and 4, and Index1 greater than Index2 gives empty lists.
                        for (int Index = Index1; Index <= Index2; Index++)
                        {
                            // Prices, PriceStrings and Volumes are filled in step, so position i
                            // in each list describes the same level.
                            long price = pv.GetPrice(Index);
                            d1.Prices.Add(price);
                            d1.PriceStrings.Add(TCoreConvertToDisplay(pv.Symbol, price));
                            d1.Volumes.Add(pv.GetVolume(Index));
                        }
                        // The result is returned while the lock is still held; the lock is
                        // released as the method exits.
                        return d1;
                    }
                }
            }
            catch (Exception e)
            {
                _logManager.Error(e.Message + Environment.NewLine + e.StackTrace
                 );
            }
            return null;
        }
    }
}
