/*
 * Drains queued subscription requests and buffered real-time updates for the quote service.
 * DequeueSubUnsub empties SubUnsubQueue and fills the shared dataParam for each data type. It then
 * sends subscribe or unsubscribe calls to _quoteApi, dropping cached quote or Greeks entries after
 * a confirmed unsubscribe, or, for login type 9, turns history subscriptions into work-set
 * contexts fed to _quoteHistoryWorkSet. DoQuoteUpdate snapshots pending quote and Greeks updates
 * under their locks, then converts and forwards them in arrival order through OnQuoteData and
 * OnGreeksData, pacing itself with short sleeps. Both methods are static and take the service
 * instance for its caches, history work set and events.
 */
using System.Threading;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Utilities;
using I4Framework;
using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    #region TCoreQuoteService

    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        // Queue
        private enum EnumSubUnsubType { Sub = 1, Unsub = 2 };
        /// <summary>
        /// One queued request: DataType is an ApiParam value or one of the literal codes handled
        /// below, SubUnsubType is an EnumSubUnsubType value stored as int, and StartTime, EndTime,
        /// GreeksType and ExtParam are read only by the data types that use them.
        /// </summary>
        private struct QueueObject
        {
            public int DataType;
            public int SubUnsubType;
            public string Symbol;
            public string GreeksType;
            public string ExtParam;
            public int StartTime;
            public int EndTime;
        }

        /// <summary>
        /// Drains SubUnsubQueue until TryDequeue finds it empty, so requests are sent in queue
        /// order and items enqueued during the drain are handled in the same call. Every request
        /// reuses the static dataParam, so two concurrent runs would overwrite each other's
        /// parameters.
        /// </summary>
        public static void DequeueSubUnsub(TCoreQuoteService service)
        {
            while (SubUnsubQueue.TryDequeue(out QueueObject queueObj))
            {
                // Resetting first keeps fields from the previous request, such as GreeksType or
                // ExtParam, from carrying into this one, because most cases set only some fields.
                ClearDataParam(dataParam);

                switch (queueObj.DataType)
                {
                    // Real-time quotes need only the symbol; every case that fills dataParam also
                    // sets SecurityType 9.
                    case (int)ApiParam.EF_RealQryData://即時行情

                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;
                        
                        break;

                    // The empty case labels from here through 900 fall through to one shared body,
                    // so all of these chart requests and the literal 900 request take symbol, time
                    // range and an optional ExtParam.
                    case (int)ApiParam.EF_Kline://成交價量走勢


                    case (int)ApiParam.EF_PKline://委買賣價量走勢


                    case (int)ApiParam.EF_MinK://分K走勢(盤中分K)


                    case (int)ApiParam.EF_DayK://日K走勢


                    case (int)ApiParam.EF_SecKLine://秒K走勢


                    case 900://歷史IV行情


                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;
                        dataParam.StartTime = queueObj.StartTime;
                        dataParam.EndTime = queueObj.EndTime;
                        // ExtParam is copied only when non-empty; otherwise the cleared value
                        // stays.
                        if (!Utility.IsNullOrEmpty(queueObj.ExtParam))
                        {
                            dataParam.ExtParam = queueObj.ExtParam;
                        }

                        break;

                    case (int)ApiParam.EF_GreeksRealQryData:// 即時希臘字母                        

                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;

                        // An empty GreeksType is resolved in order: the app common property
                        // GreeksType, then the permanent global GreeksType with "REAL" passed as
                        // its default. Only an exact empty string triggers this lookup; any other
                        // queued value is used as is.
                        if (queueObj.GreeksType == "")
                        {
                            // 取 Custom App 存的 Last_Greeks_Type
                            string greeksType = Func.GetAppCommonProperty("GreeksType", "").ToString();

                            if (greeksType == "")
                            {
                                greeksType = Func.GetAppGlobalPermanentData("GreeksType", "REAL").ToString();
                            }

                            dataParam.GreeksType = greeksType;
                        }
                        else
                        {
                            dataParam.GreeksType = queueObj.GreeksType;
                        }

                        break;

                    case (int)ApiParam.EF_Greeks1MRawQry:// Greeks歷史資料     

                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;
                        // Here ExtParam is copied unconditionally, even when empty.
                        dataParam.ExtParam = queueObj.ExtParam;

                        break;

                    case (int)ApiParam.EF_GreeksRawData:// 歷史IV行情

                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;
                        dataParam.StartTime = queueObj.StartTime;
                        dataParam.EndTime = queueObj.EndTime;

                        // Symbols without ".O." get GreeksType "Volatility", and symbols
                        // containing it keep the cleared GreeksType; the two other raw Greeks
                        // history cases below repeat this rule.
                        if (!(dataParam.Symbol).Contains(".O."))
                        {
                            dataParam.GreeksType = "Volatility";
                        }

                        if (!Utility.IsNullOrEmpty(queueObj.ExtParam))
                        {
                            dataParam.ExtParam = queueObj.ExtParam;
                        }
                        break;

                    case (int)ApiParam.EF_HistoryTickData://歷史時間刻度行情

                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;
                        dataParam.StartTime = queueObj.StartTime;
                        dataParam.EndTime = queueObj.EndTime;
                        // History tick requests pass GreeksType through as queued, with no
                        // fallback lookup.
                        dataParam.GreeksType = queueObj.GreeksType;

                        break;

                    case (int)ApiParam.EF_GreeksRawDataDay:// 歷史IV行情

                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;
                        dataParam.StartTime = queueObj.StartTime;
                        dataParam.EndTime = queueObj.EndTime;

                        if (!(dataParam.Symbol).Contains(".O."))
                        {
                            dataParam.GreeksType = "Volatility";
                        }

                        if (!Utility.IsNullOrEmpty(queueObj.ExtParam))
                        {
                            dataParam.ExtParam = queueObj.ExtParam;
                        }
                        break;

                    case (int)ApiParam.EF_SecGreeksRawData:// 歷史 Greeks

                        dataParam.SecurityType = 9;
                        dataParam.Symbol = queueObj.Symbol;
                        dataParam.StartTime = queueObj.StartTime;
                        dataParam.EndTime = queueObj.EndTime;

                        if (!(dataParam.Symbol).Contains(".O."))
                        {
                            dataParam.GreeksType = "Volatility";
                        }

                        if (!Utility.IsNullOrEmpty(queueObj.ExtParam))
                        {
                            dataParam.ExtParam = queueObj.ExtParam;
                        }
                        break;

                    // These numeric types leave dataParam as cleared; under the condition below
                    // they still reach the quote API, and for login type 9 they are dropped.
                    case 8://FutureChart

                        break;

                    case 11://證券歷史成交

                        break;

                    case 12://證券歷史委託

                        break;

                    case 13://期權釋出委買賣量

                        break;

                    case 14://盤中大單成交量

                        break;

                    case 15://買賣帳戶明細

                        break;

                    case 16://買賣成交量

                        break;

                    case 17://買賣未平倉量

                        break;

                    case 18://期權de-facto部位

                        break;
                }

                #region 送請求

                // Requests go to the quote API unless the login type is 9. For type 9, only
                // real-time quotes, real-time Greeks and EF_Greeks1MRawQry still go to the API,
                // and every other type takes the branch below.
                if (_nLoginType != 9 || queueObj.DataType == (int)ApiParam.EF_RealQryData || queueObj.DataType == (int)ApiParam.EF_GreeksRealQryData || queueObj.DataType == (int)ApiParam.EF_Greeks1MRawQry) 
                {
                    // A SubUnsubType other than Sub or Unsub sends nothing.
                    if (queueObj.SubUnsubType == (int)EnumSubUnsubType.Sub)
                    {
                        _quoteApi.SubQuote(queueObj.DataType, dataParam);
                    }
                    else if (queueObj.SubUnsubType == (int)EnumSubUnsubType.Unsub)
                    {
                        // The cache is cleared only when UnsubQuote's reply is non-empty and
                        // contains the symbol, and the symbol contains "TC.O."; any other reply
                        // leaves the cached data in place.
                        string reply = _quoteApi.UnsubQuote(queueObj.DataType, dataParam);
                        // 退訂刪除行情暫存
                        if ((queueObj.DataType == (int)ApiParam.EF_RealQryData || queueObj.DataType == (int)ApiParam.EF_GreeksRealQryData) &&
                            !Utility.IsNullOrEmpty(reply) && queueObj.Symbol.Contains("TC.O.") && reply.Contains(queueObj.Symbol))
                        {// 如果是即時行情且成功退訂，則刪除該商品的暫存資料：_dctQuoteData、_dctGreeksData
                            if (queueObj.DataType == (int)ApiParam.EF_RealQryData)
                            {
                                // Removal runs under a lock on the dictionary instance, so it
                                // excludes any other code locking that same object.
                                lock (service._dctQuoteData)
                                {
                                    if (service._dctQuoteData.ContainsKey(queueObj.Symbol))
                                    {
                                        service._dctQuoteData.Remove(queueObj.Symbol);
                                    }
                                }
                            }
                            else if (queueObj.DataType == (int)ApiParam.EF_GreeksRealQryData)
                            {
                                lock (service._dctGreeksData)
                                {
                                    // Greeks cache keys are the symbol, a comma and the resolved
                                    // GreeksType, so an unsubscribe that fell back to "REAL"
                                    // removes "<symbol>,REAL" and a different type on the same
                                    // symbol stays cached.
                                    if (service._dctGreeksData.ContainsKey(queueObj.Symbol + "," + dataParam.GreeksType))
                                    {
                                        service._dctGreeksData.Remove(queueObj.Symbol + "," + dataParam.GreeksType);
                                    }
                                }
                            }
                        }
                    }
                }
                else// 虛擬帳號
                {
                    // For login type 9, unsubscribe requests are ignored; subscriptions become
                    // work-set contexts keyed by symbol, with Count starting at 0, and are fed to
                    // _quoteHistoryWorkSet.
                    if (queueObj.SubUnsubType == (int)EnumSubUnsubType.Sub) // 將請求放進Queue，讓Mass Ef處理
                    {
                        switch (queueObj.DataType)
                        {
                            case (int)ApiParam.EF_Kline:
                                {
                                    MatchListDataCount eventArgs = new MatchListDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;

                                    MatchListWorkSetDataContext myCtx = new MatchListWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;
                            case (int)ApiParam.EF_PKline:
                                {
                                    PriceListDataCount eventArgs = new PriceListDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;

                                    PriceListWorkSetDataContext myCtx = new PriceListWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;
                            case (int)ApiParam.EF_MinK:
                                {
                                    MinKDataCount eventArgs = new MinKDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;
                                    // Replace strips every "PiecewiseKey=" token and keeps the
                                    // rest of the string, so "PiecewiseKey=abc" gives "abc"; an
                                    // ExtParam without the token leaves PiecewiseKey unset.
                                    if (!Utility.IsNullOrEmpty(queueObj.ExtParam) && queueObj.ExtParam.Contains("PiecewiseKey="))
                                    {
                                        eventArgs.PiecewiseKey = queueObj.ExtParam.Replace("PiecewiseKey=", "");
                                    }

                                    MinKWorkSetDataContext myCtx = new MinKWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;
                            case (int)ApiParam.EF_DayK:
                                {
                                    DayKDataCount eventArgs = new DayKDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;

                                    DayKWorkSetDataContext myCtx = new DayKWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;

                            case (int)ApiParam.EF_SecKLine:
                                {
                                    SecDataCount eventArgs = new SecDataCount();

                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;
                                    // Uses the same PiecewiseKey extraction as the minute-K case.
                                    if (!Utility.IsNullOrEmpty(queueObj.ExtParam) && queueObj.ExtParam.Contains("PiecewiseKey="))
                                    {
                                        eventArgs.PiecewiseKey = queueObj.ExtParam.Replace("PiecewiseKey=", "");
                                    }

                                    SecWorkSetDataContext myCtx = new SecWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;

                            case (int)ApiParam.EF_GreeksRawData:
                                {
                                    VolDataCount eventArgs = new VolDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;

                                    if (!Utility.IsNullOrEmpty(queueObj.ExtParam))
                                    {
                                        // ExtParam is split on ';' and each part is matched by
                                        // substring, so "ExtendGreeks=1;PiecewiseKey=k" sets
                                        // ExtendGreeks to 1 and PiecewiseKey to "k"; a later part
                                        // of the same kind overwrites an earlier one.
                                        string[] extParams = queueObj.ExtParam.Split(';');
                                        foreach (string extParam in extParams)
                                        {
                                            if (extParam.Contains("ExtendGreeks="))
                                            {
                                                // int.Parse throws on a non-integer value, which
                                                // ends this drain with the exception and leaves the
                                                // remaining requests in SubUnsubQueue.
                                                eventArgs.ExtendGreeks = int.Parse(extParam.Replace("ExtendGreeks=", ""));
                                            }
                                            else if (extParam.Contains("PiecewiseKey="))
                                            {
                                                eventArgs.PiecewiseKey = extParam.Replace("PiecewiseKey=", "");
                                            }
                                        }
                                    }

                                    VolWorkSetDataContext myCtx = new VolWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;

                            case (int)ApiParam.EF_HistoryTickData:
                                {
                                    HistoryTickDataCount eventArgs = new HistoryTickDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;

                                    // History tick data goes to a VolTWorkSetDataContext holding a
                                    // HistoryTickDataCount.
                                    VolTWorkSetDataContext myCtx = new VolTWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;

                            case (int)ApiParam.EF_GreeksRawDataDay:
                                {
                                    DayVolDataCount eventArgs = new DayVolDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;

                                    // Same ExtParam parsing as EF_GreeksRawData, including the
                                    // int.Parse failure case.
                                    if (!Utility.IsNullOrEmpty(queueObj.ExtParam))
                                    {
                                        string[] extParams = queueObj.ExtParam.Split(';');
                                        foreach (string extParam in extParams)
                                        {
                                            if (extParam.Contains("ExtendGreeks="))
                                            {
                                                eventArgs.ExtendGreeks = int.Parse(extParam.Replace("ExtendGreeks=", ""));
                                            }
                                            else if (extParam.Contains("PiecewiseKey="))
                                            {
                                                eventArgs.PiecewiseKey = extParam.Replace("PiecewiseKey=", "");
                                            }
                                        }
                                    }

                                    DayVolWorkSetDataContext myCtx = new DayVolWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;

                            case (int)ApiParam.EF_SecGreeksRawData:
                                {
                                    SecGreeksDataCount eventArgs = new SecGreeksDataCount();
                                    eventArgs.Symbol = queueObj.Symbol;
                                    eventArgs.Count = 0;
                                    eventArgs.StartTime = queueObj.StartTime;
                                    eventArgs.EndTime = queueObj.EndTime;

                                    // Same ExtParam parsing and int.Parse failure case as the
                                    // other raw Greeks types.
                                    if (!Utility.IsNullOrEmpty(queueObj.ExtParam))
                                    {
                                        string[] extParams = queueObj.ExtParam.Split(';');
                                        foreach (string extParam in extParams)
                                        {
                                            if (extParam.Contains("ExtendGreeks="))
                                            {
                                                eventArgs.ExtendGreeks = int.Parse(extParam.Replace("ExtendGreeks=", ""));
                                            }
                                            else if (extParam.Contains("PiecewiseKey="))
                                            {
                                                eventArgs.PiecewiseKey = extParam.Replace("PiecewiseKey=", "");
                                            }
                                        }
                                    }

                                    SecGreeksWorkSetDataContext myCtx = new SecGreeksWorkSetDataContext
                                    { Key = eventArgs.Symbol, Value = eventArgs };

                                    service._quoteHistoryWorkSet.Feed(myCtx);
                                }
                                break;
                        }
                    }
                }


                #endregion

            }
        }

        /// <summary>
        /// Publishes buffered real-time quote and Greeks updates. Each buffer is snapshotted under
        /// its lock, then converted and raised outside the lock, so producers are held up only
        /// during the copy.
        /// </summary>
        public static void DoQuoteUpdate(TCoreQuoteService service)
        {
            // The working copies are cleared first; quoteQueueU and grkQueueU need no clearing
            // because the loops below empty them.
            quoteObjU.Clear();
            qSymbolToTypeU.Clear();
            grkObjU.Clear();

            lock (_QuoteUpdateDict_)
            {
                string symbol = ""; object obj;
                // Copies each pending symbol in arrival order with its raw object and symbol type.
                // This relies on every queued symbol having entries in quoteUptToObj and
                // quoteSymbolToType and, because of Add, on no symbol being queued twice in one
                // cycle.
                while (quoteUptQueue.TryDequeue(out symbol))
                {// 依照即時行情封包到達順序，把Dictionary讀到Queue
                    quoteQueueU.Enqueue(symbol);

                    obj = quoteUptToObj[symbol];
                    quoteObjU.Add(symbol, obj);

                    qSymbolToTypeU[symbol] = quoteSymbolToType[symbol];
                }
                // The source buffers are emptied inside the same lock, so any update that arrives
                // after this point belongs to the next call.
                _QuoteUpdateDict_.Clear();
                quoteUptToObj.Clear();
                quoteSymbolToType.Clear();
            }

            // Every 100 forwarded items, with quotes and Greeks counted together, the loop sleeps
            // 30 ms and lastSleepLeft drops by 30; whatever remains of 150 ms is slept at the end.
            // For 250 items it sleeps at 100 and 200, leaving 90 ms for the final sleep; from 500
            // items on, the final sleep is skipped.
            int sleepThreshold = 100, sleepCount = 0;
            int lastSleepLeft = 150; // 計算塞封包差(ms)

            string quoteSymbol;
            // 依照即時行情封包到達順序，轉為物件，並向public物件轉發
            while (quoteQueueU.TryDequeue(out quoteSymbol))
            {
                object obj = quoteObjU[quoteSymbol];
                int symbolType = qSymbolToTypeU[quoteSymbol];

                QuoteData data = null;

                // The symbol type picks the conversion: stock and futures objects go through their
                // converters, and a block update is already a QuoteData. Any other type yields
                // null and is skipped but still counts toward pacing; an object of the wrong type
                // makes its cast throw.
                switch (symbolType)
                {
                    case (int)TCQuoteAPIEx.QuerySymbolType.Stock:
                        data = service.GetStockQuote((QuoteDataStock)obj, symbolType);
                        break;

                    case (int)TCQuoteAPIEx.QuerySymbolType.Futures:
                        data = service.GetFuturesQuote((QuoteDataFuture)obj, symbolType);
                        break;

                    case (int)TCQuoteAPIEx.QuerySymbolType.BlockUpdate:
                        data = (QuoteData)obj;
                        break;
                }

                if (data != null && service.OnQuoteData != null)
                {
                    // Subscribers receive the converted data's Symbol, not the queue key.
                    service.OnQuoteData.Invoke(data.Symbol, data);
                }

                sleepCount++;
                if (sleepCount % sleepThreshold == 0)
                {
                    Thread.Sleep(30);
                    lastSleepLeft = lastSleepLeft - 30;
                }
            }

            // Greeks updates are snapshotted the same way, keyed by identifier with no type map;
            // Add again relies on each identifier being queued once per cycle.
            lock (_GreeksUpdateDict_)
            {
                string identifier;
                while (grkUptQueue.TryDequeue(out identifier))
                {
                    grkQueueU.Enqueue(identifier);

                    object obj = grkUptToObj[identifier];
                    grkObjU.Add(identifier, obj);

                }

                _GreeksUpdateDict_.Clear();
                grkUptToObj.Clear();
            }

            string grkSymbol;
            // 依照Greeks行情封包到達順序，轉為物件，並向public物件轉發
            while (grkQueueU.TryDequeue(out grkSymbol))
            {// 目前只有即時行情，沒有Block Update

                // Every Greeks entry is cast to GreeksData, so another object type would throw
                // here; OnGreeksData receives grk.Symbol rather than the identifier key.
                GreeksData grk = (GreeksData)grkObjU[grkSymbol];

                if (service.OnGreeksData != null)
                {
                    service.OnGreeksData.Invoke(grk.Symbol, grk);
                }
            
                sleepCount++;
                if (sleepCount % sleepThreshold == 0)
                {
                    Thread.Sleep(30);
                    lastSleepLeft = lastSleepLeft - 30;
                }
            }

            // Sleeps the unused part of the 150 ms budget, so each call sleeps at least 150 ms in
            // total however many items it forwarded.
            if (lastSleepLeft > 0)
            {
                Thread.Sleep(lastSleepLeft);
            }
        }
    }

    #endregion
}
