/*
 * Answers symbol, exchange, class and instrument queries for the quote service by combining
 * in-memory maps with calls to the TCore quote API and its Util helpers. Symbol lookups page
 * through the API and turn each reply line into a spot, future or option record by parsing the
 * symbol code. New records go into allSymbolMap, so later GetSymbolInfo calls are answered from
 * the map. The map-based queries run inside UseReadLock, and SymbolLookup briefly swaps its read
 * lock for the write lock to insert into the map, then takes the read lock back. Point value, tick
 * size, underlying and ADJ suffix come from GetInfo, which caches each symbol's instrument record
 * on first request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using TCoreAPI;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        /// <summary>
        /// Make SymbolInfo
        /// </summary>
        /// <param name="symbolCode"></param>
        /// <param name="exchange"></param>
        /// <param name="classType"></param>
        /// <returns></returns>
        private SymbolInfoBase MakeSymbolInfo(string symbolCode, out string exchange, out string classType)
        {
            // Both outs start empty, so a caller gets empty strings rather than unassigned values
            // when the type letter is not S, F or O, or when the code has no class part.
            exchange = string.Empty;
            classType = string.Empty;
            // The code is read by position: part 1 is the type letter, part 2 the exchange, part 3
            // the class, part 4 the month, part 5 the call/put flag and parts 6 onward the strike.
            // StringSplitOptions.None keeps empty parts, so positions never shift.
            string[] p = symbolCode.Split(TCoreSymbolSplitCharArray, StringSplitOptions.None);

            SymbolInfoBase result = null;
            // A code needs at least two parts for this index, and an accepted type needs three
            // because p[2] is read below without a length check; shorter codes throw
            // IndexOutOfRangeException, which inside SymbolLookup is caught by its outer catch and
            // ends that page.
            switch (p[1])
            {
                case "S":
                    result = SymbolInfoBase.CreateSymbolInfo(SymbolType.Spot);
                    break;
                case "F":
                    result = SymbolInfoBase.CreateSymbolInfo(SymbolType.Future);
                    break;
                case "O":
                    result = SymbolInfoBase.CreateSymbolInfo(SymbolType.Option);
                    break;
                default:
                    break;
            }

            // Unrecognized type letters stop here with both outs still empty; SymbolLookup skips
            // such lines.
            if (result == null)
            {
                return null;
            }

            // Symbol keeps the full code, which SymbolLookup later uses as the allSymbolMap key.
            result.Symbol = symbolCode;
            exchange = p[2];

            if (p.Length > 3)
            {
                classType = p[3];

                // Only codes with this prefix are trimmed: GetADJ looks up the adjustment suffix
                // for the code's first four dot-separated parts, and if the class part ends with
                // it the suffix is cut off, so class "ABCX" with suffix "X" becomes "ABC".
                if (symbolCode.StartsWith("TC.O") == true)
                {
                    string stADJ = this.GetADJ(symbolCode);
                    if (string.IsNullOrEmpty(stADJ) == false && classType.EndsWith(stADJ))
                    {
                        classType = classType.Substring(0, classType.Length - stADJ.Length);
                    }
                }

                // ContractID is taken from p[3] directly, not from the possibly trimmed classType.
                if (result is FutureSymbolInfo fsi)
                {
                    fsi.ContractID = p[3];
                }
            }

            // Month, strike and call/put are filled only for results that are
            // SettlementSymbolInfo; other results skip this block.
            if (result is SettlementSymbolInfo ssi)
            {
                if (p.Length > 4)
                {
                    int date;
                    // Month is set only when part 4 parses as an Int32: "12" is stored as the text
                    // "12", while "AB" leaves Month unchanged. The parsed number itself is
                    // discarded.
                    if (Int32.TryParse(p[4], out date))
                    {
                        ssi.Month = p[4];
                    }
                }

                if (result is OptionSymbolInfo osi)
                {
                    // Strike is reset and rebuilt only when at least one strike part exists;
                    // otherwise it keeps whatever CreateSymbolInfo gave it.
                    if (p.Length > 6)
                    {
                        osi.Strike = String.Empty;
                        // Parts from index 6 to the end are rejoined with dots, so trailing parts
                        // "12" and "5" give the strike "12.5".
                        for (int i = 6; i < p.Length; i++)
                        {
                            if (string.IsNullOrEmpty(osi.Strike) == false)
                            {
                                osi.Strike += ".";
                            }
                            osi.Strike += p[i];
                        }
                    }

                    // Part 5 maps "C" to Call and "P" to Put; any other text, including an empty
                    // part, gives None. With fewer than six parts CallPutType is left untouched.
                    if (p.Length > 5)
                    {
                        switch (p[5])
                        {
                            case "C":
                                osi.CallPutType = CallPutTypeEnum.Call;
                                break;
                            case "P":
                                osi.CallPutType = CallPutTypeEnum.Put;
                                break;
                            default:
                                osi.CallPutType = CallPutTypeEnum.None;
                                break;
                        }
                    }
                }
            }

            return result;
        }
        #region 商品訊息

        /// <summary>
        /// 取得商品訊息
        /// </summary>
        /// <param name="symbol">商品代號</param>
        /// <returns>商品訊息</returns>
        public SymbolInfoBase GetSymbolInfo(string symbol)
        {
            return this.UseReadLock(() =>
            {
                // Null or empty input returns null without touching the map or the API.
                if (string.IsNullOrEmpty(symbol))
                {
                    return null;
                }

                // Cached symbols are answered from the map; a miss falls back to the API, and that
                // lookup caches what it builds, so a repeat request for the same code hits the
                // map.
                if (allSymbolMap.ContainsKey(symbol))
                {
                    return allSymbolMap[symbol];
                }

                // Page 0 with a page size of 1 gives at most the first match for the filter; that
                // match is returned without comparing its code to the requested text.
                var r = this.SymbolLookup(0, 1, symbol);
                // A count of zero or less, or an empty list, gives null.
                if (r.TotalCount <= 0 || r.SymbolList.Count == 0)
                {
                    return null;
                }
                return r.SymbolList[0];
            });
        }

        /// <summary>
        /// 取得商品訊息
        /// </summary>
        /// <param name="pageIndex">指定頁數</param>
        /// <param name="getCount">分頁筆數</param>
        /// <param name="filterString">過濾字串</param>
        /// <returns>商品訊息</returns>
        public SymbolLookupStruct SymbolLookup(int pageIndex, int getCount, string filterString)
        {
            return this.UseReadLock(() =>
            {
                var result = new SymbolLookupStruct();
                result.PageIndex = pageIndex;
                // The API takes a single filter text: page index, page size and filter joined by
                // "||", so page 0, size 20 and filter "AB" give "0||20||AB".
                var tCoreFilter = $"{pageIndex.ToString()}||{getCount.ToString()}||{filterString}";
                try
                {
                    List<string> list = TCoreAPI.Quote.SymbolLookup(_quoteApi, 0, tCoreFilter);

                    //第一行表示共有幾筆資料
                    if (list.Count == 0)
                    {
                        // An empty reply is only logged; TotalCount keeps its initial value and
                        // the loop below does nothing.
                        _logManager.Debug($"ISymbolInfoServiceSymbolLookup() count is 0, parameters = {tCoreFilter}");
                    }
                    else
                    {
                        // A non-numeric count line throws here; the outer catch logs it and the
                        // method returns the result with no symbols.
                        if (Int32.TryParse(list[0], out int totalCount))
                        {
                            result.TotalCount = totalCount;
                        }
                        else
                        {
                            throw new Exception("totalCount parse fail");
                        }
                    }

                    // Reading stops at the end of the reply or once getCount symbols are
                    // collected; skipped lines and nameless symbols do not count toward the limit.
                    for (int index = 1; (index < list.Count) && (result.SymbolList.Count < getCount); index++)
                    {
                        string line = list[index];
                        // Lines without a comma are ignored. A line with a comma always splits
                        // into at least two fields, so index 1 always exists.
                        if (line.Contains(","))
                        {
                            string[] symbolInfoArr = line.Split(',');
                            string symbol = symbolInfoArr[0];
                            _logManager.Debug($"ISymbolInfoServiceSymbolLookup() symbol = {symbol}, name = {symbolInfoArr[1]}");
                            //是否是虛擬商品
                            var isVirtual = false;
                            // A symbol counts as virtual if its code contains any entry of
                            // virtualKeywords; a virtual symbol takes its name from the quote API
                            // instead of the reply line.
                            foreach (var virtualKeyword in virtualKeywords)
                            {
                                if (symbol.Contains(virtualKeyword))
                                {
                                    isVirtual = true;
                                    break;
                                }
                            }

                            // Cached symbols are reused as they are and returned only if their
                            // name is non-empty; the name on the reply line is ignored for them.
                            if (allSymbolMap.ContainsKey(symbol))
                            {
                                if (string.IsNullOrEmpty(allSymbolMap[symbol].Name) == false)
                                {
                                    result.SymbolList.Add(allSymbolMap[symbol]);
                                }
                            }
                            else
                            {
                                VirtualSettlementSymbolInfo virtualSymbol = null;
                                var name = isVirtual ? _quoteApi.GetSymbolName(symbol) : symbolInfoArr[1];
                                SymbolInfoBase symbolInfo = this.MakeSymbolInfo(symbol, out string exchange,
                                    out string classType);
                                // A type other than S, F or O makes no symbol; the rest of the
                                // page is still read.
                                if (symbolInfo == null)
                                {
                                    continue;
                                }
                                symbolInfo.Name = symbolInfoArr.Length > 0 ? name : symbol;
                                symbolInfo.ShortName = Util.GetProductShowName3(symbol);

                                // Exchange and class codes are the parts MakeSymbolInfo handed
                                // back, so a TC.O class already has its ADJ suffix removed.
                                symbolInfo.ExchangeInfo = new ExchangeInfo() { Code = exchange };
                                symbolInfo.ClassTypeInfo = new ClassTypeInfo() { Code = classType };
                                symbolInfo.SymbolName = name;

                                // Only SSE and SZSE option codes get a TradeSymbol, requested from
                                // Util.GetSingleInstrumentInfo with the key "Instrument".
                                if (symbol.StartsWith("TC.O.SSE") == true || (symbol.StartsWith("TC.O.SZSE") == true))
                                {
                                    var tradeSymbol =
                                        Util.GetSingleInstrumentInfo("Instrument",
                                            symbol);
                                    symbolInfo.TradeSymbol = tradeSymbol;
                                }

                                // A nameless symbol is left out of this page but is still cached
                                // below, so later lookups that hit the cache also leave it out.
                                if (string.IsNullOrEmpty(symbolInfo.Name) == false)
                                {
                                    result.SymbolList.Add(symbolInfo);
                                }

                                // A write lock can't be taken while this thread holds the read
                                // lock, so the read lock is released first and taken again after.
                                try
                                {
                                    if (readerWriterLockSlim.IsReadLockHeld == true)
                                    {
                                        readerWriterLockSlim.ExitReadLock();
                                    }

                                    readerWriterLockSlim.EnterWriteLock();
                                    // Dictionary.Add throws if the key is already present, for
                                    // example when another thread cached the same symbol while
                                    // this thread had released its lock; the catch below logs that
                                    // and the page continues.
                                    allSymbolMap.Add(symbolInfo.Symbol, symbolInfo);
                                    if (virtualSymbol != null)
                                    {
                                        allSymbolMap.Add(virtualSymbol.Symbol, virtualSymbol);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logManager.Error(this, ex);
                                }
                                finally
                                {
                                    // The write lock is released before the read lock is taken
                                    // back, so UseReadLock's finally finds the read lock held and
                                    // releases it.
                                    readerWriterLockSlim.ExitWriteLock();
                                    readerWriterLockSlim.EnterReadLock();
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the request, parsing or caching is logged with the service ID
                    // and filter and not rethrown, so callers get whatever was collected before
                    // it.
                    _logManager.Error(string.Format("[{0}] {1} {2}[{3} {4}] Exception[{5}]", _shortID, "TCoreQuoteService", "SymbolLookup", 0, tCoreFilter, e.ToString()));
                }


                return result;
            });
        }

        #endregion

        #region 交易所相關

        /// <summary>
        /// 取得所有交易所資訊
        ///  <returns>所有交易所資訊</returns>
        /// </summary>
        public List<ExchangeInfo> GetAllExchangeInfos()
        {
            return this.UseReadLock(() =>
            {
                List<ExchangeInfo> result = new List<ExchangeInfo>();
                // Lists from every symbol type are flattened in map order; an exchange listed
                // under several types appears once per type.
                foreach (var exchanges in symbolTypeExchangeInfosMap.Values)
                {
                    foreach (var exchange in exchanges)
                    {
                        result.Add(exchange);
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// 取得交易所資訊
        /// </summary>
        /// <param name="symbolType">商品類型 傳入一般類型（期貨、選擇權、現貨）。</param>
        /// <returns>依指定資料型態，回傳交易所資訊</returns>
        public List<ExchangeInfo> GetExchangeInfos(SymbolType symbolType)
        {
            return this.UseReadLock(() =>
            {
                // All delegates to GetAllExchangeInfos; the nested call does not enter the read
                // lock again because this thread already holds it.
                if (symbolType == SymbolType.All)
                {
                    return GetAllExchangeInfos();
                }
                if (symbolTypeExchangeInfosMap.ContainsKey(symbolType))
                {
                    // ToList builds a new list, so callers can change it without altering the
                    // stored collection; a type with no entry gives null rather than an empty
                    // list.
                    return symbolTypeExchangeInfosMap[symbolType].ToList();
                }
                return null;
            });
        }
        #endregion

        #region 類別相關

        /// <summary>
        /// 取得所有類別資訊
        /// </summary>
        /// <returns>所有類別資訊</returns>
        public List<ClassTypeInfo> GetAllClassInfos()
        {
            return this.UseReadLock(() =>
            {
                List<ClassTypeInfo> result = new List<ClassTypeInfo>();
                // Lists from every symbol type are flattened in map order; a class listed under
                // several types appears once per type.
                foreach (var classInfos in symbolTypeClassInfosMap.Values)
                {
                    foreach (var classInfo in classInfos)
                    {
                        result.Add(classInfo);
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// 取得類別資訊
        /// </summary>
        /// <param name="symbolType">商品類型 傳入一般類型（期貨、選擇權、現貨）。</param>
        /// <returns>所有類別資訊</returns>
        public List<ClassTypeInfo> GetClassInfos(SymbolType symbolType)
        {
            return this.UseReadLock(() =>
            {
                if (symbolType == SymbolType.All)
                {
                    return GetAllClassInfos();
                }

                if (symbolTypeClassInfosMap.ContainsKey(symbolType))
                {
                    // A new list is returned for a known type and null for an unknown one, the
                    // same way as GetExchangeInfos.
                    return symbolTypeClassInfosMap[symbolType].ToList();
                }

                return null;
            });
        }

        /// <summary>
        /// Runs func under the read lock and returns its value. If this thread already holds the
        /// read lock, for example when one locked method calls another, the lock is not entered
        /// again. Exceptions from func are logged and rethrown with their original stack.
        /// </summary>
        private T UseReadLock<T>(Func<T> func)
        {
            try
            {
                if (readerWriterLockSlim.IsReadLockHeld == false)
                {
                    readerWriterLockSlim.EnterReadLock();
                }
                return func();
            }
            catch (Exception e)
            {
                _logManager.Error(this, e);
                throw;
            }
            finally
            {
                // Exits only if still held, because a nested UseReadLock may already have
                // released it. Exiting a lock that isn't held throws
                // SynchronizationLockException.
                if (readerWriterLockSlim.IsReadLockHeld == true)
                {
                    readerWriterLockSlim.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// 取得指定類別資訊
        /// </summary>
        /// <param name="exchangeCode">交易所代碼</param>
        /// <param name="classTypeInfoCode">類別代號</param>
        /// <param name="symbolType">商品類型 傳入一般類型（期貨、選擇權、現貨）。</param>
        /// <returns>指定類別資訊</returns>
        public ClassTypeInfo GetClassTypeInfo(string exchangeCode, string classTypeInfoCode, string symbolType)
        {
            return this.UseReadLock(() =>
            {
                // Lookups use the composite key built by GetClassTypeInfoKey from exchange, class
                // code and symbol type; a miss is logged at debug level and gives null.
                var key = GetClassTypeInfoKey(exchangeCode, classTypeInfoCode, symbolType);

                if (exchangeCodeClassInfosMap.ContainsKey(key))
                {
                    return exchangeCodeClassInfosMap[key];
                }

                _logManager.Debug(this, $"[GetClassTypeInfo] exchangeCode={exchangeCode} classTypeInfoCode={classTypeInfoCode} symbolType={symbolType} --> return null");

                return null;
            });
        }

        #endregion

        #region 近月特別處理

        /// <summary>
        ///傳入商品, 並回傳此商品是否為近月
        /// </summary>
        /// <param name="symbolInfoBase">傳入商品資訊</param>
        /// <returns>是否為近月</returns>
        public bool IsHot(SymbolInfoBase symbolInfoBase)
        {
            return this.UseReadLock(() =>
            {
                // A symbol is near-month only if its exact code is in hotMonthHashSet; a null
                // argument throws, which UseReadLock logs and rethrows.
                return hotMonthHashSet.Contains(symbolInfoBase.Symbol);
            });
        }

        #endregion

        #region 取得契約月份

        /// <summary>
        /// Turns the API's expiration text, read as an integer with digits YYYYMMDD, into a
        /// DateTime: division by 10000 gives the year, the middle two digits the month and the last
        /// two the day. Text that is not an integer gives default(DateTime); a month or day out of
        /// range makes the DateTime constructor throw.
        /// </summary>
        public DateTime GetExpirationDateByDateTime(string symbol)
        {
            var strDate = _quoteApi.GetExpirationDate(symbol);
            if (Int32.TryParse(strDate, out int intDate))
            {
                var year = intDate / 10000;
                var month = intDate % 10000 / 100;
                var day = intDate % 100;
                return new DateTime(year, month, day);
            }

            return default;
        }

        /// <summary>
        /// 取得商品的成交係數
        /// </summary>
        /// <param name="symbol">商品</param>
        /// <returns></returns>
        public decimal GetFactor(string symbol)
        {
            // Point value comes from the cached instrument record; text that does not parse as a
            // decimal is logged as a warning and a factor of 1 is returned.
            var instrumentInfo = GetInfo(symbol);
            if (decimal.TryParse(instrumentInfo.PointValue, out decimal value))
            {
                return value;
            }
            else
            {
                _logManager.Warn("ISymbolInfoService Parse PointValue error. " + instrumentInfo.PointValue);
                return decimal.One;
            }
        }

        /// <summary>
        /// 取得商品的最小升降單位
        /// </summary>
        /// <param name="symbol">商品</param>
        /// <returns></returns>
        public decimal GetTickSize(string symbol)
        {
            var instrumentInfo = GetInfo(symbol);
            // Tick size is TickSize multiplied by Numerator, so "0.25" with numerator 2 gives 0.5.
            // If TickSize does not parse, TryParse leaves value at 0, which is returned after the
            // warning.
            if (decimal.TryParse(instrumentInfo.TickSize, out decimal value))
            {
                value *= Convert.ToInt32(instrumentInfo.Numerator);
            }
            else
            {
                _logManager.Warn("ISymbolInfoService Parse TickSize error. " + instrumentInfo.TickSize);
            }
            return value;
        }

        #endregion

        #region 常用方法
        /// <summary>
        /// Returns the ADJ text for a symbol, cached per key made of its first four dot-separated
        /// parts, so "A.B.C.D.E" and "A.B.C.D.F" share one entry. Codes with fewer than four parts
        /// give an empty string and leave the cache alone. On a miss the value is read from this
        /// symbol's instrument record and stored even when empty.
        /// </summary>
        public string GetADJ(string symbol)
        {
            String stRet = "";
            string[] listElem = symbol.Split(new char[] {'.'});

            if (listElem.Length >= 4)
            {
                string stUnderlying = listElem[0] + "." + listElem[1] + "." + listElem[2] + "." + listElem[3];
                if (adjDictionary.ContainsKey(stUnderlying) == true)
                {
                    return adjDictionary[stUnderlying];
                }

                stRet = GetInfo(symbol).SetPRIADJ;
                adjDictionary[stUnderlying] = stRet;
            }

            return stRet;
        }

        /// <summary>
        /// Fetches a symbol's instrument record once and keeps it in infoDictionary. If
        /// Util.GetInstrumentInfo throws, nothing is stored, the error is logged as a warning and
        /// the type's default is returned, so the next call tries again.
        /// </summary>
        private TCoreAPI.Util.InstrumentInfo GetInfo(string symbol)
        {
            try
            {
                if (!infoDictionary.ContainsKey(symbol))
                {
                    infoDictionary[symbol] = Util.GetInstrumentInfo(symbol);
                }
                return infoDictionary[symbol];
            }
            catch (Exception ex)
            {
                _logManager.Warn("ISymbolInfoService" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return default;
        }

        #endregion

        #region 選擇權專屬
        /// <summary>
        ///return 標的商品
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public string GetUnderlying(string symbol)
        {
            // Both underlying getters read the same cached instrument record as GetFactor and
            // GetTickSize.
            return GetInfo(symbol).Underlying;
        }

        /// <summary>
        ///return 標的期貨
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public string GetUnderlyingF(string symbol)
        {
            return GetInfo(symbol).Underlying_F;
        }
        #endregion

        #region 國內分類

        /// <summary>
        /// 獲取國內分類
        /// </summary>
        /// <param name="Classify">分類</param>
        /// <param name="Exchange">交易所代碼</param>
        /// <param name="Symbol">商品代碼</param>
        /// <param name="Month">月份</param>
        /// <param name="CallPut">Call or Put</param>
        /// <returns></returns>
        public IEnumerable<Tuple<string, string>> GetClassifications(string Classify, string Exchange, string Symbol, string Month, string CallPut)
        {
            // Passes all five filters straight to the quote API and turns its reply into string
            // pairs through GetRows and then GetRowData.
            return GetRowData(GetRows(_quoteApi.GetSymbolClassifications(Classify, Exchange, Symbol, Month, CallPut)));
        }
        #endregion

        #region quote part
        private IEventPlatformFactory EventPlatformFactory
        {
            get
            {
                // The factory is resolved from the service locator on first access and kept in
                // _eventPlatformFactory for later calls.
                if (_eventPlatformFactory == null)
                {
                    _eventPlatformFactory = (IEventPlatformFactory)ServiceLocator.Current.GetInstance<IEventPlatformFactory>();
                }
                return _eventPlatformFactory;
            }
        }

        /// <summary>
        /// QUOTE報價
        /// </summary>
        public event Action<string, QuoteData> OnQuoteData;

        /// <summary>
        /// Same shape as OnQuoteData: the symbol first, then its GreeksData.
        /// </summary>
        public event Action<string, GreeksData> OnGreeksData;

        /// <summary>
        /// QUOTE快照報價
        /// </summary>
        public event Action<string, string, QuoteData> OnSnapshotQuoteData;

        /// <summary>
        /// Greeks快照
        /// </summary>
        public event Action<string, string, GreeksData> OnSnapshotGreeksData;

        /// <summary>
        /// User Defined
        /// </summary>
        public event Action<string, UserDefineData> OnUserDefineData;

        /// <summary>
        ///	1 second	[Outside Time], [Start Time], [Outside Time], [Field ID], [Data]
        /// </summary>
        public event Action<string/*symbol*/, int/*field*/, int/*intervalStartTime*/, int/*quoteTime*/, string/*data*/> On1SecData;

        /// <summary>
        /// Match List (Detail)	[Outside Time], [Start Time], [End Time]
        /// </summary>
        public event Action<string/*symbol*/, int/*outsideTime*/, int/*startTime*/, int/*endTime*/> OnMatchListData;

        /// <summary>
        /// Price List (Summary)	[Outside Time], [Start Time], [End Time]
        /// </summary>
        public event Action<string/*symbol*/, int/*outsideTime*/, int/*startTime*/, int/*endTime*/> OnPriceListData;

        /// <summary>
        /// 1-Min	[Outside Time], [Start Time], [Outside Time], [Field ID], [Data]
        /// </summary>
        public event Action<string/*symbol*/, int/*field*/, int/*intervalStartTime*/, int/*quoteTime*/, string/*data*/> OnMinKData;

        /// <summary>
        /// DAY_K	[Outside Time], [Start Time], [End Time]
        /// </summary>
        public event Action<string, int, int, int> OnDayKData;

        /// <summary>
        /// EOD_IV	[Outside Time], [Start Time], [End Time]
        /// </summary>
        public event Action<string, int, int, int> OnDayIvData;

        /// <summary>
        /// Open Interest Putt Call Ratio	[Outside Time], [Start Time], [End Time]
        /// </summary>
        public event Action<string, int, int, int> OnDayPCRatioData;

        /// <summary>
        /// 1-Min Greeks	[Outside Time], [Start Time], [Outside Time], [Field ID], [Data]
        /// </summary>
        public event Action<string, int/*field*/, int/*intervalStartTime*/, int/*quoteTime*/, string/*data*/> OnMinGreeksData;

        /// <summary>
        /// 1-Min IV	[Outside Time], [Start Time], [Outside Time], [Field ID], [Data]
        /// </summary>
        public event Action<string, int, int, int, string> OnMinIvData;

        /// <summary>
        /// 1-Min Put Call Ratio	[Outside Time], [Start Time], [Outside Time], [Field ID], [Data]
        /// </summary>
        public event Action<string, int, int, int, string> OnMinPCRatioData;

        /// <summary>
        /// Tick History [Outside Time], [Start Time], [End Time]
        /// </summary>
        public event Action<string, int, int, int> OnHistoryTickData;

        /// <summary>
        /// 1-Second Greeks	[Outside Time], [Start Time], [Outside Time], [Field ID], [Data]
        /// </summary>
        public event Action<string, int/*field*/, int/*intervalStartTime*/, int/*quoteTime*/, string/*data*/> On1SecGreeksData;

        /// <summary>
        /// 1 Second	[Outside Time], [Start Time], [Outside Time], [Field ID], [Data]
        /// </summary>
        public event Action<string, int, int, int, string> On1SecIvData;

        /// <summary>
        /// 清空報價訂閱
        /// </summary>
        public event Action<string> OnSubSecurityClear;

        #endregion

        public event Action<string, int, string, object> OnSetTopic;
        public event Action OnInitialized;

        /// <summary>
        /// These reply events carry untyped object arguments, so handlers must cast them to the
        /// types the raiser passes.
        /// </summary>
        public event Action<object, object[]> OnExchangeListReply;

        public event Action<object, object, object[]> OnCategoryListReply;

        public event Action<object, object, object, object[]> OnMonthListReply;

        public event Action<object, object, object, object, object[]> OnSymbolListReply;

        public event Action<object[]> OnClassifyListReply;
    }
}
