/*
 * Turns scaled integer and decimal Greek values into display strings, and forwards quote-API
 * queries and subscription requests. The formatters divide raw values by 10^10 and treat
 * long.MinValue as "no value". Their output depends on _gobalSetting (ShortDollarGreeks and
 * MarginIsIntegerType). GreeksConvertToDisplay and CPIVToCPSkew share the _dctGreeksConvertToDsp
 * cache, keyed by strings built from the value. The query wrappers call _quoteApi directly, log,
 * and return "" when anything fails. The Sub/Unsub methods only build a QueueObject and enqueue it
 * on SubUnsubQueue, then start or resume the shared worker while _isConnected is true.
 */
using System;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Utilities;
using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService,IQuoteService
    {
        #region Dsp
        /// <summary>
        /// Formats a raw dollar-Greek long scaled by 10^10; long.MinValue is the empty-value
        /// sentinel and yields an empty string.
        /// </summary>
        public string ConvertToDollarGreeksString(long val)
        {
            //Monitor Delta 顯示格式要跟其他產品系統顯示方式一樣
            if (val == long.MinValue)
            {
                return "";
            }
            //2017-05-09,應TW人員要求修改
            decimal dsp;
            // With ShortDollarGreeks set to 1, large magnitudes are shortened with a 億 (10^8) or 万
            // (10^4) suffix; any other setting uses grouped N formatting instead.
            if (this._gobalSetting.ShortDollarGreeks == 1)
            {
                // The decimal cast comes before dividing so the division is not done in integer
                // arithmetic; e.g. val 2500000000000000 gives fdsp 250000.
                decimal fdsp = (decimal)val / 10000000000;
                // Magnitude is tested with Math.Abs so negative values pick the same branch as
                // positive ones.
                if (Math.Abs(fdsp) >= 100000000)
                {
                    // Rounded to two places before the suffix; e.g. fdsp 123456789 gives 1.23 億.
                    dsp = Math.Round(fdsp / 100000000, 2);
                    return dsp.ToString() + " 億";
                }
                else if (Math.Abs(fdsp) >= 100000)
                {
                    dsp = Math.Round(fdsp / 10000, 2);
                    return dsp.ToString() + " 万";
                }
                else
                {
                    // Below the 万 threshold the plain number is shown, with no decimals when
                    // MarginIsIntegerType is No and two decimals otherwise.
                    if (this._gobalSetting.MarginIsIntegerType == MarginIsIntegerTypeEnum.No)
                    {
                        return fdsp.ToString("F0");
                    }
                    return fdsp.ToString("F2");
                }

            }
            else
            {
                // Without shortening, N0/N2 add group separators for the current culture, e.g.
                // 1234567.891 gives "1,234,567.89" under N2.
                decimal fdsp = (decimal)val / 10000000000;
                if (this._gobalSetting.MarginIsIntegerType == MarginIsIntegerTypeEnum.No)
                {
                    return fdsp.ToString("N0");
                }
                return fdsp.ToString("N2");
            }
        }

        /// <summary>
        /// Decimal overload: the value is taken as already in display units, so unlike the long
        /// overload it is not divided by 10^10 before the thresholds are applied.
        /// </summary>
        public string ConvertToDollarGreeksString(decimal val)
        {
            //Monitor Delta 顯示格式要跟其他產品系統顯示方式一樣
            if (val == long.MinValue)
            {
                return "";
            }
            //2017-05-09,應TW人員要求修改
            if (this._gobalSetting.ShortDollarGreeks == 1)
            {
                // Same thresholds as the long overload but on the unscaled value; e.g. 300000000
                // gives "3 億" once rounded to two places.
                if (Math.Abs(val) >= 100000000)
                {
                    decimal dsp = Math.Round(val / 100000000, 2);
                    return dsp.ToString() + " 億";
                }
                else if (Math.Abs(val) >= 100000)
                {
                    decimal dsp = Math.Round(val / 10000, 2);
                    return dsp.ToString() + " 万";
                }
                else
                {
                    if (this._gobalSetting.MarginIsIntegerType == MarginIsIntegerTypeEnum.No)
                    {
                        return val.ToString("F0");
                    }
                    return val.ToString("F2");
                }

            }
            else
            {
                if (this._gobalSetting.MarginIsIntegerType == MarginIsIntegerTypeEnum.No)
                {
                    return val.ToString("N0");
                }
                return val.ToString("N2");
            }
        }

        /// <summary>
        /// String overload: parses the text as a long and then follows the same path as the long
        /// overload.
        /// </summary>
        public string ConvertToDollarGreeksString(string val)
        {
            //Monitor Delta 顯示格式要跟其他產品系統顯示方式一樣
            if (string.IsNullOrEmpty(val))
            {
                return "";
            }
            // long.TryParse with default integer styles rejects text such as "1.5" or values
            // beyond the long range; those fall through to the final return "".
            if (long.TryParse(val, out long temp))
            {
                if (temp == long.MinValue)
                {
                    return "";
                }
                //2017-05-09,應TW人員要求修改
                decimal dsp;
                if (this._gobalSetting.ShortDollarGreeks == 1)
                {
                    // Same 10^10 scaling and 億/万 thresholds as the long overload, applied to the
                    // parsed value.
                    decimal fdsp = (decimal)temp / 10000000000;
                    if (Math.Abs(fdsp) >= 100000000)
                    {
                        dsp = Math.Round(fdsp / 100000000, 2);
                        return dsp.ToString() + " 億";
                    }
                    else if (Math.Abs(fdsp) >= 100000)
                    {
                        dsp = Math.Round(fdsp / 10000, 2);
                        return dsp.ToString() + " 万";
                    }
                    else
                    {
                        if (this._gobalSetting.MarginIsIntegerType == MarginIsIntegerTypeEnum.No)
                        {
                            return fdsp.ToString("F0");
                        }
                        return fdsp.ToString("F2");
                    }

                }
                else
                {
                    decimal fdsp = (decimal)temp / 10000000000;
                    if (this._gobalSetting.MarginIsIntegerType == MarginIsIntegerTypeEnum.No)
                    {
                        return fdsp.ToString("N0");
                    }
                    return fdsp.ToString("N2");
                }


            }
            // Reached only when parsing failed.
            return "";
        }
        /// <summary>
        /// Maps a Greek value to text according to nType: 1, 2, 3 and 6 round the scaled long lng;
        /// 4, 5 and 7 use the decimal dec instead, and lng is ignored. Any other nType returns "-".
        /// Results are memoised in _dctGreeksConvertToDsp under a key built from the rounded value.
        /// </summary>
        public string GreeksConvertToDisplay(int nType, long lng, int frac, decimal dec = decimal.Zero)
        {
            //nType=1,Gamma*100
            //nType=2,Gamma*100/100
            //nType=3,DailyGamma
            //nType=4,DeltaBase   分母為1,不處理
            //nType=5,              分母為1,不處理
            //nType=6,Theta
            //nType=7,GammaCash
            string sRet = "-";
            // sRet starts as "-", which is also what unknown types and the long.MinValue sentinel
            // return for types 1, 2, 3, 4 and 6.
            decimal dsp = decimal.Zero;

            // frac sets the rounding digits and, except for type 6, the F format precision;
            // Math.Round throws for frac outside 0..28, and that exception is not caught here.
            if (nType == 1 || nType == 2 || nType == 3 || nType == 6)
            {
                if (lng == long.MinValue)
                {
                    return sRet;
                }
                if (nType == 1)
                {
                    // Type 1 scales up by 100 after removing the 10^10 factor; e.g. lng
                    // 12345678900 is 1.23456789, times 100 is 123.456789, and with frac 2 this
                    // gives "123.46".
                    dsp = Math.Round(((decimal)lng) / 10000000000 * 100, frac, MidpointRounding.AwayFromZero); //G * Multiplier
                    // The cache key is the rounded value plus frac, so distinct raw inputs that
                    // round alike reuse one string and skip string.Format.
                    if (_dctGreeksConvertToDsp.ContainsKey(dsp.ToString() + "," + frac.ToString()))
                        return _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()];
                    sRet = string.Format("{0:F" + frac.ToString() + "}", dsp);
                    _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()] = sRet;
                    return sRet;
                }
                else if (nType == 2)
                {
                    // Type 2 divides by 100 instead; e.g. lng 12345678900 with frac 4 gives
                    // 0.0123456789 rounded to "0.0123".
                    dsp = Math.Round(((decimal)lng) / 10000000000 / 100, frac, MidpointRounding.AwayFromZero); //G * Multiplier / 100
                    if (_dctGreeksConvertToDsp.ContainsKey(dsp.ToString() + "," + frac.ToString()))
                        return _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()];
                    sRet = string.Format("{0:F" + frac.ToString() + "}", dsp);
                    _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()] = sRet;
                    return sRet;
                }
                else if (nType == 3)
                {
                    // Type 3 only removes the 10^10 scale; MidpointRounding.AwayFromZero turns
                    // 0.125 at frac 2 into 0.13 rather than banker's 0.12.
                    dsp = Math.Round(((decimal)lng) / 10000000000, frac, MidpointRounding.AwayFromZero); //G*UnderlyingPrice * Multiplier / 100
                    if (_dctGreeksConvertToDsp.ContainsKey(dsp.ToString() + "," + frac.ToString()))
                        return _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()];
                    sRet = string.Format("{0:F" + frac.ToString() + "}", dsp);
                    _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()] = sRet;
                    return sRet;
                }
                else if (nType == 6)
                {
                    // Type 6 rounds to frac digits but always formats with F4, so frac 2 on
                    // 1.23456 gives "1.2300".
                    dsp = Math.Round(((decimal)lng) / 10000000000, frac, MidpointRounding.AwayFromZero);
                    if (_dctGreeksConvertToDsp.ContainsKey(dsp.ToString() + "," + frac.ToString()))
                        return _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()];
                    sRet = string.Format("{0:F4}", dsp);
                    _dctGreeksConvertToDsp[dsp.ToString() + "," + frac.ToString()] = sRet;
                    return sRet;
                }
                else
                {
                    return sRet;
                }
            }
            else if (nType == 4 || nType == 5)
            {
                //dec從外面傳進來
                if (dec == long.MinValue)
                {
                    //報表系統希望 nType==5 時顯示0
                    if (nType == 5)
                        return "0";
                    else
                        return sRet;
                }
                // No rounding is applied, so the text keeps the decimal's own scale; e.g. dec
                // 15000000000 gives "1.5". The cache key has an empty frac part, and that key form
                // is also used by CPIVToCPSkew.
                dsp = dec / 10000000000;
                if (_dctGreeksConvertToDsp.ContainsKey(dsp.ToString() + ","))
                    return _dctGreeksConvertToDsp[dsp.ToString() + ","];
                sRet = dsp.ToString();
                _dctGreeksConvertToDsp[dsp.ToString() + ","] = sRet;
                return sRet;
            }
            else if (nType == 7)
            {
                // Type 7 shows a missing value as "0" rather than "-".
                if (dec == long.MinValue)
                {
                    return "0";
                }
                // The cache key carries MarginIsIntegerType, so changing that setting yields a new
                // key instead of reusing text formatted under the old setting.
                dsp = dec / 10000000000;
                if (_dctGreeksConvertToDsp.ContainsKey(dsp.ToString() + "," + this._gobalSetting.MarginIsIntegerType.ToString()))
                    return _dctGreeksConvertToDsp[dsp.ToString() + "," + this._gobalSetting.MarginIsIntegerType.ToString()];

                // Integer-margin mode No gives F0 (no decimals); any other mode gives F2.
                if (this._gobalSetting.MarginIsIntegerType == MarginIsIntegerTypeEnum.No)
                {
                    sRet = dsp.ToString("F0");
                }
                else
                {
                    sRet = dsp.ToString("F2");
                }


                _dctGreeksConvertToDsp[dsp.ToString() + "," + this._gobalSetting.MarginIsIntegerType.ToString()] = sRet;
                return sRet;
            }
            else
                return sRet;
        }

        /// <summary>
        /// Computes the call/put skew as a percentage of IV: lCP / lIV * 100. It returns the value
        /// rescaled by 10^10 in lSkew and two-decimal text in strSkewString; e.g. lCP 5 and lIV 200
        /// give 2.5, lSkew 25000000000 and "2.50".
        /// </summary>
        private void CPIVToCPSkew(long lCP, long lIV, out string strSkewString, out long lSkew)
        {
            // Defaults stand whenever an input is the sentinel, lIV is zero, or an exception
            // occurs before the outputs are assigned.
            strSkewString = "-";
            lSkew = long.MinValue;

            try
            {
                // The lIV != 0 test keeps the decimal division from throwing
                // DivideByZeroException.
                if (lCP != long.MinValue && lIV != long.MinValue && lIV != 0)
                {
                    decimal dCPSkew = ((decimal)lCP / (decimal)lIV) * 100; //最後是百分比
                    // The long cast throws OverflowException when the scaled skew exceeds the long
                    // range; lSkew is then still long.MinValue, and the exception is logged by the
                    // catch below.
                    lSkew = (long)(dCPSkew * 10000000000);

                    // The cache is keyed by the scaled skew with an empty frac part, in the same
                    // dictionary and key form as types 4/5 of GreeksConvertToDisplay.
                    if (_dctGreeksConvertToDsp.ContainsKey(lSkew.ToString() + ","))
                    {
                        strSkewString = _dctGreeksConvertToDsp[lSkew.ToString() + ","];
                    }
                    else
                    {
                        strSkewString = dCPSkew.ToString("F2");
                        _dctGreeksConvertToDsp[lSkew.ToString() + ","] = strSkewString;
                    }
                }
            }
            catch (Exception ex)
            {
                _logManager.Error(this,ex);
            }
        }
        #endregion

        #region EventHandler
        /// <summary>
        /// These handlers only log with the _shortID prefix; they change no state and raise no
        /// events.
        /// </summary>
        protected void QuoteAPI_OnUserAppConfig(string queryKey, string appConfig)
        {
            this._logManager.Info(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnUserAppConfig", this._shortID));
        }

        protected void QuoteAPI_OnSymbolLookupUpdate()
        {
            this._logManager.Info(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnSymbolLookupUpdate", this._shortID));
        }

        protected void QuoteAPI_OnInstrumentInfoUpdate()
        {
            this._logManager.Info(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnInstrumentInfoUpdate", this._shortID));
        }

        protected void QuoteAPI_OnProductCurrencyUpdate()
        {
            this._logManager.Info(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnProductCurrencyUpdate", this._shortID));
        }
        #endregion
        #region Method

        #region Func API

        /// <summary>
        /// pvParam is a local null passed by ref, so anything the API writes back into it is
        /// discarded.
        /// </summary>
        public void TopicPublish(string Topic, int Param1, string Param2)
        {
            object pvParam = null;
            _quoteApi.TopicPublish(Topic, Param1, Param2, ref pvParam);
        }

        /// <summary>
        /// Forwards straight to the API without a try block, so any API exception reaches the
        /// caller; TopicUnsub does the same.
        /// </summary>
        public void TopicSub(string Topic)
        {
            _quoteApi.TopicSub(Topic);
        }

        public void TopicUnsub(string Topic)
        {
            _quoteApi.TopicUnsub(Topic);
        }

        /// <summary>
        /// Logs the incoming topic and re-raises it through OnSetTopic, passing pvParam by value.
        /// Exceptions from subscribers are caught and logged, so they do not return into the API
        /// callback.
        /// </summary>
        protected void QuoteAPI_OnSetTopic(string strTopic, int lParam, string strParam, ref object pvParam)
        {
            try
            {
                this._logManager.Info(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnTopic strTopic[{1}], lParam[{2}], strParam[{3}]]", _shortID, strTopic, lParam, strParam));
                // The null check skips the raise when nothing is subscribed; without it the
                // invocation would throw NullReferenceException.
                if (OnSetTopic != null)
                {
                    OnSetTopic(strTopic, lParam, strParam, pvParam);
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //商品到期日查詢
        public string GetExpirationDate(string Symbol)
        {
            // "" is returned on every failure path as well as when the API itself returns "".
            string ret = "";
            try
            {
                // Unlike GetProductCurrency, a missing connection is only logged here; the query
                // still goes to _quoteApi when it exists.
                if (!_isConnected)
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetExpirationDate[{1}] fail, not conntected", this._shortID, Symbol));
                }
                if (_quoteApi != null)
                {
                    ret = _quoteApi.GetExpirationDate(Symbol);
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetExpirationDate[{1}]={2}", this._shortID, Symbol, ret));
                }

            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService GetExpirationDate[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));
            }
            return ret;
        }
        //商品幣別查詢
        public string GetProductCurrency(string Symbol)
        {
            // Here the disconnected case skips the API call entirely and returns "".
            string ret = "";
            try
            {
                if (!_isConnected)
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetProductCurrency[{1}] fail, not conntected", this._shortID, Symbol));
                }
                else
                {
                    if (_quoteApi != null)
                    {
                        ret = _quoteApi.GetProductCurrency(Symbol);
                        this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetProductCurrency[{1}]", this._shortID, Symbol));
                    }
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService GetProductCurrency[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));
            }
            return ret;
        }

        //幣別匯率查詢
        public string GetCurrencyExchangeRate(string Currency)
        {
            // Same guard order as GetProductCurrency: the disconnected state returns "" without
            // calling the API.
            string ret = "";
            try
            {
                if (!_isConnected)
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetCurrencyExchangeRate[{1}] fail, not conntected", this._shortID, Currency));
                }
                else
                {
                    if (_quoteApi != null)
                    {
                        ret = _quoteApi.GetCurrencyExchangeRate(Currency);
                        this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetCurrencyExchangeRate[{1}]", this._shortID, Currency));
                    }
                }

            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService GetCurrencyExchangeRate[{1}] Exception[{2}]", this._shortID, Currency, ex.ToString()));
            }
            return ret;
        }

        //需指定之分類
        //string Classify;						//"Exchange":交易所類型
        //"SubType":商品類型 
        //"Underlying":現貨標的
        //    "Product":商品清單
        //string Exchange;						//Classify = "SubType"：n" / "F" /"O",,必填,非空白
        //"Exchange":交易所代碼如”台灣”,Classify = "SubType"：n" / "F" / "O",                  ,選填,若為空白則無條件返回
        //"Underlying":空白則會列出所有交易所
        //    "Product":交易所代碼如”台灣”,Classify = "SubType"：n" / "F" /"O",                  ,選填,若為空白則無條件返回
        //string Symbol;							//"Product":無用(此參數之商品代碼必需要為"Symbol類型"),空白無條件返回 
        //string Month;							//"Product":無用,空白無條件返回 
        //string CallPut;							//"Product":無用,空白無條件返回 
        public string GetSymbolClassifications(string Classify, string Exchange, string Symbol, string Month, string CallPut)
        {
            string ret = "";
            try
            {

                // As in GetExpirationDate, the disconnected state is only logged and the query is
                // still sent when _quoteApi is set.
                if (!_isConnected)
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetSymbolClassifications[{1},{2},{3},{4},{5}] fail, not conntected", this._shortID, Classify, Exchange, Symbol, Month, CallPut));
                }
                if (_quoteApi != null)
                {
                    ret = _quoteApi.GetSymbolClassifications(Classify, Exchange, Symbol, Month, CallPut);
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService GetSymbolClassifications[{1},{2},{3},{4},{5}]", this._shortID, Classify, Exchange, Symbol, Month, CallPut));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService GetSymbolClassifications[{1},{2},{3},{4},{5}] Exception[{6}]", this._shortID, Classify, Exchange, Symbol, Month, CallPut, ex.ToString()));
            }
            return ret;
        }


        /// <summary>
        /// Runs an API function only when connected and _quoteApi is set; failures are logged and
        /// not rethrown.
        /// </summary>
        public void DoSomething(int FuncType, int Param1, string Param2, object Param3)
        {
            try
            {
                if (!_isConnected)
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService DoSomething[{1} {2} {3}] fail, not conntected", this._shortID, FuncType, Param1, Param2));
                }
                else if (_quoteApi != null)
                {
                    // Param3 is a by-value parameter passed by ref, so a value the API writes into
                    // it is not seen by this method's caller.
                    _quoteApi.DoSomething(FuncType, Param1, Param2, ref Param3);
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService DoSomething[{1} {2} {3}]", this._shortID, FuncType, Param1, Param2));
                }

            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService DoSomething[{1} {2} {3}] Exception[{4}]", this._shortID, FuncType, Param1, Param2, ex.ToString()));
            }
        }


        //TCQSubUserDefine[in]代表無"交易所商品留號LibAPI要求整串字串(含雙引號)
        public void SubUserDefine(string Symbol, string ExtParam)
        {
            try
            {

                // Every Sub/Unsub method below follows one pattern: build a QueueObject, enqueue
                // it, and then, only while connected, create and start the worker on first use or
                // resume the existing one. While disconnected only the queue changes.
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    // User-defined requests go out as EF_Greeks1MRawQry, with ExtParam passed
                    // through as given.
                    q.DataType = (int)ApiParam.EF_Greeks1MRawQry;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.ExtParam = ExtParam;
                    SubUnsubQueue.Enqueue(q);
                    if (_isConnected)
                    {
                        if (worker == null)
                        {
                            // worker is created lazily and kept, so later calls resume it instead
                            // of starting a second worker.
                            worker = new Worker(this);
                            worker.Start();
                        }
                        else
                        {
                            worker.Resume();
                        }
                    }
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubUserDefine[{1} {2}]", this._shortID, Symbol, ExtParam));
                }
                else
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubUserDefine[{1}] fail, QuoteAPI is null", this._shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService SubUserDefine[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));
            }
        }

        /// <summary>
        /// Mirror of SubUserDefine with SubUnsubType Unsub; Symbol and ExtParam should match the
        /// ones used to subscribe.
        /// </summary>
        public void UnSubUserDefine(string Symbol, string ExtParam)
        {
            try
            {

                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_Greeks1MRawQry;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.ExtParam = ExtParam;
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
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubUserDefine[{1}]", this._shortID, Symbol));
                }
                else
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubUserDefine[{1}] fail, QuoteAPI is null", this._shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubUserDefine[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));
            }
        }

        //
        //for[StringWriter]
        //
        public void SubHistoryTick(string Symbol, int StartTime, int EndTime, string strGreeksType = "")
        {
            try
            {
                // History ticks are queued as EF_HistoryTickData, carrying the time window and the
                // Greeks type; the log lines use the tag SubVolT.
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_HistoryTickData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    q.GreeksType = strGreeksType;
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
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubVolT[{1}]", this._shortID, Symbol));
                }
                else
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubVolT[{1}] fail, QuoteAPI is null", this._shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService SubVolT[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));

            }
        }
        /// <summary>
        /// Unsubscribe counterpart of SubHistoryTick. The success log sits outside the _quoteApi
        /// check and depends only on _isConnected.
        /// </summary>
        public void UnSubHistoryTick(string Symbol, int StartTime, int EndTime, string strGreeksType = "")
        {
            try
            {

                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_HistoryTickData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Unsub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    q.GreeksType = strGreeksType;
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
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubVolT[{1}] fail, QuoteAPI is null", this._shortID, Symbol));
                }
                // When _quoteApi is null and the service is connected, both the failure line and
                // this success line are logged.
                if (_isConnected)
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService UnSubVolT[{1}]", this._shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService UnSubVolT[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));

            }
        }

        //
        //2017.04.11 revise.
        //
        public void SubMinGreeks(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {

                // SubMinGreeks, SubMinIv and SubMinPCRatio differ only in the ExtendGreeks value
                // (0, 1 and 2) in ExtParam; all three use EF_GreeksRawData.
                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // ExtParam is a semicolon-terminated key=value list; e.g. PiecewiseKey "K1"
                    // gives "ExtendGreeks=0;PiecewiseKey=K1", with no semicolon after the key.
                    q.ExtParam = "ExtendGreeks=0;";
                    // The PiecewiseKey segment is appended only when Utility.IsNullOrEmpty reports
                    // the key as not empty.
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
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubMinGreeks[{1}]", this._shortID, Symbol));
                }
                else
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubMinGreeks[{1}] fail, QuoteAPI is null", this._shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService SubMinGreeks[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));
            }
        }
        public void SubMinIv(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {

                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // ExtendGreeks=1 is the only difference from SubMinGreeks.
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
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubMinIv[{1}]", this._shortID, Symbol));
                }
                else
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubMinIv[{1}] fail, QuoteAPI is null", this._shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService SubMinIv[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));

            }
        }

        public void SubMinPCRatio(string Symbol, int StartTime, int EndTime, string PiecewiseKey = "")
        {
            try
            {

                if (_quoteApi != null)
                {
                    QueueObject q = new QueueObject();
                    q.DataType = (int)ApiParam.EF_GreeksRawData;
                    q.SubUnsubType = (int)EnumSubUnsubType.Sub;
                    q.Symbol = Symbol;
                    q.StartTime = StartTime;
                    q.EndTime = EndTime;
                    // ExtendGreeks=2 is the only difference from SubMinGreeks and SubMinIv.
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
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubMinPCRatio[{1}]", this._shortID, Symbol));
                }
                else
                {
                    this._logManager.Info(string.Format("[{0}] TCoreQuoteService SubMinPCRatio[{1}] fail, QuoteAPI is null", this._shortID, Symbol));
                }
            }
            catch (Exception ex)
            {
                this._logManager.Error(string.Format("[{0}] TCoreQuoteService SubMinPCRatio[{1}] Exception[{2}]", this._shortID, Symbol, ex.ToString()));
            }
        }
        #endregion

        #endregion

    }
}
