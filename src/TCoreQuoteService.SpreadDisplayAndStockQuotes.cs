/*
 * Turns raw long-scaled values from the TCore quote wrapper into display strings, and copies
 * wrapper quote objects into the domain's UserDefineData and QuoteData types.
 * TCoreConvertToDisplay_Spread picks a decimal precision from a tick size, divides the raw value
 * by a per-symbol divisor and caches the resulting text per symbol and raw value. The divisors
 * live in _convertDict_, guarded by _converterLock_, and the strings live in _dctConvertToDsp;
 * both are shared state of the partial class. GetUserDefineQuote and GetStockQuote read fields by
 * index, format them with frac_IV decimals or TCoreConvertToDisplay, and then derive change,
 * percent, local trade time and status text. long.MinValue serves as the "no value" marker
 * throughout and usually becomes "-" or an empty string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using TCQuoteWrapperAPILib;

using I4Framework;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Domains.Services.Quote;


namespace TCoreQuoteService
{
    /// <summary>
    /// 行情服务类
    /// </summary>
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        /// <summary>
        /// Formats a raw spread value as text, for example with divisor 10^10 and spread_tick_size
        /// 0.01m, lng 12345000000000 becomes 1234.5 and then "1234.50". Passing -1m for
        /// spread_tick_size makes the precision come from the instrument's TickSize string instead.
        /// Results are cached per symbol and raw value, so repeated values skip the precision
        /// lookup and the locks.
        /// </summary>
        string TCoreConvertToDisplay_Spread(string symbolkey, long lng,decimal spread_tick_size)
        {
            try
            {

                // long.MinValue marks a missing value and is shown as "-" without touching the
                // caches.
                if (lng == long.MinValue)
                {
                    return "-";
                }
                // On a cache hit the stored string is returned at once; otherwise dctCache is the
                // symbol's inner dictionary that the new result is stored into below.
                ConcurrentDictionary<long, string> dctCache = null;
                if (_dctConvertToDsp.ContainsKey(symbolkey))
                {
                    dctCache = _dctConvertToDsp[symbolkey];
                    if (dctCache.ContainsKey(lng))
                    {
                        return dctCache[lng];
                    }
                }
                else
                {
                    // GetOrAdd returns the existing inner dictionary if another thread added one
                    // for this symbol in the meantime, so both threads share one cache.
                    dctCache = _dctConvertToDsp.GetOrAdd(symbolkey, new ConcurrentDictionary<long, string>());
                }

                string str;

                //精度
                int iv = -1;
                // Precision is the number of digits written after the dot in the tick size, so a
                // TickSize of "0.25" gives 2 and "5" gives 0.
                if (spread_tick_size == -1m)
                {
                    var instrumentInfo = TCoreAPI.Util.GetInstrumentInfo(symbolkey);

                    if (instrumentInfo.TickSize != null && instrumentInfo.TickSize != "")
                    {
                        if (instrumentInfo.TickSize.Contains("."))
                        {
                            // Counts the characters after the dot exactly as written, so "0.250"
                            // would give 3 decimals, not 2.
                            iv = instrumentInfo.TickSize.Split('.')[1].Length;
                        }
                        else
                        {
                            iv = 0;
                        }
                    }
                }
                else
                {
                    // decimal.ToString keeps the scale the value was created with, so 0.50m gives
                    // "0.50" and 2 decimals while 0.5m gives 1.
                    var strTickSize = spread_tick_size.ToString();
                    if (strTickSize.Contains("."))
                    {
                        iv = strTickSize.Split('.')[1].Length;
                    }
                    else
                    {
                        iv = 0;
                    }
                }

                // iv is still -1 only when the instrument lookup found no TickSize; four decimals
                // are used then.
                if (iv < 0)
                {
                    iv = 4;
                }

                //聚合
                try
                {
                    // The reader lock (infinite timeout) covers the common case where a divisor
                    // was already recorded for this symbol by the writer branch below.
                    _converterLock_.AcquireReaderLock(-1);
                    if (_convertDict_.ContainsKey(symbolkey))
                    {
                        // The raw value divided by the recorded divisor is normalized and then
                        // printed with exactly iv decimals, and the text is cached before
                        // returning.
                        str = (Normalize(lng / _convertDict_[symbolkey])).ToString("f" + iv.ToString());
                        dctCache[lng] = str;
                        return str;
                    }
                }
                finally
                {
                    // Released in finally so an exception in the lookup or format cannot leave the
                    // reader lock held; the writer lock below could not be taken otherwise.
                    _converterLock_.ReleaseReaderLock();
                }
                try
                {
                    // Reached only when no divisor is recorded yet; the writer lock serializes
                    // threads that arrive here for the first time.
                    _converterLock_.AcquireWriterLock(-1);
                    bool isItMultiple = false;
                    // A numerator above 1 marks the instrument as quoted in fractions; a value
                    // that fails to parse leaves v at 0 and does not count.
                    if (TCoreAPI.Util.GetInstrumentInfo(symbolkey).Numerator != null)
                    {
                        decimal v;
                        decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(symbolkey).Numerator, out v);
                        if (v > 1)
                        {
                            isItMultiple = true;
                        }
                    }
                    // The denominator is checked the same way; either one above 1 is enough to set
                    // isItMultiple.
                    if (TCoreAPI.Util.GetInstrumentInfo(symbolkey).Denominator != null)
                    {
                        decimal v;
                        decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(symbolkey).Denominator, out v);
                        if (v > 1)
                        {
                            isItMultiple = true;
                        }
                    }
                    // Fraction-quoted instruments are formatted by the wrapper's ConvertToDisplay2
                    // instead of the divisor. No divisor is stored for them, so each uncached
                    // value for such a symbol comes back to this writer-lock path.
                    if (isItMultiple)
                    {
                        //不用系数转换
                        str = TCoreAPI.Util.ConvertToDisplay2(symbolkey, lng);
                        dctCache[lng] = str;
                        return str;
                    }
                    // Records the fixed 10^10 divisor so later calls for this symbol take the
                    // reader-lock path, for example 25000000000 becomes 2.5 and, with iv 4,
                    // "2.5000".
                    _convertDict_[symbolkey] = 10000000000;
                    str = (Normalize(lng / 10000000000m)).ToString("f" + iv.ToString());
                    dctCache[lng] = str;
                    return str;
                }
                finally
                {
                    _converterLock_.ReleaseWriterLock();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the instrument lookup or the locks, is logged
                // and shown as "-"; nothing is cached in that case.
                _logManager.Error(this, ex);
                return "-";
            }
        }

        /// <summary>
        /// Dividing by 1 written with many decimal places keeps the number but drops trailing zeros
        /// from the decimal's scale; the caller's "F" format then fixes the digits shown.
        /// </summary>
        private decimal Normalize(decimal value)
        {
            return value / 1.000000000000000000000000000000000m;
        }

        /// <summary>
        /// 获取自定义行情数据
        /// </summary>
        /// <param name="quote"></param>
        /// <returns></returns>
        protected UserDefineData GetUserDefineQuote(UsedefQuote quote)
        {
            // Indices 1 and 2 carry the symbol and description strings that the result object is
            // built from.
            string symbol = quote.GetStringFromIndex(1);
            string description = quote.GetStringFromIndex(2);

            UserDefineData user = new UserDefineData(symbol, description);

            // Indices 10 through 19 hold the ten RTHV values as raw scaled longs.
            user.RTHV1 = quote.GetValueFromIndex(10);
            user.RTHV2 = quote.GetValueFromIndex(11);
            user.RTHV3 = quote.GetValueFromIndex(12);
            user.RTHV4 = quote.GetValueFromIndex(13);
            user.RTHV5 = quote.GetValueFromIndex(14);
            user.RTHV6 = quote.GetValueFromIndex(15);
            user.RTHV7 = quote.GetValueFromIndex(16);
            user.RTHV8 = quote.GetValueFromIndex(17);
            user.RTHV9 = quote.GetValueFromIndex(18);
            user.RTHV10 = quote.GetValueFromIndex(19);

            // Each RTHV value shows "-" when missing. Otherwise it is divided by 10^10, rounded to
            // frac_IV places with decimal Math.Round's default to-even midpoint rule, and printed
            // with frac_IV decimals, so 2534000000000 with frac_IV 2 becomes "253.40".
            user.RTHV1String = user.RTHV1 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV1 / 10000000000m, frac_IV));
            user.RTHV2String = user.RTHV2 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV2 / 10000000000m, frac_IV));
            user.RTHV3String = user.RTHV3 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV3 / 10000000000m, frac_IV));
            user.RTHV4String = user.RTHV4 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV4 / 10000000000m, frac_IV));
            user.RTHV5String = user.RTHV5 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV5 / 10000000000m, frac_IV));
            user.RTHV6String = user.RTHV6 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV6 / 10000000000m, frac_IV));
            user.RTHV7String = user.RTHV7 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV7 / 10000000000m, frac_IV));
            user.RTHV8String = user.RTHV8 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV8 / 10000000000m, frac_IV));
            user.RTHV9String = user.RTHV9 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV9 / 10000000000m, frac_IV));
            user.RTHV10String = user.RTHV10 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.RTHV10 / 10000000000m, frac_IV));

            // Indices 20 through 29 are prices; unlike the other groups they are formatted through
            // the symbol-specific TCoreConvertToDisplay rather than a fixed 10^10 division.
            user.Price1 = quote.GetValueFromIndex(20);
            user.Price2 = quote.GetValueFromIndex(21);
            user.Price3 = quote.GetValueFromIndex(22);
            user.Price4 = quote.GetValueFromIndex(23);
            user.Price5 = quote.GetValueFromIndex(24);
            user.Price6 = quote.GetValueFromIndex(25);
            user.Price7 = quote.GetValueFromIndex(26);
            user.Price8 = quote.GetValueFromIndex(27);
            user.Price9 = quote.GetValueFromIndex(28);
            user.Price10 = quote.GetValueFromIndex(29);

            user.Price1String = this.TCoreConvertToDisplay(user.Symbol, user.Price1);
            user.Price2String = this.TCoreConvertToDisplay(user.Symbol, user.Price2);
            user.Price3String = this.TCoreConvertToDisplay(user.Symbol, user.Price3);
            user.Price4String = this.TCoreConvertToDisplay(user.Symbol, user.Price4);
            user.Price5String = this.TCoreConvertToDisplay(user.Symbol, user.Price5);
            user.Price6String = this.TCoreConvertToDisplay(user.Symbol, user.Price6);
            user.Price7String = this.TCoreConvertToDisplay(user.Symbol, user.Price7);
            user.Price8String = this.TCoreConvertToDisplay(user.Symbol, user.Price8);
            user.Price9String = this.TCoreConvertToDisplay(user.Symbol, user.Price9);
            user.Price10String = this.TCoreConvertToDisplay(user.Symbol, user.Price10);
            // Indices 30 through 39 hold the HV values, formatted below with the same divide,
            // round and frac_IV rule as RTHV.
            user.HV1 = quote.GetValueFromIndex(30);
            user.HV2 = quote.GetValueFromIndex(31);
            user.HV3 = quote.GetValueFromIndex(32);
            user.HV4 = quote.GetValueFromIndex(33);
            user.HV5 = quote.GetValueFromIndex(34);
            user.HV6 = quote.GetValueFromIndex(35);
            user.HV7 = quote.GetValueFromIndex(36);
            user.HV8 = quote.GetValueFromIndex(37);
            user.HV9 = quote.GetValueFromIndex(38);
            user.HV10 = quote.GetValueFromIndex(39);

            user.HV1String = user.HV1 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV1 / 10000000000m, frac_IV));
            user.HV2String = user.HV2 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV2 / 10000000000m, frac_IV));
            user.HV3String = user.HV3 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV3 / 10000000000m, frac_IV));
            user.HV4String = user.HV4 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV4 / 10000000000m, frac_IV));
            user.HV5String = user.HV5 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV5 / 10000000000m, frac_IV));
            user.HV6String = user.HV6 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV6 / 10000000000m, frac_IV));
            user.HV7String = user.HV7 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV7 / 10000000000m, frac_IV));
            user.HV8String = user.HV8 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV8 / 10000000000m, frac_IV));
            user.HV9String = user.HV9 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV9 / 10000000000m, frac_IV));
            user.HV10String = user.HV10 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV10 / 10000000000m, frac_IV));

            // Indices 40 through 49 hold the GVX values, using the same formatting rule.
            user.GVX1 = quote.GetValueFromIndex(40);
            user.GVX2 = quote.GetValueFromIndex(41);
            user.GVX3 = quote.GetValueFromIndex(42);
            user.GVX4 = quote.GetValueFromIndex(43);
            user.GVX5 = quote.GetValueFromIndex(44);
            user.GVX6 = quote.GetValueFromIndex(45);
            user.GVX7 = quote.GetValueFromIndex(46);
            user.GVX8 = quote.GetValueFromIndex(47);
            user.GVX9 = quote.GetValueFromIndex(48);
            user.GVX10 = quote.GetValueFromIndex(49);

            user.GVX1String = user.GVX1 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX1 / 10000000000m, frac_IV));
            user.GVX2String = user.GVX2 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX2 / 10000000000m, frac_IV));
            user.GVX3String = user.GVX3 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX3 / 10000000000m, frac_IV));
            user.GVX4String = user.GVX4 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX4 / 10000000000m, frac_IV));
            user.GVX5String = user.GVX5 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX5 / 10000000000m, frac_IV));
            user.GVX6String = user.GVX6 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX6 / 10000000000m, frac_IV));
            user.GVX7String = user.GVX7 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX7 / 10000000000m, frac_IV));
            user.GVX8String = user.GVX8 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX8 / 10000000000m, frac_IV));
            user.GVX9String = user.GVX9 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX9 / 10000000000m, frac_IV));
            user.GVX10String = user.GVX10 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.GVX10 / 10000000000m, frac_IV));

            // Indices 50 through 59 hold the HV_YZ values, again with the same rule.
            user.HV_YZ1 = quote.GetValueFromIndex(50);
            user.HV_YZ2 = quote.GetValueFromIndex(51);
            user.HV_YZ3 = quote.GetValueFromIndex(52);
            user.HV_YZ4 = quote.GetValueFromIndex(53);
            user.HV_YZ5 = quote.GetValueFromIndex(54);
            user.HV_YZ6 = quote.GetValueFromIndex(55);
            user.HV_YZ7 = quote.GetValueFromIndex(56);
            user.HV_YZ8 = quote.GetValueFromIndex(57);
            user.HV_YZ9 = quote.GetValueFromIndex(58);
            user.HV_YZ10 = quote.GetValueFromIndex(59);

            user.HV_YZ1String = user.HV_YZ1 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ1 / 10000000000m, frac_IV));
            user.HV_YZ2String = user.HV_YZ2 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ2 / 10000000000m, frac_IV));
            user.HV_YZ3String = user.HV_YZ3 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ3 / 10000000000m, frac_IV));
            user.HV_YZ4String = user.HV_YZ4 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ4 / 10000000000m, frac_IV));
            user.HV_YZ5String = user.HV_YZ5 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ5 / 10000000000m, frac_IV));
            user.HV_YZ6String = user.HV_YZ6 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ6 / 10000000000m, frac_IV));
            user.HV_YZ7String = user.HV_YZ7 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ7 / 10000000000m, frac_IV));
            user.HV_YZ8String = user.HV_YZ8 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ8 / 10000000000m, frac_IV));
            user.HV_YZ9String = user.HV_YZ9 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ9 / 10000000000m, frac_IV));
            user.HV_YZ10String = user.HV_YZ10 == long.MinValue ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round(user.HV_YZ10 / 10000000000m, frac_IV));

            return user;
        }

        /// <summary>
        /// 获取股票行情数据
        /// </summary>
        /// <param name="quote"></param>
        /// <param name="symbolType"></param>
        /// <returns></returns>
        protected QuoteData GetStockQuote(QuoteDataStock quote, int symbolType)
        {
            // The whole mapping runs inside one try, so an exception part way through returns a
            // QuoteData holding only the fields set before it. The object is always created with
            // SymbolType.Stock.
            QuoteData quoteData = new QuoteData(quote.Symbol, SymbolType.Stock);
            try
            {


                // Raw book levels, prices, volumes and identification fields are copied across
                // unchanged; the display strings are derived further down.
                quoteData.Ask = quote.Ask;
                quoteData.Ask1 = quote.Ask1;
                quoteData.Ask2 = quote.Ask2;
                quoteData.Ask3 = quote.Ask3;
                quoteData.Ask4 = quote.Ask4;
                quoteData.Ask5 = quote.Ask5;
                quoteData.Ask6 = quote.Ask6;
                quoteData.Ask7 = quote.Ask7;
                quoteData.Ask8 = quote.Ask8;
                quoteData.Ask9 = quote.Ask9;
                quoteData.AskSize = quote.AskSize;
                quoteData.AskVolume = quote.AskVolume;
                quoteData.AskVolume1 = quote.AskVolume1;
                quoteData.AskVolume2 = quote.AskVolume2;
                quoteData.AskVolume3 = quote.AskVolume3;
                quoteData.AskVolume4 = quote.AskVolume4;
                quoteData.AskVolume5 = quote.AskVolume5;
                quoteData.AskVolume6 = quote.AskVolume6;
                quoteData.AskVolume7 = quote.AskVolume7;
                quoteData.AskVolume8 = quote.AskVolume8;
                quoteData.AskVolume9 = quote.AskVolume9;
                quoteData.Bid = quote.Bid;
                quoteData.Bid1 = quote.Bid1;
                quoteData.Bid2 = quote.Bid2;
                quoteData.Bid3 = quote.Bid3;
                quoteData.Bid4 = quote.Bid4;
                quoteData.Bid5 = quote.Bid5;
                quoteData.Bid6 = quote.Bid6;
                quoteData.Bid7 = quote.Bid7;
                quoteData.Bid8 = quote.Bid8;
                quoteData.Bid9 = quote.Bid9;
                quoteData.BidSize = quote.BidSize;
                quoteData.BidVolume = quote.BidVolume;
                quoteData.BidVolume1 = quote.BidVolume1;
                quoteData.BidVolume2 = quote.BidVolume2;
                quoteData.BidVolume3 = quote.BidVolume3;
                quoteData.BidVolume4 = quote.BidVolume4;
                quoteData.BidVolume5 = quote.BidVolume5;
                quoteData.BidVolume6 = quote.BidVolume6;
                quoteData.BidVolume7 = quote.BidVolume7;
                quoteData.BidVolume8 = quote.BidVolume8;
                quoteData.BidVolume9 = quote.BidVolume9;
                quoteData.Change = quote.Change;
                quoteData.CloseTime = quote.CloseTime;
                quoteData.ClosingPrice = quote.ClosingPrice;
                quoteData.Exchange = quote.Exchange;
                quoteData.ExchangeName = quote.ExchangeName;
                quoteData.FilledTime = quote.FilledTime;
                quoteData.FlagOfBuySell = quote.FlagOfBuySell;
                quoteData.HighPrice = quote.HighPrice;
                quoteData.LowerLimitPrice = quote.LowerLimitPrice;
                quoteData.LowPrice = quote.LowPrice;
                quoteData.OpeningPrice = quote.OpeningPrice;
                quoteData.OpenTime = quote.OpenTime;
                quoteData.PreciseTime = quote.PreciseTime;
                quoteData.ReferencePrice = quote.ReferencePrice;
                quoteData.Security = quote.Security;
                quoteData.SecurityName = quote.SecurityName;
                quoteData.SecurityType = quote.SecurityType;
                quoteData.Symbol = quote.Symbol;
                quoteData.TotalAskCount = quote.TotalAskCount;
                quoteData.TotalAskVolume = quote.TotalAskVolume;
                quoteData.TotalBidCount = quote.TotalBidCount;
                quoteData.TotalBidVolume = quote.TotalBidVolume;
                quoteData.TradeDate = quote.TradeDate;

                //解决快速初始化龙虎榜，存在quote.GetValueFromIndex(101)值为Long.MinValue 发生异常导致K线数据无法正常加载
                long temp = quote.GetValueFromIndex(101);
                // The trading date comes from index 101 and falls back to index 99, then to 0.
                // Convert.ToInt32 throws on a value outside the int range, and the outer catch
                // would then skip every later field.
                if (temp == long.MinValue) temp = quote.GetValueFromIndex(99);
                quoteData.TradingDate = temp == long.MinValue ? 0 : Convert.ToInt32(temp);
                quoteData.TradeQuantity = quote.TradeQuantity;
                quoteData.TradeVolume = quote.TradeVolume;
                quoteData.TradingPrice = quote.TradingPrice;
                quoteData.UpperLimitPrice = quote.UpperLimitPrice;
                quoteData.YClosedPrice = quote.YClosedPrice;
                quoteData.YTradeVolume = quote.YTradeVolume;

                // Volumes are shown as plain integers, and a missing volume becomes an empty
                // string rather than "-".
                quoteData.TradeVolumeString = quote.TradeVolume == long.MinValue ? "" : quote.TradeVolume.ToString();
                quoteData.YTradeVolumeString = quote.YTradeVolume == long.MinValue ? "" : quote.YTradeVolume.ToString();

                // Each price level gets its display text from TCoreConvertToDisplay, which takes
                // the symbol's own scaling into account.
                quoteData.AskString = TCoreConvertToDisplay(quote.Symbol, quote.Ask);
                quoteData.Ask1String = TCoreConvertToDisplay(quote.Symbol, quote.Ask1);
                quoteData.Ask2String = TCoreConvertToDisplay(quote.Symbol, quote.Ask2);
                quoteData.Ask3String = TCoreConvertToDisplay(quote.Symbol, quote.Ask3);
                quoteData.Ask4String = TCoreConvertToDisplay(quote.Symbol, quote.Ask4);
                quoteData.Ask5String = TCoreConvertToDisplay(quote.Symbol, quote.Ask5);
                quoteData.Ask6String = TCoreConvertToDisplay(quote.Symbol, quote.Ask6);
                quoteData.Ask7String = TCoreConvertToDisplay(quote.Symbol, quote.Ask7);
                quoteData.Ask8String = TCoreConvertToDisplay(quote.Symbol, quote.Ask8);
                quoteData.Ask9String = TCoreConvertToDisplay(quote.Symbol, quote.Ask9);
                quoteData.BidString = TCoreConvertToDisplay(quote.Symbol, quote.Bid);
                quoteData.Bid1String = TCoreConvertToDisplay(quote.Symbol, quote.Bid1);
                quoteData.Bid2String = TCoreConvertToDisplay(quote.Symbol, quote.Bid2);
                quoteData.Bid3String = TCoreConvertToDisplay(quote.Symbol, quote.Bid3);
                quoteData.Bid4String = TCoreConvertToDisplay(quote.Symbol, quote.Bid4);
                quoteData.Bid5String = TCoreConvertToDisplay(quote.Symbol, quote.Bid5);
                quoteData.Bid6String = TCoreConvertToDisplay(quote.Symbol, quote.Bid6);
                quoteData.Bid7String = TCoreConvertToDisplay(quote.Symbol, quote.Bid7);
                quoteData.Bid8String = TCoreConvertToDisplay(quote.Symbol, quote.Bid8);
                quoteData.Bid9String = TCoreConvertToDisplay(quote.Symbol, quote.Bid9);
                quoteData.ChangeString = TCoreConvertToDisplay(quote.Symbol, quote.Change);
                quoteData.ClosingPriceString = TCoreConvertToDisplay(quote.Symbol, quote.ClosingPrice);
                quoteData.HighPriceString = TCoreConvertToDisplay(quote.Symbol, quote.HighPrice);
                quoteData.LowerLimitPriceString = TCoreConvertToDisplay(quote.Symbol, quote.LowerLimitPrice);
                quoteData.LowPriceString = TCoreConvertToDisplay(quote.Symbol, quote.LowPrice);
                quoteData.OpeningPriceString = TCoreConvertToDisplay(quote.Symbol, quote.OpeningPrice);
                quoteData.ReferencePriceString = TCoreConvertToDisplay(quote.Symbol, quote.ReferencePrice);
                quoteData.TradingPriceString = TCoreConvertToDisplay(quote.Symbol, quote.TradingPrice);
                quoteData.UpperLimitPriceString = TCoreConvertToDisplay(quote.Symbol, quote.UpperLimitPrice);
                quoteData.YClosedPriceString = TCoreConvertToDisplay(quote.Symbol, quote.YClosedPrice);


                // Index 1001 carries the mid price, which is formatted like the other prices.
                quoteData.MidPrice = quote.GetValueFromIndex(1001);
                quoteData.MidPriceString = TCoreConvertToDisplay(quote.Symbol, quoteData.MidPrice);

                // Amount is read from index 7, the same index that Volume is set from further
                // down.
                quoteData.Amount = quote.GetValueFromIndex(7);

                //增加涨跌额计算公式


                string changeString = "";
                // Builds the change text with a down or up arrow followed by the absolute change
                // in display form. Replace drops a "0 " that directly follows the arrow, a zero
                // change gives an empty string, and a missing change leaves it empty as well.
                if (quote.Change != long.MinValue)
                {
                    if (quote.Change < 0)
                    {
                        changeString = string.Format("▼{0}", TCoreAPI.Util.ConvertToDisplay(quote.Symbol, Math.Abs(quote.Change))).Replace("▼0 ", "▼");
                    }
                    else if (quote.Change > 0)
                    {
                        changeString = string.Format("▲{0}", TCoreAPI.Util.ConvertToDisplay(quote.Symbol, quote.Change)).Replace("▲0 ", "▲");
                    }
                    else
                    {
                        changeString = "";
                    }
                }

                // The percent stays "0.00%" when the change or reference price is missing, and
                // becomes "-" for a zero reference. Both values share one scale, so a change of
                // 500 on a reference of 10000 gives "5.00%".
                string changePercent = "0.00%";
                if (quote.Change != long.MinValue && quote.ReferencePrice != long.MinValue)
                {
                    if (quote.ReferencePrice == 0)
                    {
                        changePercent = "-";
                    }
                    else
                    {
                        changePercent = string.Format("{0:0.00}%", (double)(quote.Change) / quote.ReferencePrice * 100);
                    }

                }




                // This replaces the ChangeString set earlier from TCoreConvertToDisplay with the
                // arrow form.
                quoteData.ChangeString = changeString;
                quoteData.ChangePercentString = changePercent;



                // TradeDate is expected as yyyymmdd digits and FilledTime as hhmmss digits; when
                // both are 0 the date and time are left blank.
                string tradeDate = quote.TradeDate.ToString();
                string tradeTime = quote.FilledTime.ToString();

                if (quote.TradeDate == 0 && quote.FilledTime == 0)
                {
                    tradeDate = "";
                    tradeTime = "";
                }
                else
                {
                    try
                    {
                        if (tradeDate.Length >= 8)
                        {
                            // Slashes are inserted only when at least eight digits are present;
                            // shorter values are passed to the parser as they are.
                            tradeDate = tradeDate.Substring(0, 4) + "/" + tradeDate.Substring(4, 2) + "/" + tradeDate.Substring(6, 2);
                        }

                        // Splits hhmmss with integer division, so 93015 becomes "09:30:15".
                        tradeTime = string.Format("{0:00}:{1:00}:{2:00}", quote.FilledTime / 10000 % 100, quote.FilledTime / 100 % 100, quote.FilledTime % 100);

                        // The combined text is parsed with the current culture, treated as UTC and
                        // converted to local time. The date is then shown as the culture's short
                        // date and the time as TimeOfDay in hh:mm:ss form.
                        DateTime tradeDT = DateTime.SpecifyKind(DateTime.Parse(tradeDate + " " + tradeTime), DateTimeKind.Utc);
                        DateTime tradeDtLocal = tradeDT.ToLocalTime();

                        tradeDate = tradeDtLocal.ToShortDateString();
                        tradeTime = tradeDtLocal.TimeOfDay.ToString();
                    }
                    catch (Exception exx)
                    {
                        // On a parse failure only the time is cleared; the date keeps whatever
                        // form it had reached before the exception.
                        tradeTime = "";
                        _logManager.Error(exx.Message + Environment.NewLine + exx.StackTrace);
                    }
                }







                quoteData.TradeDateString = tradeDate;
                quoteData.FilledTimeString = tradeTime;


                quoteData.Volume = quote.GetValueFromIndex(7);



                // Indices 122 to 124 carry the sim price, volume and change; only the price gets
                // display text.
                quoteData.SimPrice = quote.GetValueFromIndex(122);
                quoteData.SimPriceString = TCoreConvertToDisplay(quote.Symbol, quoteData.SimPrice);
                quoteData.SimVolume = quote.GetValueFromIndex(123);
                quoteData.SimChange = quote.GetValueFromIndex(124);



                // Level-2 asks come from indices 290 to 299 and bids from 280 to 289, stored raw
                // without display strings.
                quoteData.Level2Ask = quote.GetValueFromIndex(290);
                quoteData.Level2Ask1 = quote.GetValueFromIndex(291);
                quoteData.Level2Ask2 = quote.GetValueFromIndex(292);
                quoteData.Level2Ask3 = quote.GetValueFromIndex(293);
                quoteData.Level2Ask4 = quote.GetValueFromIndex(294);
                quoteData.Level2Ask5 = quote.GetValueFromIndex(295);
                quoteData.Level2Ask6 = quote.GetValueFromIndex(296);
                quoteData.Level2Ask7 = quote.GetValueFromIndex(297);
                quoteData.Level2Ask8 = quote.GetValueFromIndex(298);
                quoteData.Level2Ask9 = quote.GetValueFromIndex(299);
                quoteData.Level2Bid = quote.GetValueFromIndex(280);
                quoteData.Level2Bid1 = quote.GetValueFromIndex(281);
                quoteData.Level2Bid2 = quote.GetValueFromIndex(282);
                quoteData.Level2Bid3 = quote.GetValueFromIndex(283);
                quoteData.Level2Bid4 = quote.GetValueFromIndex(284);
                quoteData.Level2Bid5 = quote.GetValueFromIndex(285);
                quoteData.Level2Bid6 = quote.GetValueFromIndex(286);
                quoteData.Level2Bid7 = quote.GetValueFromIndex(287);
                quoteData.Level2Bid8 = quote.GetValueFromIndex(288);
                quoteData.Level2Bid9 = quote.GetValueFromIndex(289);


                // Index 145 carries the break reference price, which is formatted like the other
                // prices.
                quoteData.BreakRefPrice = quote.GetValueFromIndex(145);
                quoteData.BreakRefPriceString = TCoreConvertToDisplay(quote.Symbol, quoteData.BreakRefPrice);

                // Index 121 is the trade status code. A missing code shows "-", and zero or below
                // uses resource "TradeStatus.0". A positive code N uses resource "TradeStatus.N"
                // and falls back to the number itself when that resource is missing.
                quoteData.TradeStatus = quote.GetValueFromIndex(121);

                if (quoteData.TradeStatus == long.MinValue)
                {
                    quoteData.TradeStatusString = "-";
                }
                else if (quoteData.TradeStatus <= 0)
                {
                    quoteData.TradeStatusString = Func.GetResource("TradeStatus.0", "连续交易").ToString();
                }
                else
                {
                    quoteData.TradeStatusString = Func.GetResource("TradeStatus." + quoteData.TradeStatus.ToString(), quoteData.TradeStatus.ToString()).ToString();
                }



            }
            catch (Exception ex)
            {
                // Errors go only to the trace output, not to _logManager, and the partially filled
                // object is still returned to the caller.
                System.Diagnostics.Trace.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return quoteData;
        }

    }
}
