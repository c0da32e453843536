/*
 * Serves single bars or ticks out of cached history series. Each getter builds a string key from
 * the symbol and time range, or from a piecewise key, and looks it up in its own dictionary while
 * holding that dictionary's lock. It reads the element at Index into a pooled, reusable item and
 * copies the values into a new result object with display strings. Raw option values arrive as
 * long integers; long.MinValue is treated as "no value" and becomes "-" in strings. The others are
 * scaled down by powers of ten and rounded to frac_IV decimals. Every getter returns null when the
 * key is absent or after logging any exception.
 */
using System;

using Puzzle.Predefine.Interfaces.Services.Quote;
using TCQuoteWrapperAPILib;
using Puzzle.Predefine.Utilities;
using Puzzle.Predefine.Domains.Services.Quote;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        #region Regular Update

        #region  Market Data API - Minute K Data
        /// <summary>
        /// Returns one minute bar of a cached series as a new MinKData, or null. The series must
        /// already be stored in dict_minK under exactly the key built below. Index must address an
        /// element of that series.
        /// </summary>
        public MinKData GetMinKData(string Symbol, int StartTime, int EndTime, int Index, string PiecewiseKey = "")
        {
            try
            {
                string key;

                // With no piecewise key the key is Symbol,StartTime,EndTime, for example
                // "TX,900,1345". With PiecewiseKey "P1" it becomes "TX,P1,1345" and StartTime is
                // ignored. Callers must pass the same form that was used when the series was
                // stored, or the lookup misses and null is returned.
                if (Utility.IsNullOrEmpty(PiecewiseKey))
                {
                    key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();
                }
                else
                {
                    key = Symbol + "," + PiecewiseKey + "," + EndTime.ToString();
                }


                // The pool lock in GetTechanicalAnalysisItem and ReleaseTechanicalAnalysisItem is
                // taken while this dictionary lock is held. Any code that takes these two locks in
                // the opposite order could deadlock against this method.
                lock (dict_minK)
                {
                    // A missing key is not an error here. The lock is left and the method falls
                    // through to return null.
                    if (dict_minK.ContainsKey(key))
                    {
                        var tmpMinK = dict_minK[key];

                        // The pooled item is only a scratch buffer that GetItem fills. Every value
                        // needed from it must be copied out before it is released.
                        var item = GetTechanicalAnalysisItem();

                        // An Index outside the series makes GetItem throw or fill nothing usable.
                        // A thrown exception is caught below, and the pooled item is then not
                        // released. The pool simply holds one item fewer, and
                        // GetTechanicalAnalysisItem creates a fresh one whenever the queue is
                        // empty.
                        tmpMinK.GetItem(Index, item);

                        // The MinKData constructor takes these fields positionally. Reordering the
                        // arguments silently swaps values of the same type, such as High and Low.
                        MinKData tmp = new MinKData(
                                                                                    tmpMinK.Symbol,
                                                                                    item.Close,
                                                                                    item.Date,
                                                                                    item.DownTick,
                                                                                    item.DownVolume,
                                                                                    item.High,
                                                                                    item.ItemIndex,
                                                                                    item.Low,
                                                                                    item.Open,
                                                                                    item.Time,
                                                                                    item.UnchVolume,
                                                                                    item.UpTick,
                                                                                    item.UpVolume,
                                                                                    item.Volume);

                        // The four price strings are produced per symbol by TCoreConvertToDisplay
                        // from the raw numeric prices. They use tmpMinK.Symbol, the symbol stored
                        // with the series, rather than the Symbol argument.
                        tmp.CloseString = this.TCoreConvertToDisplay(tmpMinK.Symbol, item.Close);
                        tmp.HighString = this.TCoreConvertToDisplay(tmpMinK.Symbol, item.High);
                        tmp.LowString = this.TCoreConvertToDisplay(tmpMinK.Symbol, item.Low);
                        tmp.OpenString = this.TCoreConvertToDisplay(tmpMinK.Symbol, item.Open);

                        // IsLast marks the final element. With ItemCount 120, only Index 119 sets
                        // it. With ItemCount 0 the comparison is against -1, so no valid Index
                        // matches.
                        if (Index == tmpMinK.ItemCount - 1)
                        {
                            tmp.IsLast = true;
                        }

                        // Release happens only after every field has been copied. Once the item is
                        // back in the queue, another caller can dequeue it and GetItem can
                        // overwrite it.
                        this.ReleaseTechanicalAnalysisItem(item);

                        
                        return tmp;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as one from GetItem or TCoreConvertToDisplay, is logged with
                // its message and stack trace and then swallowed. The caller only sees null.
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7087, "GetMinKData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            // A null return covers both an absent key and a logged failure; callers cannot tell
            // the two apart.
            return null;
        }
        #endregion

        #region Tools API Item Pool

        /// <summary>
        /// Hands out a TechanicalAnalysisItem, reusing one from queueTechanicalAnalysisItem when
        /// possible. Otherwise it allocates a new one. Items are not reset here; the caller's
        /// GetItem call is what fills them.
        /// </summary>
        public TechanicalAnalysisItem GetTechanicalAnalysisItem() 
        {
            TechanicalAnalysisItem item = null;

            lock (queueTechanicalAnalysisItem)
            {
                // The emptiness check and the dequeue both run under the same lock as
                // ReleaseTechanicalAnalysisItem. The fallback allocation still covers a failed
                // TryDequeue, so a failed dequeue still yields a new item instead of null.
                if (queueTechanicalAnalysisItem.IsEmpty == true)
                {//Pool 沒有了，New 一個
                    item = new TechanicalAnalysisItem();
                }
                else
                { //Pool 裡面要有東西
                    TechanicalAnalysisItem i;

                    if (queueTechanicalAnalysisItem.TryDequeue(out i))
                    {
                        item = i;
                    }
                    else
                    {
                        item = new TechanicalAnalysisItem();
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Returns an item to the pool without clearing it or checking for duplicates. Releasing
        /// the same item twice puts it in the queue twice, and two later callers could then share
        /// one buffer. Each item must therefore be released exactly once, after its values are
        /// copied.
        /// </summary>
        public void ReleaseTechanicalAnalysisItem(TechanicalAnalysisItem item)
        {
            lock (queueTechanicalAnalysisItem)
            {
                queueTechanicalAnalysisItem.Enqueue(item);
            }
        }
        #endregion

        #region Market Data API - Day K Data
        /// <summary>
        /// Returns one day bar as DayKData, or null. It works like GetMinKData but always keys on
        /// Symbol,StartTime,EndTime, because no piecewise key is accepted. The bar is read from
        /// dict_dayK.
        /// </summary>
        public DayKData GetDayKData(string Symbol, int StartTime, int EndTime, int Index)
        {
            try
            {
                lock (dict_dayK)
                {
                    // The key string is built here and again for the indexer. Both expressions
                    // must stay identical, or ContainsKey and the lookup would address different
                    // entries.
                    if (dict_dayK.ContainsKey(Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()))
                    {
                        var tmpDayK = dict_dayK[Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()];

                        var item = GetTechanicalAnalysisItem();

                        // Like the minute path, an out-of-range Index ends in the catch block and
                        // null. The pooled item is not returned to the pool in that case.
                        tmpDayK.GetItem(Index, item);

                        // The DayKData constructor mirrors MinKData's argument order. The same
                        // positional care applies here.
                        DayKData tmp = new DayKData(
                                                                                tmpDayK.Symbol,
                                                                                item.Close,
                                                                                item.Date,
                                                                                item.DownTick,
                                                                                item.DownVolume,
                                                                                item.High,
                                                                                item.ItemIndex,
                                                                                item.Low,
                                                                                item.Open,
                                                                                item.Time,
                                                                                item.UnchVolume,
                                                                                item.UpTick,
                                                                                item.UpVolume,
                                                                                item.Volume);

                        tmp.CloseString = this.TCoreConvertToDisplay(tmpDayK.Symbol, item.Close);
                        tmp.HighString = this.TCoreConvertToDisplay(tmpDayK.Symbol, item.High);
                        tmp.LowString = this.TCoreConvertToDisplay(tmpDayK.Symbol, item.Low);
                        tmp.OpenString = this.TCoreConvertToDisplay(tmpDayK.Symbol, item.Open);
                        // IsLast is set only when Index equals ItemCount - 1. For a 250-element
                        // series that is Index 249.
                        if (Index == tmpDayK.ItemCount - 1)
                        {
                            tmp.IsLast = true;
                        }

                        // The item is released after all values and display strings have been
                        // taken from it.
                        this.ReleaseTechanicalAnalysisItem(item);
                        
                        return tmp;
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the method then returns null.
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7143, "GetDayKData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion
        #region Market Data API - Day IV
        /// <summary>
        /// Returns the implied-volatility value of one day element, wrapped in VolData, or null.
        /// Only the IV, close and timing fields are filled; every other VolData member keeps its
        /// default.
        /// </summary>
        public VolData GetDayIvData(string Symbol, int StartTime, int EndTime, int Index)
        {
            try
            {
                string key;

                key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();


                lock (dict_dayIv)
                {
                    if (dict_dayIv.ContainsKey(key))
                    {
                        var tmpDayIv = dict_dayIv[key];

                        var item = GetTechanicalAnalysisItem();

                        tmpDayIv.GetItem(Index, item);

                        // GetOptValue returns a raw long. long.MinValue is treated as no value.
                        var ivValue = item.GetOptValue("IV");

                        decimal result_IV;
                        string result_IV_String;

                        // The raw value is divided by 10^8. For example, 2,500,000,000 becomes 25.
                        // A missing value becomes zero, so a real zero and a missing value look
                        // alike in IV, but IVString separates them.
                        result_IV = (ivValue == long.MinValue) ? Decimal.Zero : (decimal)ivValue / 100000000m;
                        // The string divides by 10^10 and multiplies by 100, which is the same
                        // scale as IV. It rounds to frac_IV places with Math.Round's default
                        // banker's rounding. With frac_IV 2, a value of 2,512,500,000 gives
                        // 25.125, which rounds to "25.12". A frac_IV outside 0 to 28 makes
                        // Math.Round throw, which is logged, and the method returns null.
                        result_IV_String = (ivValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)ivValue / 10000000000m * 100, frac_IV));


                        // CloseString comes from the stored series symbol, like the K-bar paths.
                        VolData tmp = new VolData();
                        tmp.CloseString = this.TCoreConvertToDisplay(tmpDayIv.Symbol, item.Close);
                        tmp.Symbol = tmpDayIv.Symbol;
                        tmp.Close = item.Close;
                        tmp.Date = item.Date;
                        tmp.Time = item.Time;
                        tmp.ItemIndex = item.ItemIndex;

                        tmp.IV = result_IV;
                        tmp.IVString = result_IV_String;

                        // IsLast follows the same last-index rule as the other getters.
                        if (Index == tmpDayIv.ItemCount - 1)
                        {
                            tmp.IsLast = true;
                        }

                        this.ReleaseTechanicalAnalysisItem(item);

                        return tmp;
                    }
                }

            }
            catch (Exception ex)
            {
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7188, "GetDayIvData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion
        #region Market Data API - Day PC Ratio
        /// <summary>
        /// Returns put/call volume and open-interest values and their ratios for one day element,
        /// or null. The element is read from dict_dayPCRatio under the Symbol,StartTime,EndTime
        /// key.
        /// </summary>
        public VolData GetDayPCRatioData(string Symbol, int StartTime, int EndTime, int Index)
        {
            try
            {
                string key;

                key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();


                lock (dict_dayPCRatio)
                {
                    if (dict_dayPCRatio.ContainsKey(key))
                    {
                        var tmpDayPCRatio = dict_dayPCRatio[key];

                        var item = GetTechanicalAnalysisItem();

                        tmpDayPCRatio.GetItem(Index, item);
                        // The four counts are raw longs from the element, fetched by option-value
                        // name.
                        var callVol = item.GetOptValue("CallVol");
                        var putVol = item.GetOptValue("PutVol");


                        var callOI = item.GetOptValue("CallOI");
                        var putOI = item.GetOptValue("PutOI");

                        long result_CallVol;
                        long result_PutVol;
                        long result_CallOI;
                        long result_PutOI;

                        // Only callVol decides whether the element has data. When it is
                        // long.MinValue, all four counts become 0 even if the put values are
                        // present. Otherwise all four are copied as they are.
                        if (callVol == long.MinValue)
                        {
                            result_CallVol = result_PutVol = result_CallOI = result_PutOI = 0;
                        } else
                        {
                            result_CallVol = callVol;
                            result_PutVol = putVol;
                            result_CallOI = callOI;
                            result_PutOI = putOI;
                        }

                        decimal result_PCVolRatio = 0M;
                        decimal result_PCOIRatio = 0M;

                        // The ratio is put divided by call, times 100. For example, put 1,200 and
                        // call 800 give 150. A call count of 0 or less leaves the ratio at 0,
                        // which avoids dividing by zero.
                        if (result_CallVol > 0)
                        {
                            result_PCVolRatio = (decimal)result_PutVol / (decimal)result_CallVol * 100;
                        }

                        // The open-interest ratio follows the same rule. Put OI 300 with call OI
                        // 600 gives 50, and a call OI that is not positive keeps 0.
                        if (result_CallOI > 0)
                        {
                            result_PCOIRatio = (decimal)result_PutOI / (decimal)result_CallOI * 100;
                        }


                        // Only the ratio-related fields and the common timing fields are filled;
                        // the IV and Greeks members keep their defaults.
                        VolData tmp = new VolData();
                        tmp.CloseString = this.TCoreConvertToDisplay(tmpDayPCRatio.Symbol, item.Close);
                        tmp.Symbol = tmpDayPCRatio.Symbol;
                        tmp.Close = item.Close;
                        tmp.Date = item.Date;
                        tmp.Time = item.Time;
                        tmp.ItemIndex = item.ItemIndex;

                        tmp.CallVol = result_CallVol;
                        tmp.PutVol = result_PutVol;
                        tmp.CallOI = result_CallOI;
                        tmp.PutOI = result_PutOI; 
                        tmp.PCVolRatio = result_PCVolRatio;
                        tmp.PCOIRatio = result_PCOIRatio;

                        // IsLast is set when Index is the last position in the series.
                        if (Index == tmpDayPCRatio.ItemCount - 1)
                        {
                            tmp.IsLast = true;
                        }

                        // The item is released only after every option value has been read into
                        // locals.
                        this.ReleaseTechanicalAnalysisItem(item);
                        return tmp;
                    }
                }

            }
            catch (Exception ex)
            {
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7247, "GetDayPCRatioData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion

        #region Market Data API - Minute Greeks
        /// <summary>
        /// Returns IV, call and put D values and C/P skew for one minute element, or null. Keys
        /// follow the same piecewise rule as GetMinKData, and the element is read from
        /// dict_minGreeks.
        /// </summary>
        public VolData GetMinGreeksData(string Symbol, int StartTime, int EndTime, int Index, string PiecewiseKey = "")
        {
            try
            {
                string key;

                if (Utility.IsNullOrEmpty(PiecewiseKey))
                {
                    key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();
                }
                else
                {
                    key = Symbol + "," + PiecewiseKey + "," + EndTime.ToString();
                }


                lock (dict_minGreeks)
                {
                    if (dict_minGreeks.ContainsKey(key))
                    {
                        var tmpMinGreeks = dict_minGreeks[key];

                        var item = GetTechanicalAnalysisItem();

                        tmpMinGreeks.GetItem(Index, item);
                        // The three raw longs are fetched by the option-value names "Calld", "IV"
                        // and "Putd". Each may be long.MinValue.
                        var CallDValue = item.GetOptValue("Calld");
                        var IvValue = item.GetOptValue("IV");
                        var PutDValue = item.GetOptValue("Putd");

                        decimal result_CallD;
                        decimal result_PutD;
                        decimal result_IV;

                        result_IV = result_CallD = result_PutD = Decimal.Zero;

                        // IV uses the 10^8 divisor, so a raw 2,000,000,000 becomes 20. A missing
                        // IV becomes zero.
                        result_IV = (IvValue == long.MinValue) ? Decimal.Zero : (decimal)IvValue / 100000000m;

                        // CallD and PutD are computed only for a nonzero IV; otherwise they stay
                        // zero. Here they are the raw D divided by the raw IV. For example, a
                        // CallD of 500,000,000 with an IV of 2,000,000,000 gives 0.25.
                        if (result_IV != Decimal.Zero)
                        {
                            // decimal.MinValue marks a missing D value, while the string below
                            // shows "-".
                            result_CallD = (CallDValue == long.MinValue) ? decimal.MinValue : (decimal)CallDValue / (decimal)IvValue;
                            result_PutD = (PutDValue == long.MinValue) ? decimal.MinValue : (decimal)PutDValue / (decimal)IvValue;
                        }

                        // The strings use the /10^10 * 100 scale on each raw value separately.
                        // With frac_IV 2, the same inputs give IVString "20.00" and CallDString
                        // "5.00", while the decimal CallD holds 0.25.
                        string result_IV_String = (IvValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)IvValue / 10000000000m * 100, frac_IV));
                        string result_CallDString = (CallDValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)CallDValue / 10000000000m * 100, frac_IV));
                        string result_PutDString = (PutDValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)PutDValue / 10000000000m * 100, frac_IV));


                        VolData tmp = new VolData();
                        tmp.CloseString = this.TCoreConvertToDisplay(tmpMinGreeks.Symbol, item.Close);
                        tmp.Symbol = tmpMinGreeks.Symbol;
                        tmp.Close = item.Close;
                        tmp.Date = item.Date;
                        tmp.Time = item.Time;
                        tmp.ItemIndex = item.ItemIndex;

                        tmp.CallD = result_CallD;
                        tmp.PutD = result_PutD;
                        tmp.IV = result_IV;
                        tmp.CallDString = result_CallDString;
                        tmp.PutDString = result_PutDString;
                        tmp.IVString = result_IV_String;

                        //計算 C/P Skew
                        long skew;
                        string skewString;

                        // CPIVToCPSkew receives the raw long D and IV values, not the scaled
                        // decimals. Its two out variables are reused for the put call, so each
                        // result must be stored before the second call.
                        this.CPIVToCPSkew(CallDValue, IvValue, out skewString, out skew);
                        tmp.CSkew = skew;
                        tmp.CSkewString = skewString;

                        // The put side goes through the same conversion. It overwrites skew and
                        // skewString, which were already copied into CSkew and CSkewString.
                        this.CPIVToCPSkew(PutDValue, IvValue, out skewString, out skew);
                        tmp.PSkew = skew;
                        tmp.PSkewString = skewString;

                        // IsLast is set when Index is the last position in the series.
                        if (Index == tmpMinGreeks.ItemCount - 1)
                        {
                            tmp.IsLast = true;
                        }

                        // The item is released after both skew computations, because those calls
                        // read values taken from it.
                        this.ReleaseTechanicalAnalysisItem(item);
                        return tmp;
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception anywhere, including inside CPIVToCPSkew, is logged here and the
                // method returns null.
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7319, "GetMinGreeksData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion
        #region Market Data API - Minute IV
        /// <summary>
        /// Returns the minute IV for one element, or null. It matches GetDayIvData except that
        /// dict_minIv is keyed with the optional piecewise form.
        /// </summary>
        public VolData GetMinIvData(string Symbol, int StartTime, int EndTime, int Index, string PiecewiseKey = "")
        {
            try
            {
                string key;

                if (Utility.IsNullOrEmpty(PiecewiseKey))
                {
                    key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();
                }
                else
                {
                    key = Symbol + "," + PiecewiseKey + "," + EndTime.ToString();
                }


                lock (dict_minIv)
                {
                    if (dict_minIv.ContainsKey(key))
                    {
                        var tmpMinIv = dict_minIv[key];

                        var item = GetTechanicalAnalysisItem();

                        tmpMinIv.GetItem(Index, item);

                        var ivValue = item.GetOptValue("IV");

                        decimal result_IV;
                        string result_IV_String;

                        // The scaling matches the day path. A raw 1,800,000,000 gives IV 18, and
                        // long.MinValue gives 0 with the string "-".
                        result_IV = (ivValue == long.MinValue) ? Decimal.Zero : (decimal)ivValue / 100000000m;
                        result_IV_String = (ivValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)ivValue / 10000000000m * 100, frac_IV));


                        VolData tmp = new VolData();
                        tmp.CloseString = this.TCoreConvertToDisplay(tmpMinIv.Symbol, item.Close);
                        tmp.Symbol = tmpMinIv.Symbol;
                        tmp.Close = item.Close;
                        tmp.Date = item.Date;
                        tmp.Time = item.Time;
                        tmp.ItemIndex = item.ItemIndex;

                        tmp.IV = result_IV;
                        tmp.IVString = result_IV_String;

                        if (Index == tmpMinIv.ItemCount - 1)
                        {
                            tmp.IsLast = true;
                        }

                        this.ReleaseTechanicalAnalysisItem(item);
                        
                        return tmp;
                    }
                }

            }
            catch (Exception ex)
            {
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7368, "GetMinIvData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion
        #region Market Data API - Minute PC Ratio
        /// <summary>
        /// Returns put/call volume and open-interest values and their ratios for one minute
        /// element, or null. The arithmetic matches GetDayPCRatioData; only the dictionary and the
        /// piecewise key form differ.
        /// </summary>
        public VolData GetMinPCRatioData(string Symbol, int StartTime, int EndTime, int Index, string PiecewiseKey = "")
        {
            try
            {
                string key;

                if (Utility.IsNullOrEmpty(PiecewiseKey))
                {
                    key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();
                }
                else
                {
                    key = Symbol + "," + PiecewiseKey + "," + EndTime.ToString();
                }


                lock (dict_minPCRatio)
                {
                    if (dict_minPCRatio.ContainsKey(key))
                    {
                        var tmpMinPCRatio = dict_minPCRatio[key];

                        var item = GetTechanicalAnalysisItem();

                        tmpMinPCRatio.GetItem(Index, item);
                        var callVol = item.GetOptValue("CallVol");
                        var putVol = item.GetOptValue("PutVol");
                        var callOI = item.GetOptValue("CallOI");
                        var putOI = item.GetOptValue("PutOI");

                        long result_CallVol;
                        long result_PutVol;
                        long result_CallOI;
                        long result_PutOI;

                        // As in the day version, a missing call volume zeroes all four counts.
                        // Both ratios then stay at zero.
                        if (callVol == long.MinValue)
                        {
                            result_CallVol = result_PutVol = result_CallOI = result_PutOI = 0;
                        }
                        else
                        {
                            result_CallVol = callVol;
                            result_PutVol = putVol;
                            result_CallOI = callOI;
                            result_PutOI = putOI;
                        }

                        decimal result_PCVolRatio = Decimal.Zero;
                        decimal result_PCOIRatio = Decimal.Zero;

                        // For example, put volume 450 against call volume 300 gives 150. A call
                        // volume of 0 keeps the ratio at 0.
                        if (result_CallVol > 0)
                        {
                            result_PCVolRatio = (decimal)result_PutVol / (decimal)result_CallVol * 100;
                        }

                        if (result_CallOI > 0)
                        {
                            result_PCOIRatio = (decimal)result_PutOI / (decimal)result_CallOI * 100;
                        }


                        VolData tmp = new VolData();
                        tmp.CloseString = this.TCoreConvertToDisplay(tmpMinPCRatio.Symbol, item.Close);
                        tmp.Symbol = tmpMinPCRatio.Symbol;
                        tmp.Close = item.Close;
                        tmp.Date = item.Date;
                        tmp.Time = item.Time;
                        tmp.ItemIndex = item.ItemIndex;

                        tmp.CallVol = result_CallVol;
                        tmp.PutVol = result_PutVol;
                        tmp.CallOI = result_CallOI;
                        tmp.PutOI = result_PutOI;
                        tmp.PCVolRatio = result_PCVolRatio;
                        tmp.PCOIRatio = result_PCOIRatio;

                        if (Index == tmpMinPCRatio.ItemCount - 1)
                        {
                            tmp.IsLast = true;
                        }

                        this.ReleaseTechanicalAnalysisItem(item);
                        
                        return tmp;
                    }
                }

            }
            catch (Exception ex)
            {
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7431, "GetMinPCRatioData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion

        #region Market Data API - 1 Sec Greeks
        /// <summary>
        /// Returns one-second Greeks as SecGreeksData, or null. Unlike the minute paths, it reads
        /// the element through the time-and-sales item pool and fetches values with GetItemValue.
        /// </summary>
        public SecGreeksData Get1SecGreeksData(string Symbol, int StartTime, int EndTime, int Index, string PiecewiseKey = "")
        {
            try
            {
                string key;

                if (Utility.IsNullOrEmpty(PiecewiseKey))
                {
                    key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();
                }
                else
                {
                    key = Symbol + "," + PiecewiseKey + "," + EndTime.ToString();
                }


                lock (dict_SecGreeks)
                {
                    if (dict_SecGreeks.ContainsKey(key))
                    {
                        var tmpSecGreeks = dict_SecGreeks[key];

                        // This item comes from the time-and-sales pool and must go back through
                        // ReleaseTimeAndSalesItem, not the technical-analysis pool.
                        var item = GetTimeAndSalesItem();

                        tmpSecGreeks.GetItem(Index, item);

                        SecGreeksData result;

                        // Field names differ from the minute path: IV is read as "Volatility"
                        // here.
                        var IvValue = item.GetItemValue("Volatility");
                        var CallDValue = item.GetItemValue("Calld");
                        var PutDValue = item.GetItemValue("Putd");

                        // Strings use the /10^10 * 100 scale. With frac_IV 2, a raw 2,250,000,000
                        // gives "22.50"; a missing value gives "-".
                        string result_IV_String = (IvValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)IvValue / 10000000000m * 100, frac_IV));
                        string result_CallD_String = (CallDValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)CallDValue / 10000000000m * 100, frac_IV));
                        string result_PutD_String = (PutDValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)PutDValue / 10000000000m * 100, frac_IV));

                        result = new SecGreeksData();

                        // Date and time are cast from long to int, keeping only the low 32 bits in
                        // unchecked code. A long.MinValue marker would therefore become 0.
                        result.Date = (int)item.GetItemValue("TradingDay");
                        result.Time = (int)item.GetItemValue("TradingHours");

                        result.Symbol = tmpSecGreeks.Symbol;

                        // Unlike GetMinGreeksData, the raw long values are stored unscaled,
                        // including long.MinValue when a value is missing.
                        result.CallD = CallDValue;
                        result.PutD = PutDValue;
                        result.Volatility = IvValue;
                        result.CallDString = result_CallD_String;
                        result.PutDString = result_PutD_String;
                        result.VolatilityString = result_IV_String;

                        //計算 C/P Skew
                        long skew;
                        string skewString;

                        // Skew inputs are the same raw longs as in the minute path, so both
                        // produce comparable CSkew and PSkew values.
                        this.CPIVToCPSkew(CallDValue, IvValue, out skewString, out skew);
                        result.CSkew = skew;
                        result.CSkewString = skewString;

                        this.CPIVToCPSkew(PutDValue, IvValue, out skewString, out skew);
                        result.PSkew = skew;
                        result.PSkewString = skewString;

                        // IsLast is set when Index is the last position in the series.
                        if (Index == tmpSecGreeks.ItemCount - 1)
                        {
                            result.IsLast = true;
                        }

                        // The item is released to the time-and-sales pool once all values are
                        // copied.
                        this.ReleaseTimeAndSalesItem(item);
                        return result;
                    }
                }

            }
            catch (Exception ex)
            {
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7492, "Get1SecGreeksData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion
        #region Market Data API - 1 Sec IV
        /// <summary>
        /// Returns only the one-second volatility for one element, or null. It follows
        /// Get1SecGreeksData but leaves the D and skew fields at their defaults.
        /// </summary>
        public SecGreeksData Get1SecIvData(string Symbol, int StartTime, int EndTime, int Index, string PiecewiseKey = "")
        {
            try
            {
                string key;

                if (Utility.IsNullOrEmpty(PiecewiseKey))
                {
                    key = Symbol + "," + StartTime.ToString() + "," + EndTime.ToString();
                }
                else
                {
                    key = Symbol + "," + PiecewiseKey + "," + EndTime.ToString();
                }


                lock (dict_SecIv)
                {
                    if (dict_SecIv.ContainsKey(key))
                    {
                        var tmpSecIv = dict_SecIv[key];

                        var item = GetTimeAndSalesItem();

                        tmpSecIv.GetItem(Index, item);

                        SecGreeksData result;

                        var IvValue = item.GetItemValue("Volatility");

                        // A missing value shows "-"; otherwise /10^10 * 100 applies, so
                        // 1,950,000,000 gives "19.50" with frac_IV 2.
                        string result_IV_String = (IvValue == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)IvValue / 10000000000m * 100, frac_IV));

                        result = new SecGreeksData();

                        // The same truncating int casts of the trading day and trading hours
                        // values apply here.
                        result.Date = (int)item.GetItemValue("TradingDay");
                        result.Time = (int)item.GetItemValue("TradingHours");

                        result.Symbol = tmpSecIv.Symbol;

                        result.Volatility = IvValue;
                        result.VolatilityString = result_IV_String;

                        if (Index == tmpSecIv.ItemCount - 1)
                        {
                            result.IsLast = true;
                        }

                        this.ReleaseTimeAndSalesItem(item);
                        return result;
                    }
                }

            }
            catch (Exception ex)
            {
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7536, "Get1SecIvData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion

        #region Market Data API - History Tick Data
        /// <summary>
        /// Returns one historical tick with price, volatility, D values, CPIV and the TV-family
        /// values, or null. The lookup uses only the Symbol,StartTime,EndTime key; no piecewise key
        /// is accepted.
        /// </summary>
        public HistoryTickData GetHistoryTickData(string Symbol, int StartTime, int EndTime, int Index)
        {
            try
            {
                lock (dict_HistoryTickData)
                {
                    if (dict_HistoryTickData.ContainsKey(Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()))
                    {
                        var tmpHistoryTickData = dict_HistoryTickData[Symbol + "," + StartTime.ToString() + "," + EndTime.ToString()];

                        var item = GetTimeAndSalesItem();

                        tmpHistoryTickData.GetItem(Index, item);

                        // Date and FilledTime are written onto the pooled item itself before being
                        // copied out. Those values stay on the item after it returns to the pool.
                        item.Date = (int)item.GetItemValue("TradingDay");
                        item.FilledTime = (int)item.GetItemValue("TradingHours");

                        HistoryTickData tmp_HistoryTickData = new HistoryTickData();
                        tmp_HistoryTickData.Symbol = tmpHistoryTickData.Symbol;
                        tmp_HistoryTickData.Date = item.Date;
                        tmp_HistoryTickData.ItemIndex = item.ItemIndex;
                        tmp_HistoryTickData.Time = item.FilledTime;


                        // Every value below is fetched by name as a raw long, and long.MinValue is
                        // treated as missing.
                        long value_Volatility = item.GetItemValue("Volatility");
                        long value_PreImpVol = item.GetItemValue("PreImpVol");

                        long value_CPIV = item.GetItemValue("CPIV");
                        long value_CallD = item.GetItemValue("Calld");
                        long value_PutD = item.GetItemValue("Putd");
                        // The price string uses the Symbol argument, whereas the other getters use
                        // the series' stored symbol. It is computed while the item is still held.
                        string result_Close = this.TCoreConvertToDisplay(Symbol, (item.TradingPrice));

                        long TV = item.GetItemValue("TV");
                        long YTV = item.GetItemValue("YTV");
                        long ATV = item.GetItemValue("ATV");
                        long YATV = item.GetItemValue("YATV");


                        string result_CPIV;
                        string result_PreImpVol;

                        //=備兌波動率=    
                        result_PreImpVol = (value_PreImpVol == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)value_PreImpVol / 10000000000m * 100, frac_IV));
                        //=30日波動率預測=
                        string result_Volatility = (value_Volatility == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)value_Volatility / 10000000000m * 100, frac_IV));
                        //=買權D值=
                        string result_CallD_String = (value_CallD == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)value_CallD / 10000000000m * 100, frac_IV));
                        //=賣權D值=
                        string result_PutD_String = (value_PutD == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)value_PutD / 10000000000m * 100, frac_IV));

                        // CPIV and the four TV-family values use /10^10 * 1, with no *100. A raw
                        // CPIV of 15,000,000,000 shows "1.50" with frac_IV 2. The same raw value
                        // in Volatility would show "150.00".
                        result_CPIV = (value_CPIV == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)value_CPIV / 10000000000m * 1, frac_IV));

                        // Each TV-family string is formatted independently, so any mix of present
                        // and "-" values can occur in one tick.
                        string result_TV = (TV == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)TV / 10000000000m * 1, frac_IV));
                        string result_YTV = (YTV == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)YTV / 10000000000m * 1, frac_IV));
                        string result_ATV = (ATV == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)ATV / 10000000000m * 1, frac_IV));
                        string result_YATV = (YATV == long.MinValue) ? "-" : string.Format("{0:F" + frac_IV.ToString() + "}", Math.Round((decimal)YATV / 10000000000m * 1, frac_IV));


                        // Numeric fields hold the raw longs, and the paired strings hold the
                        // scaled, rounded text.
                        tmp_HistoryTickData.Volatility = value_Volatility;
                        tmp_HistoryTickData.VolatilityString = result_Volatility;

                        tmp_HistoryTickData.PreImpVol = value_PreImpVol;
                        tmp_HistoryTickData.PreImpVolString = result_PreImpVol;

                        tmp_HistoryTickData.CallD = value_CallD;
                        tmp_HistoryTickData.PutD = value_PutD;

                        tmp_HistoryTickData.CallDString = result_CallD_String;
                        tmp_HistoryTickData.PutDString = result_PutD_String;

                        // TradingPrice is the raw price from the item, and TradingPriceString is
                        // its display form from TCoreConvertToDisplay.
                        tmp_HistoryTickData.TradingPrice = item.TradingPrice;
                        tmp_HistoryTickData.TradingPriceString = result_Close;

                        tmp_HistoryTickData.CPIV = value_CPIV;
                        tmp_HistoryTickData.CPIVString = result_CPIV;

                        tmp_HistoryTickData.ATV = ATV;
                        tmp_HistoryTickData.TV = TV;
                        tmp_HistoryTickData.YTV = YTV;
                        tmp_HistoryTickData.YATV = YATV;

                        tmp_HistoryTickData.ATVString = result_ATV;
                        tmp_HistoryTickData.TVString = result_TV;
                        tmp_HistoryTickData.YTVString = result_YTV;
                        tmp_HistoryTickData.YATVString = result_YATV;

                        // IsLast follows the shared rule that Index equals ItemCount - 1.
                        if (Index == tmpHistoryTickData.ItemCount - 1)
                        {
                            tmp_HistoryTickData.IsLast = true;
                        }

                        // Release happens after every field and string has been built from the
                        // item.
                        this.ReleaseTimeAndSalesItem(item);
                        return tmp_HistoryTickData;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad Index or a frac_IV out of range, is logged and
                // followed by a null return.
                _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace, 7615, "GetHistoryTickData", "D:\\I5Git\\MDIPrismFramework\\05.Services\\TCoreQuoteService\\TCoreQuoteService.cs");
            }
            return null;
        }
        #endregion

        #endregion
        #region Reset DataParam
        /// <summary>
        /// Resets a DataParameters instance so it can be filled afresh. Numeric fields are set to 0
        /// and text fields are set to empty strings. It is static and touches only the passed
        /// object, so calling it with null throws a NullReferenceException.
        /// </summary>
        public static void ClearDataParam(DataParameters dataParam)
        {
            // Numeric selectors, times and the cache flag go back to zero.
            dataParam.SecurityType = 0;
            dataParam.StrikePrice = 0;
            dataParam.StrikePrice2 = 0;
            dataParam.StartTime = 0;
            dataParam.EndTime = 0;
            dataParam.OnlyCache = 0;
            // Symbol and all textual selectors, including ExtParam, are cleared to empty strings
            // rather than null.
            dataParam.Symbol = "";
            dataParam.GreeksType = "";
            dataParam.Security = "";
            dataParam.Exchange = "";
            dataParam.Month = "";
            dataParam.Month2 = "";
            dataParam.CallPut = "";
            dataParam.CallPut2 = "";
            dataParam.ExtParam = "";
        }
        #endregion
    }
}
