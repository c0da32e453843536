/*
 * Turns callbacks from the TCore quote API into this service's events. Command messages and
 * general-service updates track _isConnected and start or resume the Worker. Real-time quote and
 * Greeks pushes are coalesced per key into queues and dictionaries, and qUptWorker is resumed
 * after each new entry. User-defined data is fed into _quoteWorkSet. ProcessTask and
 * OnQuoteHistoryStoreTask receive a key and a value and raise the event that matches the value's
 * runtime type. ParseSnapshotGreeksData turns a JSON snapshot into a GreeksData whose values are
 * scaled by 10^10.
 */
using System;
using System.Collections.Generic;

using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using TCQuoteWrapperAPILib;
using Newtonsoft.Json.Linq;

namespace TCoreQuoteService
{
    /// <summary>
    /// msgCode: 0 => Disconnect, msgCode: 1 => Connect, msgCode: 5 => Login Success
    /// </summary>
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        /// <summary>
        /// 即時資料處理: the quote store's task. User-defined data raises OnUserDefineData, and a
        /// snapshot quote or Greeks with its date raises OnSnapshotQuoteData or
        /// OnSnapshotGreeksData.
        /// </summary>
        private void ProcessTask(string key, object value, Dictionary<string, object> cache, Dictionary<string, object> shareCache)
        {
            try
            {
                // Values are matched by runtime type with as-casts in a fixed order. The first
                // match raises its event and returns; a value of any other type, including null,
                // falls through every check and raises nothing.
                UserDefineData uData = value as UserDefineData;
                if (uData != null)
                {
                    // A missing subscriber is not an error: the matched value is dropped and the
                    // method still returns, so no later type check runs.
                    if (this.OnUserDefineData != null)
                    {
                        this.OnUserDefineData(key, uData);
                    }
                    return;
                }

                // The snapshot tuples carry the date string in Item1 and the payload in Item2. A
                // Tuple with other element types matches neither cast and is ignored.
                Tuple<string, QuoteData> sqData = value as Tuple<string, QuoteData>;
                if (sqData != null)
                {
                    if (this.OnSnapshotQuoteData != null)
                    {
                        this.OnSnapshotQuoteData(key, sqData.Item1, sqData.Item2);
                    }
                    return;
                }

                Tuple<string, GreeksData> sgData = value as Tuple<string, GreeksData>;
                if (sgData != null)
                {
                    if (this.OnSnapshotGreeksData != null)
                    {
                        this.OnSnapshotGreeksData(key, sgData.Item1, sgData.Item2);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside subscribers are caught here as well. A failing handler
                // is logged with its stack trace, and the exception does not reach whoever invoked
                // the task.
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 歷史資料處理 跟 ProcessTask 一樣只存最上層
        /// </summary>
        private void OnQuoteHistoryStoreTask(string key, object value, Dictionary<string, object> cache, Dictionary<string, object> shareCache)
        {
            // Each history count type maps to one event that carries the symbol, the time range
            // and the row count. The types are tested in order, and the first match returns.
            try
            {
                SecDataCount secData = value as SecDataCount;
                if (secData != null)
                {
                    // Second data and minute bars also pass PiecewiseKey. Match list, price list,
                    // day bars and history ticks do not.
                    if (this.On1SecData != null)
                    {
                        this.On1SecData(secData.Symbol, secData.StartTime, secData.EndTime, secData.Count, secData.PiecewiseKey);
                    }
                    return;
                }

                MatchListDataCount mData = value as MatchListDataCount;
                if (mData != null)
                {
                    if (this.OnMatchListData != null)
                    {
                        this.OnMatchListData(mData.Symbol, mData.StartTime, mData.EndTime, mData.Count);
                    }
                    return;
                }

                PriceListDataCount pData = value as PriceListDataCount;
                if (pData != null)
                {
                    if(this.OnPriceListData!=null)
                    {
                        this.OnPriceListData(pData.Symbol , pData.StartTime, pData.EndTime, pData.Count);
                    }
                    return;
                }


                MinKDataCount mkData = value as MinKDataCount;
                if (mkData != null)
                {
                    if (this.OnMinKData != null)
                    {
                        this.OnMinKData(mkData.Symbol, mkData.StartTime, mkData.EndTime, mkData.Count, mkData.PiecewiseKey);
                    }
                    return;
                }


                DayKDataCount dkData = value as DayKDataCount;
                if (dkData != null)
                {
                    if (this.OnDayKData != null)
                    {
                        this.OnDayKData(dkData.Symbol, dkData.StartTime, dkData.EndTime, dkData.Count);
                    }
                    return;
                }

                VolDataCount volData = value as VolDataCount;
                if (volData != null)
                {
                    // ExtendGreeks picks the event: 0 raises OnMinGreeksData, 1 raises OnMinIvData
                    // and 2 raises OnMinPCRatioData. Any other value raises nothing, but the
                    // method still returns here.
                    if (volData.ExtendGreeks == 0)
                    {
                        if (this.OnMinGreeksData != null)
                        {
                            this.OnMinGreeksData(volData.Symbol, volData.StartTime, volData.EndTime, volData.Count, volData.PiecewiseKey);
                        }
                    }
                    else if (volData.ExtendGreeks == 1)
                    {
                        if (this.OnMinIvData != null)
                        {
                            this.OnMinIvData(volData.Symbol, volData.StartTime, volData.EndTime, volData.Count, volData.PiecewiseKey);
                        }
                    }                       
                    else if (volData.ExtendGreeks == 2)
                    {
                        if (this.OnMinPCRatioData != null)
                        {
                            this.OnMinPCRatioData(volData.Symbol, volData.StartTime, volData.EndTime, volData.Count, volData.PiecewiseKey);
                        }
                    }                             
                    return;
                }

                DayVolDataCount dvolData = value as DayVolDataCount;
                if (dvolData != null)
                {
                    // Day-level counts have no case for 0, so only ExtendGreeks 1 (IV) and 2 (PC
                    // ratio) raise an event. Every other value is dropped.
                    if (dvolData.ExtendGreeks == 1)
                    {
                        if (this.OnDayIvData != null)
                        {
                            this.OnDayIvData(dvolData.Symbol, dvolData.StartTime, dvolData.EndTime, dvolData.Count);
                        }
                    }
                    else if (dvolData.ExtendGreeks == 2)
                    {
                        if (this.OnDayPCRatioData != null)
                        {
                            this.OnDayPCRatioData(dvolData.Symbol, dvolData.StartTime, dvolData.EndTime, dvolData.Count);
                        }
                    }                        
                    return;
                }

                // History tick counts pass no PiecewiseKey, like the match list and day bar
                // events.
                HistoryTickDataCount htData = value as HistoryTickDataCount;
                if (htData != null)
                {
                    if (this.OnHistoryTickData != null)
                    {
                        this.OnHistoryTickData(htData.Symbol, htData.StartTime, htData.EndTime, htData.Count);
                    }
                    return;
                }

                SecGreeksDataCount sgData = value as SecGreeksDataCount;
                if (sgData != null)
                {
                    // Only ExtendGreeks 0 and 1 are handled for per-second data. A value of 2 has
                    // no per-second event here and is dropped.
                    if (sgData.ExtendGreeks == 0)
                    {
                        if (this.On1SecGreeksData != null)
                        {
                            this.On1SecGreeksData(sgData.Symbol, sgData.StartTime, sgData.EndTime, sgData.Count,sgData.PiecewiseKey);
                        }
                    }

                    else if (sgData.ExtendGreeks == 1)
                    {
                        if (this.On1SecIvData != null)
                        {
                            this.On1SecIvData(sgData.Symbol, sgData.StartTime, sgData.EndTime, sgData.Count, sgData.PiecewiseKey);
                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // As in ProcessTask, failures from casts or subscribers are logged and swallowed.
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        protected void Connect(TCQuoteAPIEx quoteApi)
        {
            // The result code is only logged. The subscription level is set whatever the result,
            // and the connected state is set later, by QuoteAPI_OnGeneralServiceUpdate.
            int result = TCoreAPI.Quote.Connect(quoteApi, _connectType_);
            _logManager.Info(string.Format("[{0}] TCoreQuoteService Connect result[{1}]", _shortID, result));
            quoteApi.SetSubscriptionLevel(1);
        }

        
        protected void QuoteAPI_OnCommandMsg(int msgType, int msgCode, string msgContent)
        {
            // Every command message is logged first. Only msgType 2 changes state or raises
            // events, and msgCodes other than 0, 1 and 5 are only logged.
            _logManager.Info(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnCommandMsg[{1},{2},{3}] ", _shortID, msgType, msgCode, msgContent));
            if (msgType == 2)
            {
                switch (msgCode)
                {
                    case 1:
                        {
                            _logManager.Info(string.Format("[{0}] TCoreQuoteService Connected", _shortID));
                            // msgCode 1 raises OnInitialized. _isConnected is not set here; the
                            // first general-service update sets it.
                            if (this.OnInitialized != null)
                            {
                                this.OnInitialized();
                            }
                            break;
                        }
                    case 0:
                        _logManager.Info(string.Format("[{0}] TCoreQuoteService Disconnected", _shortID));
                        // Clearing the flag lets the next general-service update read the login
                        // type again and resume the worker.
                        _isConnected = false;
                        break;
                    case 5:
                        // msgCode 5 passes msgContent unchanged to OnSubSecurityClear.
                        if (this.OnSubSecurityClear != null)
                        {
                            this.OnSubSecurityClear(msgContent);
                        }
                        break;
                }
            }
        }

        protected void QuoteAPI_OnGeneralServiceUpdate()
        {
            // The flag makes setup run once per connection. Further updates while connected do
            // nothing, and the next update after a msgCode 0 disconnect runs setup again.
            if (!_isConnected)
            {
                _isConnected = true;
                // The login type is read from the general service as text and parsed with
                // int.Parse, which throws on a non-numeric value. The catch-all of the other
                // callbacks is not present here.
                _nLoginType = int.Parse(_quoteApi.GetGeneralService("PERMISSIONS.General.LoginType"));
                // The first connection creates and starts the Worker. Later reconnections resume
                // the existing instance instead of creating a second one.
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


        protected void QuoteAPI_OnQuoteDataSyn(int symbolType, int dataType, object quoteData, string strModified)
        {
            try
            {
                // Greeks 1-minute raw queries carry a UsedefQuote and take the user-defined path.
                // Every other dataType goes to the quote and Greeks sections below. The
                // OnUserDefineData check comes first, so without a subscriber the data is not even
                // converted.
                if (dataType == (int)ApiParam.EF_Greeks1MRawQry)
                {
                    if (this.OnUserDefineData != null)
                    {
                        UserDefineData data
                            = GetUserDefineQuote((UsedefQuote)quoteData);
                        // A null result from GetUserDefineQuote is skipped. Otherwise the data is
                        // wrapped with its symbol as the key and fed to _quoteWorkSet, or only a
                        // warning is logged when no work set exists.
                        if (data != null)
                        {
                            if (_quoteWorkSet == null)
                            {
                                _logManager.Warn(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnQuoteData[{1}] fail, _quoteWorkSet is null", _shortID, data.Symbol));
                            }
                            else
                            {
                                UserDefineWorkSetDataContext dataContext = new UserDefineWorkSetDataContext()
                                {
                                    Key = data.Symbol
                                    ,
                                    Value = data
                                };
                                _quoteWorkSet.Feed(dataContext);
                            }
                        }
                    }
                }
                else
                {
                    #region 報價
                    if (dataType == (int)ApiParam.EF_RealQryData)
                    {
                        // symbolType decides the cast. Stocks and futures keep the raw object, and
                        // only BlockUpdate options are converted by GetOptionsQuote using
                        // strModified. For any other symbolType the symbol stays empty and the raw
                        // object is queued under that key.
                        if (this.OnQuoteData != null && quoteData != null)
                        {
                            string symbol = "";
                            QuoteData qData = null;
                            switch (symbolType)
                            {
                                case (int)TCQuoteAPIEx.QuerySymbolType.Stock:
                                    symbol = ((QuoteDataStock)quoteData).Symbol;
                                    break;
                                case (int)TCQuoteAPIEx.QuerySymbolType.Futures:
                                    symbol = ((QuoteDataFuture)quoteData).Symbol;
                                    break;
                                case (int)TCQuoteAPIEx.QuerySymbolType.BlockUpdate:
                                    qData = GetOptionsQuote((QuoteDataOption)quoteData, strModified);
                                    symbol = qData.Symbol;
                                    break;
                            }
                            // While a symbol is in _QuoteUpdateDict_, a newer update for it
                            // returns here. The queue and the stored object are left unchanged and
                            // qUptWorker is not resumed, so a symbol is queued at most once until
                            // its entry is removed. All four collections change under this one
                            // lock, which keeps them in step.
                            lock (_QuoteUpdateDict_)
                            {
                                if (_QuoteUpdateDict_.ContainsKey(symbol))
                                {
                                    return;
                                }
                                _QuoteUpdateDict_.Add(symbol, symbol);
                                quoteUptQueue.Enqueue(symbol);
                                if (symbolType == (int)TCQuoteAPIEx.QuerySymbolType.BlockUpdate)
                                {
                                    quoteUptToObj.Add(symbol, qData);
                                }
                                else
                                {
                                    quoteUptToObj.Add(symbol, quoteData);
                                }
                                // quoteSymbolToType records the type so the stored object can be
                                // cast back to its class. Indexer assignment overwrites any
                                // earlier type for the symbol instead of throwing like Add.
                                quoteSymbolToType[symbol] = symbolType;
                            }
                            // Resume is called outside the lock, and only after a symbol was newly
                            // queued.
                            qUptWorker.Resume();
                        }
                    }
                    #endregion
                    #region 希爾
                    if (dataType == (int)ApiParam.EF_GreeksRealQryData)
                    {
                        // Greeks data is always converted through GetGreeksQuote with strModified
                        // before it is keyed, even when it is later dropped as a duplicate.
                        if (this.OnGreeksData != null && quoteData != null)
                        {
                            GreeksData gData = 
                                GetGreeksQuote((OptionGreeks)quoteData, strModified);
                            // The key joins the symbol and the GreeksType, so each Greeks type of
                            // one symbol is coalesced separately. For example, symbol ABC with
                            // type 2 gives "ABC,2", and an update with type 1 for ABC is queued
                            // alongside it.
                            string key = gData.Symbol + "," + gData.GreeksType;
                            // This follows the quote pattern. A key that is already pending
                            // returns early, leaving its first GreeksData in grkUptToObj and
                            // skipping the resume.
                            lock (_GreeksUpdateDict_)
                            {
                                if (_GreeksUpdateDict_.ContainsKey(key))
                                {
                                    return;
                                }
                                _GreeksUpdateDict_.Add(key, key);
                                grkUptQueue.Enqueue(key);
                                grkUptToObj.Add(key, gData);
                            }
                            // Greeks updates share qUptWorker with quotes, so one worker is woken
                            // for both queues.
                            qUptWorker.Resume();                        
                        }
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                // Any failure, such as a cast that does not fit symbolType or a null from
                // GetOptionsQuote, is logged with the full exception text, and that update is
                // dropped.
                _logManager.Error(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnQuoteData Exception[{1}]",
                    _shortID, ex.ToString()));
            }
        }


        private string GetStringFromJObject(JObject jobj, string key)
        {
            // Returns null when the key is absent, so callers can tell a missing field from an
            // empty string.
            if (jobj[key] != null)
            {
                return jobj[key].ToString();
            }
            return null;
        }
        private decimal GetDecimalFromJObject(JObject jobj, string key)
        {
            // A missing key returns long.MinValue converted to decimal, which is the sentinel
            // ParseSnapshotGreeksData checks for. A field whose actual value equals that number is
            // treated the same as a missing one.
            if (jobj[key] != null)
            {
                return (decimal)jobj[key];
            }
            return long.MinValue;
        }
        private long GetLongFromJObject(JObject jobj, string key)
        {
            if (jobj[key] != null)
            {
                // Uses the same sentinel as the decimal reader. These counts are copied into
                // GreeksData unscaled, so a missing count stays long.MinValue.
                return (long)jobj[key];
            }
            return long.MinValue;
        }


        private GreeksData ParseSnapshotGreeksData(JObject jobj3)
        {
            try
            {
                // The raw "s" field is mapped to a symbol code through SymbolLookup. If "s" is
                // absent, jobj3["s"] is null, the ToString call throws, and the catch makes the
                // method return null.
                string symbolCode = _quoteApi.SymbolLookup((int)eTCE_SymbolInputType.tceSYM_SYMBOL, jobj3["s"].ToString());

                // Each value defaults to the long.MinValue sentinel when its key is missing. This
                // lets the initializer below keep the sentinel instead of scaling it.
                decimal ImpVol = GetDecimalFromJObject(jobj3, "iv"),
                        MIV = GetDecimalFromJObject(jobj3, "miv"),
                        CPIV = GetDecimalFromJObject(jobj3, "cpiv"),
                        PreImpVol = GetDecimalFromJObject(jobj3, "piv"),
                        BIV = GetDecimalFromJObject(jobj3, "biv"),
                        BIV2 = GetDecimalFromJObject(jobj3, "biv2"),
                        BIV3 = GetDecimalFromJObject(jobj3, "biv3"),
                        BIV4 = GetDecimalFromJObject(jobj3, "biv4"),
                        BIV5 = GetDecimalFromJObject(jobj3, "biv5"),
                        SIV = GetDecimalFromJObject(jobj3, "aiv"),
                        SIV2 = GetDecimalFromJObject(jobj3, "aiv2"),
                        SIV3 = GetDecimalFromJObject(jobj3, "aiv3"),
                        SIV4 = GetDecimalFromJObject(jobj3, "aiv4"),
                        SIV5 = GetDecimalFromJObject(jobj3, "aiv5"),
                        Delta = GetDecimalFromJObject(jobj3, "de"),
                        Gamma = GetDecimalFromJObject(jobj3, "ga"),
                        Vega = GetDecimalFromJObject(jobj3, "ve"),
                        Theta = GetDecimalFromJObject(jobj3, "th"),
                        Rho = GetDecimalFromJObject(jobj3, "rh"),
                        TheoVal = GetDecimalFromJObject(jobj3, "thp"),
                        TV = GetDecimalFromJObject(jobj3, "tv"),
                        EV = GetDecimalFromJObject(jobj3, "ev"),
                        OTV = GetDecimalFromJObject(jobj3, "otv"),
                        ATV = GetDecimalFromJObject(jobj3, "stv"),
                        YTV = GetDecimalFromJObject(jobj3, "ytv"),
                        YATV = GetDecimalFromJObject(jobj3, "ystv"),
                        Charm = GetDecimalFromJObject(jobj3, "ch"),
                        Vanna = GetDecimalFromJObject(jobj3, "va"),
                        Vomma = GetDecimalFromJObject(jobj3, "vo"),
                        Speed = GetDecimalFromJObject(jobj3, "spe"),
                        Zomma = GetDecimalFromJObject(jobj3, "zo"),
                        TDTime = GetDecimalFromJObject(jobj3, "tdtx"),
                        VIX = GetDecimalFromJObject(jobj3, "vix"),
                        FIV = GetDecimalFromJObject(jobj3, "fiv"),
                        YFIV = GetDecimalFromJObject(jobj3, "yfiv"),
                        HV_W4 = GetDecimalFromJObject(jobj3, "hv4"),
                        PHV4 = GetDecimalFromJObject(jobj3, "phv4"),
                        HV_W8 = GetDecimalFromJObject(jobj3, "hv8"),
                        HV_W13 = GetDecimalFromJObject(jobj3, "hv13"),
                        HV_W26 = GetDecimalFromJObject(jobj3, "hv26"),
                        HV_W52 = GetDecimalFromJObject(jobj3, "hv52");
                // Volumes and open interest are whole numbers. They go into the result as read,
                // sentinel included.
                long CallVol = GetLongFromJObject(jobj3, "cvol"),
                        PutVol = GetLongFromJObject(jobj3, "pvol"),
                        CallOI = GetLongFromJObject(jobj3, "coi"),
                        PutOI = GetLongFromJObject(jobj3, "poi"),
                        YCallVol = GetLongFromJObject(jobj3, "ycvol"),
                        YPutVol = GetLongFromJObject(jobj3, "ypvol"),
                        YCallOI = GetLongFromJObject(jobj3, "ycoi"),
                        YPutOI = GetLongFromJObject(jobj3, "ypoi");


                decimal
                        LR = GetDecimalFromJObject(jobj3, "gr"),
                        RealLR = GetDecimalFromJObject(jobj3, "lv"),
                        OPR = GetDecimalFromJObject(jobj3, "pr"),
                        ROI = GetDecimalFromJObject(jobj3, "yn"),
                        BER = GetDecimalFromJObject(jobj3, "pbp"),
                        CSkew = GetDecimalFromJObject(jobj3, "cskew"),
                        PSkew = GetDecimalFromJObject(jobj3, "pskew"),
                        Skew = GetDecimalFromJObject(jobj3, "skew"),
                        Straddle = GetDecimalFromJObject(jobj3, "stra"),
                        StraddleStrike = GetDecimalFromJObject(jobj3, "stras"),
                        Bid = GetDecimalFromJObject(jobj3, "bp1"),
                        Ask = GetDecimalFromJObject(jobj3, "sp1");
                // Each decimal becomes a long scaled by 10^10, and the cast truncates toward zero.
                // A delta of 0.5 gives 5,000,000,000, -0.125 gives -1,250,000,000, and
                // 0.00000000015 gives 1. A missing field keeps long.MinValue. A value above about
                // 922,337,203 in magnitude overflows the long cast and throws OverflowException,
                // which the catch turns into a null result.
                GreeksData result = new GreeksData(symbolCode)
                {
                    Symbol = symbolCode,
                    ImpVol = (ImpVol == long.MinValue) ? long.MinValue : (long)(ImpVol * 10000000000),
                    MIV = (MIV == long.MinValue) ? long.MinValue : (long)(MIV * 10000000000),
                    CPIV = (CPIV == long.MinValue) ? long.MinValue : (long)(CPIV * 10000000000),
                    PreImpVol = (PreImpVol == long.MinValue) ? long.MinValue : (long)(PreImpVol * 10000000000),
                    BIV = (BIV == long.MinValue) ? long.MinValue : (long)(BIV * 10000000000),
                    BIV2 = (BIV2 == long.MinValue) ? long.MinValue : (long)(BIV2 * 10000000000),
                    BIV3 = (BIV3 == long.MinValue) ? long.MinValue : (long)(BIV3 * 10000000000),
                    BIV4 = (BIV4 == long.MinValue) ? long.MinValue : (long)(BIV4 * 10000000000),
                    BIV5 = (BIV5 == long.MinValue) ? long.MinValue : (long)(BIV5 * 10000000000),
                    SIV = (SIV == long.MinValue) ? long.MinValue : (long)(SIV * 10000000000),
                    SIV2 = (SIV2 == long.MinValue) ? long.MinValue : (long)(SIV2 * 10000000000),
                    SIV3 = (SIV3 == long.MinValue) ? long.MinValue : (long)(SIV3 * 10000000000),
                    SIV4 = (SIV4 == long.MinValue) ? long.MinValue : (long)(SIV4 * 10000000000),
                    SIV5 = (SIV5 == long.MinValue) ? long.MinValue : (long)(SIV5 * 10000000000),
                    Delta = (Delta == long.MinValue) ? long.MinValue : (long)(Delta * 10000000000),
                    Gamma = (Gamma == long.MinValue) ? long.MinValue : (long)(Gamma * 10000000000),
                    Vega = (Vega == long.MinValue) ? long.MinValue : (long)(Vega * 10000000000),
                    Theta = (Theta == long.MinValue) ? long.MinValue : (long)(Theta * 10000000000),
                    Rho = (Rho == long.MinValue) ? long.MinValue : (long)(Rho * 10000000000),
                    TheoVal = (TheoVal == long.MinValue) ? long.MinValue : (long)(TheoVal * 10000000000),
                    TV = (TV == long.MinValue) ? long.MinValue : (long)(TV * 10000000000),
                    YTV = (YTV == long.MinValue) ? long.MinValue : (long)(YTV * 10000000000),
                    ATV = (ATV == long.MinValue) ? long.MinValue : (long)(ATV * 10000000000),
                    YATV = (YATV == long.MinValue) ? long.MinValue : (long)(YATV * 10000000000),
                    Charm = (Charm == long.MinValue) ? long.MinValue : (long)(Charm * 10000000000),
                    Vanna = (Vanna == long.MinValue) ? long.MinValue : (long)(Vanna * 10000000000),
                    Vomma = (Vomma == long.MinValue) ? long.MinValue : (long)(Vomma * 10000000000),
                    Speed = (Speed == long.MinValue) ? long.MinValue : (long)(Speed * 10000000000),
                    Zomma = (Zomma == long.MinValue) ? long.MinValue : (long)(Zomma * 10000000000),
                    TDTime = (TDTime == long.MinValue) ? long.MinValue : (long)(TDTime * 10000000000),
                    VIX = (VIX == long.MinValue) ? long.MinValue : (long)(VIX * 10000000000),
                    FIV = (FIV == long.MinValue) ? long.MinValue : (long)(FIV * 10000000000),
                    YFIV = (YFIV == long.MinValue) ? long.MinValue : (long)(YFIV * 10000000000),
                    HV_W4 = (HV_W4 == long.MinValue) ? long.MinValue : (long)(HV_W4 * 10000000000),
                    HV_W8 = (HV_W8 == long.MinValue) ? long.MinValue : (long)(HV_W8 * 10000000000),
                    HV_W13 = (HV_W13 == long.MinValue) ? long.MinValue : (long)(HV_W13 * 10000000000),
                    HV_W26 = (HV_W26 == long.MinValue) ? long.MinValue : (long)(HV_W26 * 10000000000),
                    HV_W52 = (HV_W52 == long.MinValue) ? long.MinValue : (long)(HV_W52 * 10000000000),
                    CallVol = CallVol,
                    PutVol = PutVol,
                    CallOI = CallOI,
                    PutOI = PutOI,
                    YCallVol = YCallVol,
                    YPutVol = YPutVol,
                    YCallOI = YCallOI,
                    YPutOI = YPutOI,
                    LR = (LR == long.MinValue) ? long.MinValue : (long)(LR * 10000000000),
                    RealLR = (RealLR == long.MinValue) ? long.MinValue : (long)(RealLR * 10000000000),
                    OPR = (OPR == long.MinValue) ? long.MinValue : (long)(OPR * 10000000000),
                    ROI = (ROI == long.MinValue) ? long.MinValue : (long)(ROI * 10000000000),
                    BER = (BER == long.MinValue) ? long.MinValue : (long)(BER * 10000000000),
                    CSkew = (CSkew == long.MinValue) ? long.MinValue : (long)(CSkew * 10000000000),
                    PSkew = (PSkew == long.MinValue) ? long.MinValue : (long)(PSkew * 10000000000),
                    Straddle = (Straddle == long.MinValue) ? long.MinValue : (long)(Straddle * 10000000000),
                    StraddleStrike = (StraddleStrike == long.MinValue) ? long.MinValue : (long)(StraddleStrike * 10000000000),
                    Bid = (Bid == long.MinValue) ? long.MinValue : (long)(Bid * 10000000000),
                    Ask = (Ask == long.MinValue) ? long.MinValue : (long)(Ask * 10000000000)
                };
                return result;
            }
            catch (Exception ex)
            {
                // The error is logged with this service as context. The whole GreeksData is
                // discarded, even when only one field failed.
                _logManager.Error(this, ex);
            }

            // Any parse failure is logged and ends here, so callers must handle a null result.
            return null;
        }
    }
}
