using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Domains.Services.Enums;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Interfaces.Infrastructure;
using Puzzle.Predefine.Utilities;
using Puzzle.Predefine.Domains.Services.Quote;
using I4Framework;
using TCoreAPI;

namespace TCoreQuoteService
{
    #region TCoreQuoteService
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        /// <summary>
        /// Asks the API for one page of symbols. Reply line 0 is the total count and each later
        /// line is "symbol,name". Results are cached in allSymbolMap. Errors are logged, and
        /// whatever was gathered so far is returned.
        /// </summary>
        public SymbolLookupStruct SymbolLookup(int pageIndex, int getCount, string filterString)
        {
            SymbolLookupStruct exlLookup = new SymbolLookupStruct();
            exlLookup.PageIndex = pageIndex;
            string parameters = string.Format("{0}||{1}||{2}", pageIndex.ToString(), getCount.ToString(), filterString);
            try
            {
                List<string> result = Quote.SymbolLookup(_quoteApi, 0, parameters);
                
                if (result.Count == 0)
                {
                    #region 收到0筆
                    _logManager.Debug("ISymbolInfoServiceSymbolLookup() count is 0, parameters = " + parameters);
                    #endregion
                }
                else
                {
                    #region 首筆為TotalCount
                    int totalCount;
                    if (int.TryParse(result[0], out totalCount))
                    {
                        exlLookup.TotalCount = totalCount;
                    }
                    else
                    {
                        // This exception is caught by the outer handler, so the caller receives an
                        // empty list with TotalCount left at its default.
                        throw new Exception("totalCount parse fail");
                    }
                    #endregion
                    // The list is capped at getCount even when the reply holds more lines. Lines
                    // without a comma are skipped.
                    for (int iReply = 1; iReply < result.Count && exlLookup.SymbolList.Count < getCount; iReply++)
                    {
                        string reply = result[iReply];
                        if (reply.Contains(","))
                        {
                            string[] symbolnameArray = reply.Split(',');
                            string symbolTemp = symbolnameArray[0];
                            _logManager.Debug("ISymbolInfoServiceSymbolLookup() symbol = " + symbolnameArray[0] + ", name = " + symbolnameArray[1]);
                            
                            bool isVirtualSymbol = false;
                            foreach(string virtualKeyword in virtualKeywords)
                            {
                                if (symbolTemp.Contains(virtualKeyword))
                                {
                                    isVirtualSymbol = true;
                                    break;
                                }
                            }

                            // A cached symbol is reused as it is. A cached entry with an empty
                            // name is left out of the list and is not rebuilt.
                            if (allSymbolMap.ContainsKey(symbolTemp))
                            {
                                if (!string.IsNullOrEmpty(allSymbolMap[symbolTemp].Name))
                                {
                                    exlLookup.SymbolList.Add(allSymbolMap[symbolTemp]);
                                }

                            }
                            else
                            {
                                VirtualSettlementSymbolInfo virtualSymbolInfo = null;

                                // Virtual symbols take their name from the API rather than from
                                // the reply line.
                                string symbolName = isVirtualSymbol ? _quoteApi.GetSymbolName(symbolTemp) : symbolnameArray[1];

                                string symbolExchangeCode;
                                string symbolClassTypeCode;
                                SymbolInfoBase symbol = MakeSymbolInfo(symbolTemp, out symbolExchangeCode, out symbolClassTypeCode);
                                symbol.Name = symbolnameArray.Length != 0 ? symbolName : symbolTemp;
                                symbol.ShortName = Util.GetProductShowName3(symbolTemp);
                                symbol.ExchangeInfo = new ExchangeInfo() { Code = symbolExchangeCode };
                                symbol.ClassTypeInfo = new ClassTypeInfo() { Code = symbolClassTypeCode };
                                symbol.SymbolName = symbolName;
                                if (symbolTemp.StartsWith("TC.O.SSE") || symbolTemp.StartsWith("TC.O.SZSE"))
                                {
                                    string strDBName = Util.GetSingleInstrumentInfo("Instrument", symbolTemp);
                                    symbol.TradeSymbol = strDBName;
                                }

                                if (!string.IsNullOrEmpty(symbol.Name))
                                {
                                    exlLookup.SymbolList.Add(symbol);
                                }


                                try
                                {
                                    // A write lock cannot be entered while this thread holds the
                                    // read lock, so the read lock is released first.
                                    if (readerWriterLockSlim.IsReadLockHeld)
                                        readerWriterLockSlim.ExitReadLock();
                                    readerWriterLockSlim.EnterWriteLock();
                                    // Add throws when the key already exists, for example when
                                    // another thread cached the same symbol; the catch logs this,
                                    // and the symbol has already been added to the page result.
                                    allSymbolMap.Add(symbol.Symbol, symbol);
                                    if (virtualSymbolInfo != null)
                                        allSymbolMap.Add(virtualSymbolInfo.Symbol, virtualSymbolInfo);
                                }
                                catch (Exception exp)
                                {
                                    _logManager.Error(this, exp);
                                }
                                finally
                                {
                                    // This runs even when EnterWriteLock itself throws. In that
                                    // case the thread does not hold the write lock, so
                                    // ExitWriteLock throws in turn.
                                    readerWriterLockSlim.ExitWriteLock();
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                _logManager.Error(
                        string.Format(
                        "[{0}] {1} {2}[{3} {4}] Exception[{5}]",
                        _shortID, "TCoreQuoteService",
                        "SymbolLookup", 0, parameters, exp.ToString()
                        )
                    );

            }

            return exlLookup;
        }
    }
    #endregion

}
