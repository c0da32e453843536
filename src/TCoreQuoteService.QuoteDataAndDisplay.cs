/*
 * Receives market data pushed by the quote library and turns it into per-symbol caches and
 * work-set notifications, and formats raw integer prices as display strings. QuoteAPI_OnQuoteData
 * branches on the data-type code. Snapshot JSON is parsed into quote and greeks objects cached per
 * underlying and date. Historical blocks such as ticks, bars, volume and greeks series are stored
 * under composite string keys in locked dictionaries. A small count record is then fed to a work
 * set, which reads the cached block using the same key fields. TCoreConvertToDisplay memoizes
 * formatted prices per symbol and shares a divisor table guarded by _converterLock_.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enums.Service.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        /// <summary>
        /// Single callback for all pushed quote data; quoteData is cast to the concrete wrapper
        /// type each data-type branch expects. Any exception, including a failed cast, a missing
        /// JSON field or a bad integer parse, is caught at the bottom and logged, so one bad
        /// message never reaches the caller.
        /// </summary>
        protected void QuoteAPI_OnQuoteData(int symbolType, int dataType, object quoteData)
        {
            try
            {
                // Snapshot payload: a JSON array whose first element carries the underlying symbol
                // "s", the date "d" and a "data" object holding one entry per contract. This check
                // is a separate if, not part of the else-if chain below, so the chain is still
                // evaluated afterwards.
                if (dataType == 900) // snapshot
                {
                    // The whole snapshot arrives as one JSON string in row 0, column 0 of the
                    // GeneralData item.
                    object jsonObject = JsonConvert.DeserializeObject(((GeneralData)quoteData).GetItemString(0, 0));
                    if (jsonObject != null)
                    {
                        // A JSON value that is not an array makes the cast yield null, and the
                        // message is ignored.
                        JArray jsonInfos = jsonObject as JArray;
                        if (jsonInfos != null)
                        {
                            // Only the first array element is read; an empty array throws here and
                            // ends in the catch block.
                            JObject jsonInfo = jsonInfos[0] as JObject;

                            string symbol = "";
                            if (jsonInfo["s"] != null)
                            {
                                symbol = jsonInfo["s"].ToString();
                                // The raw "s" value is resolved through the quote API's symbol
                                // lookup, so cache keys use the looked-up symbol form rather than
                                // the wire text.
                                symbol = _quoteApi.SymbolLookup((int)TCQuoteWrapperAPILib.eTCE_SymbolInputType.tceSYM_SYMBOL, symbol);
                            }
                            string date = "";
                            if (jsonInfo["d"] != null)
                            {
                                date = jsonInfo["d"].ToString();
                            }
                            // Snapshots are cached by "symbol,date", so a message without a date
                            // cannot be stored and is dropped with a debug log.
                            if (string.IsNullOrEmpty(date))
                            {
                                _logManager.Debug(this, "[QuoteAPI_OnQuoteData] Snapshot data no DATE");
                                return;
                            }

                            if (jsonInfo["data"] != null)
                            {
                                JObject jsonInfoD = jsonInfo["data"] as JObject;
                                // Each property of "data" is one contract; its name is only used
                                // to fetch the entry, while the contract symbol comes from that
                                // entry's own "s" field.
                                List<string> properties = jsonInfoD.Properties().Select(p => p.Name).ToList();
                                if (properties.Count > 0)
                                {
                                    foreach (string para in properties)
                                    {
                                        JObject jsonInfoP = jsonInfoD[para] as JObject;
                                        // Each contract's symbol is resolved the same way as the
                                        // underlying, and this resolved value becomes the work-set
                                        // key.
                                        string symbolP = _quoteApi.SymbolLookup((int)TCQuoteWrapperAPILib.eTCE_SymbolInputType.tceSYM_SYMBOL, jsonInfoP["s"].ToString());

                                        // quote
                                        if (!dict_date_symbol_snap_quote.ContainsKey(symbol + "," + date) || !dict_date_symbol_snap_quote[symbol + "," + date].ContainsKey(symbolP))
                                        {
                                            // Parsing only happens when no quote is cached yet for
                                            // this contract under the "symbol,date" key. For
                                            // example, key "TXO,20240105" with contract "A"
                                            // already present means a repeated snapshot for A is
                                            // skipped entirely: no cache update and no work-set
                                            // feed.
                                            QuoteData quoteTmp = this.ParseSnapshotQuoteData(jsonInfoP);
                                            if (quoteTmp != null)
                                            {
                                                if (!dict_date_symbol_snap_quote.ContainsKey(symbol + "," + date))
                                                {
                                                    dict_date_symbol_snap_quote[symbol + "," + date] = new Dictionary<string, QuoteData>();
                                                }
                                                // The inner dictionary is keyed by the parsed
                                                // quote's Symbol, while the presence check above
                                                // uses symbolP.
                                                dict_date_symbol_snap_quote[symbol + "," + date][quoteTmp.Symbol] = quoteTmp;

                                                // The cache is filled even with no subscriber; the
                                                // work set is fed only when OnSnapshotQuoteData has
                                                // a handler.
                                                if (OnSnapshotQuoteData != null)
                                                {
                                                    if (null == _quoteWorkSet)
                                                    {
                                                        _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{symbolP}] fail, _quoteWorkSet is null");
                                                    }
                                                    else
                                                    {
                                                        SnapshotQuoteWorkSetDataContext quoteCtx = new SnapshotQuoteWorkSetDataContext
                                                        {
                                                            Key = symbolP,
                                                            Value = Tuple.Create(date, quoteTmp)
                                                        };
                                                        // The work set receives the contract symbol plus a
                                                        // (date, quote) pair.
                                                        _quoteWorkSet.Feed(quoteCtx);
                                                    }
                                                
                                                }
                                            }
                                        }

                                        // greeks
                                        if (!dict_date_symbol_snap_greeks.ContainsKey(symbol + "," + date) || !dict_date_symbol_snap_greeks[symbol + "," + date].ContainsKey(symbolP))
                                        {
                                            // Greeks are cached and fed in the same way, in a
                                            // separate per-date dictionary. A contract can
                                            // therefore have its quote cached but not its greeks,
                                            // or the reverse, if one parse returns null.
                                            GreeksData greeksTmp = this.ParseSnapshotGreeksData(jsonInfoP);
                                            if (greeksTmp != null)
                                            {
                                                if (!dict_date_symbol_snap_greeks.ContainsKey(symbol + "," + date))
                                                {
                                                    dict_date_symbol_snap_greeks[symbol + "," + date] = new Dictionary<string, GreeksData>();
                                                }
                                                // Keyed by the parsed greeks' Symbol under the same
                                                // "symbol,date" outer key as the quote cache.
                                                dict_date_symbol_snap_greeks[symbol + "," + date][greeksTmp.Symbol] = greeksTmp;

                                                if (OnSnapshotGreeksData != null)
                                                {
                                                    if (null == _quoteWorkSet)
                                                    {
                                                        _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{symbolP}] fail, _quoteWorkSet is null");
                                                    }
                                                    else
                                                    {
                                                        SnapshotGreeksWorkSetDataContext greeksCtx = new SnapshotGreeksWorkSetDataContext
                                                        {
                                                            Key = symbolP,
                                                            Value = Tuple.Create(date, greeksTmp)
                                                        };
                                                        _quoteWorkSet.Feed(greeksCtx);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // One-second bars. Like the TS, PV, minK and dayK branches, nothing is stored or
                // fed unless the matching event has a subscriber.
                if (dataType == (int)ApiParam.EF_SecKLine) // 1SEC
                {
                    if (this.On1SecData != null)
                    {
                        TimeAndSales data = (TimeAndSales)quoteData;

                        // Item 1 of the key field is a piecewise key; when present, it replaces
                        // StartTime in the cache key so that separate pieces of one request do not
                        // overwrite each other.
                        string iKey = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_1SecDataField.tce1Key, 1);

                        lock (dict_matchListData)
                        {
                            // Cache key is "Symbol,StartTime,EndTime", or "Symbol,iKey,EndTime"
                            // when a piecewise key is present. This dictionary is shared with the
                            // time-and-sales branch, so both kinds of block live under one lock.
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_matchListData[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_matchListData[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }

                        // The count record carries the same Symbol, StartTime/EndTime and
                        // PiecewiseKey used in the cache key, so the consumer can rebuild the key
                        // and fetch the block.
                        SecDataCount ctx = new SecDataCount();
                        ctx.Symbol = data.Symbol;
                        ctx.Count = data.ItemCount;
                        ctx.StartTime = data.StartTime;
                        ctx.EndTime = data.EndTime;
                        if (!Utility.IsNullOrEmpty(iKey))
                        {
                            ctx.PiecewiseKey = iKey;
                        }

                        // feed to workingset
                        if (null == _quoteHistoryWorkSet)
                        {
                            _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                        }
                        else
                        {
                            SecWorkSetDataContext secCtx = new SecWorkSetDataContext
                            {
                                Key = ctx.Symbol,
                                Value = ctx,
                            };
                            // Only the count record goes through the work set, keyed by symbol;
                            // the data itself stays in dict_matchListData.
                            _quoteHistoryWorkSet.Feed(secCtx);
                        }
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtTimeAndSales) // TS
                {
                    // Time-and-sales ticks use no piecewise key, so the cache key is always
                    // "Symbol,StartTime,EndTime".
                    if (OnMatchListData != null)
                    {
                        TimeAndSales data = (TimeAndSales)quoteData;
                        lock (dict_matchListData)
                        {
                            // Overwrites any earlier block with the same symbol and time range.
                            dict_matchListData[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                        }

                        MatchListDataCount ctx = new MatchListDataCount();
                        ctx.Symbol = data.Symbol;
                        ctx.Count = data.ItemCount;
                        ctx.StartTime = data.StartTime;
                        ctx.EndTime = data.EndTime;
                            
                        // feed to workingset
                        if (null == _quoteHistoryWorkSet)
                        {
                            _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                        }
                        else
                        {
                            MatchListWorkSetDataContext mlCtx = new MatchListWorkSetDataContext
                            {
                                Key = ctx.Symbol,
                                Value = ctx,
                            };
                            _quoteHistoryWorkSet.Feed(mlCtx);
                        }
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtPriceByVolume) // PV
                {
                    // Price-by-volume blocks are cached in their own dictionary with the plain
                    // time-range key.
                    if (this.OnPriceListData != null)
                    {
                        PriceByVolume data = (PriceByVolume)quoteData;
                        lock (dict_priceListData)
                        {
                            // A repeat request for the same symbol and range replaces the previous
                            // block.
                            dict_priceListData[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                        }

                        PriceListDataCount ctx = new PriceListDataCount();
                        ctx.Symbol = data.Symbol;
                        ctx.Count = data.ItemCount;
                        ctx.StartTime = data.StartTime;
                        ctx.EndTime = data.EndTime;

                        // feed to workingset
                        if (null == _quoteHistoryWorkSet)
                        {
                            _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                        }
                        else
                        {
                            PriceListWorkSetDataContext plCtx = new PriceListWorkSetDataContext
                            {
                                Key = ctx.Symbol,
                                Value = ctx,
                            };
                            _quoteHistoryWorkSet.Feed(plCtx);
                        }
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtTechAnalysisMinK) // minK
                {
                    // Minute bars support the piecewise key, like one-second data.
                    if (this.OnMinKData != null)
                    {
                        TechanicalAnalysis data = (TechanicalAnalysis)quoteData;
                        // The piecewise key is read from item 1 of the MinK key field.
                        string iKey = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_TechnicalDataField.tceTech_MinK_Key, 1);
                        lock (dict_minK)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_minK[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_minK[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }

                        MinKDataCount ctx = new MinKDataCount();
                        ctx.Symbol = data.Symbol;
                        ctx.Count = data.ItemCount;
                        ctx.StartTime = data.StartTime;
                        ctx.EndTime = data.EndTime;
                        if (!Utility.IsNullOrEmpty(iKey))
                        {
                            ctx.PiecewiseKey = iKey;
                        }

                        // feed to workingset
                        if (null == _quoteHistoryWorkSet)
                        {
                            _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                        }
                        else
                        {
                            MinKWorkSetDataContext mkCtx = new MinKWorkSetDataContext
                            {
                                Key = ctx.Symbol,
                                Value = ctx,
                            };
                            _quoteHistoryWorkSet.Feed(mkCtx);
                        }
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtTechAnalysisDayK) // dayK
                {
                    // Day bars always use the plain time-range key, with no piecewise handling.
                    if (this.OnDayKData != null)
                    {
                        TechanicalAnalysis data = (TechanicalAnalysis)quoteData;
                        lock (dict_dayK)
                        {
                            dict_dayK[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                        }

                        DayKDataCount ctx = new DayKDataCount();
                        ctx.Symbol = data.Symbol;
                        ctx.Count = data.ItemCount;
                        ctx.StartTime = data.StartTime;
                        ctx.EndTime = data.EndTime;
                            
                        // feed to workingset
                        if (null == _quoteHistoryWorkSet)
                        {
                            _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                        }
                        else
                        {
                            DayKWorkSetDataContext dkCtx = new DayKWorkSetDataContext
                            {
                                Key = ctx.Symbol,
                                Value = ctx,
                            };
                            _quoteHistoryWorkSet.Feed(dkCtx);
                        }
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtMinVol) // minVol
                {
                    // Minute volume-style series are processed whether or not any event has a
                    // subscriber.
                    TechanicalAnalysis data = (TechanicalAnalysis)quoteData;
                    string iKey = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_TechnicalDataField.tceTech_MinK_Key, 1);
                    // Item 2 of the same key field selects which series this block is; an empty
                    // value means 0.
                    string extGreeks = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_TechnicalDataField.tceTech_MinK_Key, 2);
                    int intGreeks = 0;
                    if (!Utility.IsNullOrEmpty(extGreeks))
                    {
                        // int.Parse throws on non-numeric text, and the catch block then drops the
                        // whole message.
                        intGreeks = int.Parse(extGreeks); // 0:Gks 1:Ivv 2:PCRatio
                    }

                    // 0, 1 and 2 route to the greeks, IV and put/call-ratio caches. Any other
                    // value stores nothing, yet a count record is still fed below.
                    if (intGreeks == 0)
                    {
                        lock (dict_minGreeks)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_minGreeks[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_minGreeks[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }
                    }
                    else if (intGreeks == 1)
                    {
                        lock (dict_minIv)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_minIv[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_minIv[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }
                    }
                    else if (intGreeks == 2)
                    {
                        lock (dict_minPCRatio)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_minPCRatio[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_minPCRatio[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }
                    }

                    // ExtendGreeks tells the consumer which of the three caches to read, together
                    // with the same symbol, time and key fields.
                    VolDataCount ctx = new VolDataCount();
                    ctx.Symbol = data.Symbol;
                    ctx.Count = data.ItemCount;
                    ctx.StartTime = data.StartTime;
                    ctx.EndTime = data.EndTime;
                    // The series selector passes through unchanged, including values that matched
                    // no cache above.
                    ctx.ExtendGreeks = intGreeks;
                    if (!Utility.IsNullOrEmpty(iKey))
                    { 
                        ctx.PiecewiseKey = iKey; 
                    }

                    // feed to workingset
                    if (null == _quoteHistoryWorkSet)
                    {
                        _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                    }
                    else
                    {
                        VolWorkSetDataContext volCtx = new VolWorkSetDataContext
                        {
                            Key = ctx.Symbol,
                            Value = ctx,
                        };
                        _quoteHistoryWorkSet.Feed(volCtx);
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtMinVolT) // minVolT
                {
                    // Historical minute tick blocks use only the plain time-range key and are
                    // always fed.
                    TimeAndSales data = (TimeAndSales)quoteData;
                    lock (dict_HistoryTickData)
                    {
                        dict_HistoryTickData[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                    }

                    HistoryTickDataCount ctx = new HistoryTickDataCount();
                    ctx.Symbol = data.Symbol;
                    ctx.Count = data.ItemCount;
                    ctx.StartTime = data.StartTime;
                    ctx.EndTime = data.EndTime;
                        
                    // feed to workingset
                    if (null == _quoteHistoryWorkSet)
                    {
                        _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                    }
                    else
                    {
                        VolTWorkSetDataContext volCtx = new VolTWorkSetDataContext
                        {
                            Key = ctx.Symbol,
                            Value = ctx,
                        };
                        _quoteHistoryWorkSet.Feed(volCtx);
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtTechAnalysisDayVol) // dayVol
                {
                    // Day-level series read their piecewise key and selector from the DayK key
                    // field, not the MinK field.
                    TechanicalAnalysis data = (TechanicalAnalysis)quoteData;
                    string iKey = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_TechnicalDataField.tceTech_DayK_Key, 1);
                    string extGreeks = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_TechnicalDataField.tceTech_DayK_Key, 2);
                    int intGreeks = 0;
                    if (!Utility.IsNullOrEmpty(extGreeks))
                    {
                        intGreeks = int.Parse(extGreeks); // 0:Gks 1:Ivv 2:PCRatio
                    }

                    // Call and put series both land in dict_dayIv, and only the piecewise key or
                    // time range tells them apart. A call block and a put block with identical
                    // keys would overwrite each other.
                    if (intGreeks == (int)TCQuoteWrapperAPILib.eTCE_TechnicalDataOLOption.tceTech_OLOption_Call
                        || intGreeks == (int)TCQuoteWrapperAPILib.eTCE_TechnicalDataOLOption.tceTech_OLOption_Put)
                    {
                        lock (dict_dayIv)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_dayIv[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_dayIv[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }
                    }
                    else if (intGreeks == (int)TCQuoteWrapperAPILib.eTCE_TechnicalDataOLOption.tceTech_OLOption_PCRatio)
                    {
                        lock (dict_dayPCRatio)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_dayPCRatio[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_dayPCRatio[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }
                    }

                    // Fed even when the selector matched neither cache, with ExtendGreeks set to
                    // that selector.
                    DayVolDataCount ctx = new DayVolDataCount();
                    ctx.Symbol = data.Symbol;
                    ctx.Count = data.ItemCount;
                    ctx.StartTime = data.StartTime;
                    ctx.EndTime = data.EndTime;
                    ctx.ExtendGreeks = intGreeks;
                    if (!Utility.IsNullOrEmpty(iKey))
                    {
                        ctx.PiecewiseKey = iKey; 
                    }

                    // feed to workingset
                    if (null == _quoteHistoryWorkSet)
                    {
                        _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                    }
                    else
                    {
                        DayVolWorkSetDataContext dayVolCtx = new DayVolWorkSetDataContext
                        {
                            Key = ctx.Symbol,
                            Value = ctx,
                        };
                        _quoteHistoryWorkSet.Feed(dayVolCtx);
                    }
                }
                else if (dataType == (int)eTC_DataType.tcdtOLGreeksSec) // secGreeks
                {
                    // Second-level greeks arrive as a TimeAndSales item and use the 1-second key
                    // field for both the piecewise key and the selector.
                    TimeAndSales data = (TimeAndSales)quoteData;
                    string iKey = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_1SecDataField.tce1Key, 1);
                    string extGreeks = data.GetItemData((int)TCQuoteWrapperAPILib.eTCE_1SecDataField.tce1Key, 2);
                    int intGreeks = 0;
                    if (!Utility.IsNullOrEmpty(extGreeks))
                    {
                        intGreeks = int.Parse(extGreeks); // 0:Gks 1:Ivv
                    }

                    // Only 0 (greeks) and 1 (IV) are stored; other selectors are fed without any
                    // cached block.
                    if (intGreeks == 0)
                    {
                        lock (dict_SecGreeks)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_SecGreeks[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_SecGreeks[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }
                    } 
                    else if (intGreeks == 1)
                    {
                        lock (dict_SecIv)
                        {
                            if (Utility.IsNullOrEmpty(iKey))
                            {
                                dict_SecIv[data.Symbol + "," + data.StartTime.ToString() + "," + data.EndTime.ToString()] = data;
                            }
                            else
                            {
                                dict_SecIv[data.Symbol + "," + iKey + "," + data.EndTime.ToString()] = data;
                            }
                        }
                    }

                    SecGreeksDataCount ctx = new SecGreeksDataCount();
                    ctx.Symbol = data.Symbol;
                    ctx.Count = data.ItemCount;
                    ctx.StartTime = data.StartTime;
                    ctx.EndTime = data.EndTime;
                    ctx.ExtendGreeks = intGreeks;
                    if (!Utility.IsNullOrEmpty(iKey))
                    {
                        ctx.PiecewiseKey = iKey;
                    }

                    // feed to workingset
                    if (null == _quoteHistoryWorkSet)
                    {
                        _logManager.Warn($"[{_shortID}] TCoreQuoteService QuoteAPI_OnQuoteData[{ctx.Symbol}] fail, _quoteHistoryWorkSet is null");
                    }
                    else
                    {
                        SecGreeksWorkSetDataContext secGreeksCtx = new SecGreeksWorkSetDataContext
                        {
                            Key = ctx.Symbol,
                            Value = ctx,
                        };
                        _quoteHistoryWorkSet.Feed(secGreeksCtx);
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure in the handler ends here, and the message is lost apart from the
                // log entry.
                _logManager.Error(string.Format("[{0}] TCoreQuoteService QuoteAPI_OnQuoteData Exception[{1}]", _shortID, e.ToString()));
            }
        }

        /// <summary>
        /// A tick_size of -1 selects plain conversion; any other value, including 0, takes the
        /// spread path.
        /// </summary>
        private string ConvertToDisplay(string symbolkey, Int64 lng, decimal tick_size)
        {
            // The -1 sentinel is compared exactly against the decimal value.
            if (tick_size == -1)
            {
                return TCoreConvertToDisplay(symbolkey, lng);
            }
            else
            {
                return TCoreConvertToDisplay_Spread(symbolkey, lng, tick_size);
            }
        }

        /// <summary>
        /// Formats a raw Int64 price for display, and returns "-" for the MinValue sentinel or on
        /// any exception. Results are memoized per symbol and per raw value, so the divisor or
        /// fraction logic runs once per distinct input.
        /// </summary>
        public string TCoreConvertToDisplay(string symbolkey, Int64 lng)
        {
            try
            {
                // Int64.MinValue marks an absent price and is never cached.
                if (lng == Int64.MinValue)
                {
                    return "-";
                }
                // This per-symbol memo cache is read and written outside _converterLock_, so it is
                // a concurrent one, and a memo another thread added first is the one kept.
                ConcurrentDictionary<Int64, string> dctCTD = null;
                // A hit in the per-symbol memo returns at once, with no instrument lookup and no
                // lock.
                if (_dctConvertToDsp.ContainsKey(symbolkey))
                {
                    dctCTD = _dctConvertToDsp[symbolkey];
                    if (dctCTD.ContainsKey(lng))
                    {
                        return dctCTD[lng];
                    }
                }
                else
                {
                    // GetOrAdd makes sure that when two threads race on a new symbol, both write
                    // into the same memo dictionary.
                    dctCTD = _dctConvertToDsp.GetOrAdd(symbolkey, new ConcurrentDictionary<Int64, string>());
                }

                string result;
                // Stays -1 only when the instrument has no TickSize text, and then becomes 4.
                int decimalPlace = -1;

                //Decimal位数
                TCoreAPI.Util.InstrumentInfo info = TCoreAPI.Util.GetInstrumentInfo(symbolkey);
                // Decimal places come from the tick size text. "0.05" gives 2, "0.25" gives 2 and
                // "1" gives 0.
                if (info.TickSize != null && info.TickSize != "")
                {
                    if (info.TickSize.Contains("."))
                    {
                        // Counts the characters after the first dot, so a trailing zero such as
                        // "0.50" counts as 2 places.
                        decimalPlace = info.TickSize.Split('.')[1].Length;
                    }
                    else
                    {
                        decimalPlace = 0;
                    }
                }

                // Fallback of four decimal places when the instrument reports no tick size.
                if (decimalPlace < 0)
                {
                    decimalPlace = 4;
                }
                try
                {
                    // Fast path: a symbol already in _convertDict_ needs only shared access, so
                    // many threads can format at once.
                    _converterLock_.AcquireReaderLock(Timeout.Infinite);
                    if (_convertDict_.ContainsKey(symbolkey))
                    {
                        // The raw value is divided by the stored divisor, passed through
                        // Normalize, and printed with decimalPlace fixed decimals. With the
                        // divisor 10000000000 and a tick size of "0.01", a raw 123400000000 gives
                        // 12.34 and prints as "12.34".
                        result = (Normalize((decimal)lng / _convertDict_[symbolkey])).ToString("f" + decimalPlace.ToString());
                        dctCTD[lng] = result;
                        return result;
                    }
                }
                finally
                {
                    _converterLock_.ReleaseReaderLock();
                }
                // The reader lock is released before the writer lock is taken, so another thread
                // can add the same symbol in between; the write below then stores the same
                // divisor again.
                try
                {
                    // Slow path for a symbol not in _convertDict_; exclusive access guards the
                    // divisor table write below.
                    _converterLock_.AcquireWriterLock(Timeout.Infinite);

                    // Set when the instrument reports a numerator or denominator above 1, meaning
                    // the price is shown in fractional form.
                    bool flag = false;
                    if (TCoreAPI.Util.GetInstrumentInfo(symbolkey).Numerator != null)
                    {
                        // TryParse failure leaves temp at 0, which counts as no fraction.
                        decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(symbolkey).Numerator, out decimal temp);
                        if (temp > 1)
                        {
                            flag = true;
                        }
                    }
                    if (TCoreAPI.Util.GetInstrumentInfo(symbolkey).Denominator != null)
                    {
                        decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(symbolkey).Denominator, out decimal temp);
                        if (temp > 1)
                        {
                            flag = true;
                        }
                    }
                    // Fraction-style symbols are never added to _convertDict_, so every memo miss
                    // for them comes back through the writer lock.
                    if (flag)
                    {
                        // Formatting is delegated entirely to ConvertToDisplay2; decimalPlace is
                        // not used on this path.
                        result = TCoreAPI.Util.ConvertToDisplay2(symbolkey, lng);
                        dctCTD[lng] = result;
                        return result;
                    }
                    // All other symbols get the fixed divisor recorded, so later misses for them
                    // take the reader-lock fast path above.
                    _convertDict_[symbolkey] = 10000000000;
                    result = (Normalize((decimal)lng / 10000000000)).ToString("f" + decimalPlace.ToString());
                    dctCTD[lng] = result;
                    return result;
                }
                finally
                {
                    _converterLock_.ReleaseWriterLock();
                }
            }
            catch (Exception ex)
            {
                // Errors from instrument lookup, parsing or formatting are logged, and the caller
                // gets "-" with nothing cached.
                _logManager.Error(this, ex);
                return "-";
            }
        }
    }
}
