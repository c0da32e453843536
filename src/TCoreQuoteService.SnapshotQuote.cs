/*
 * Turns one JSON snapshot object from the quote feed into a QuoteData record.
 * ParseSnapshotQuoteData reads each field by its short key through the GetStringFromJObject,
 * GetLongFromJObject and GetDecimalFromJObject helpers, and resolves the symbol through _quoteApi.
 * It then fills QuoteData with prices scaled to long integers, order-book volumes cast to int, and
 * display strings that TCoreConvertToDisplay builds from the scaled prices. The trade date and
 * time are read as UTC and turned into local-time strings. Any exception is logged through
 * _logManager and the method returns null instead of a partial record.
 */
using System;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Domains.Services.Quote;
using Newtonsoft.Json.Linq;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        /// <summary>
        /// Builds a QuoteData from one snapshot object by reading every field first and then
        /// mapping it. Each display string is computed from a property that has already been
        /// scaled, so a price must be assigned before its string. Moving a string assignment above
        /// its price would format the property's earlier value.
        /// </summary>
        private QuoteData ParseSnapshotQuoteData(JObject jobj3)
        {
            //行情快照结构

            try
            {
                // The raw "s" value is resolved with the tceSYM_SYMBOL input type. The returned
                // string drives the symbol-type prefix test, the exchange split and every
                // TCoreConvertToDisplay call below.
                var strSymbol = _quoteApi.SymbolLookup((int)TCQuoteWrapperAPILib.eTCE_SymbolInputType.tceSYM_SYMBOL, jobj3["s"].ToString());

                // All values are read up front. Only prices and order-book volumes are later
                // compared against long.MinValue, which this method treats as "no value".
                var strSymbolName = GetStringFromJObject(jobj3, "sn");
                var strSymbolType = GetStringFromJObject(jobj3, "ts");
                var strUnderlying = GetStringFromJObject(jobj3, "u");
                var strCurrency = GetStringFromJObject(jobj3, "cr");
                // "d" and "t" feed TradeDate and FilledTime, which are later combined into the
                // local date and time strings.
                var lTradeDate = GetLongFromJObject(jobj3, "d");
                var lFilledTime = GetLongFromJObject(jobj3, "t");
                var fTradingPrice = GetDecimalFromJObject(jobj3, "p");
                var lTradeQuantity = GetLongFromJObject(jobj3, "q");
                var lTradeVolume = GetLongFromJObject(jobj3, "v");
                var lAmount = GetLongFromJObject(jobj3, "a");
                var fReferencePrice = GetDecimalFromJObject(jobj3, "r");
                var fSettlementPrice = GetDecimalFromJObject(jobj3, "st");
                var fOpeningPrice = GetDecimalFromJObject(jobj3, "o");
                var fHighPrice = GetDecimalFromJObject(jobj3, "h");
                var fLowPrice = GetDecimalFromJObject(jobj3, "l");
                var fClosingPrice = GetDecimalFromJObject(jobj3, "c");
                var fUpperLimitPrice = GetDecimalFromJObject(jobj3, "hl");
                var fLowerLimitPrice = GetDecimalFromJObject(jobj3, "ll");
                var fYClosedPrice = GetDecimalFromJObject(jobj3, "pc");
                var fYTradeVolume = GetLongFromJObject(jobj3, "pv");
                var fYOpenPositionVolume = GetLongFromJObject(jobj3, "pa");  //昨持仓报价  
                var fOpenPositionVolume = GetLongFromJObject(jobj3, "z");

                // The keys are one-based but the locals start without a suffix: "bp1" goes to
                // fBid, which becomes quoteData.Bid, and "bp10" goes to fBid9. The same offset
                // applies to the volume and count keys below.
                var fBid = GetDecimalFromJObject(jobj3, "bp1");
                var fBid1 = GetDecimalFromJObject(jobj3, "bp2");
                var fBid2 = GetDecimalFromJObject(jobj3, "bp3");
                var fBid3 = GetDecimalFromJObject(jobj3, "bp4");
                var fBid4 = GetDecimalFromJObject(jobj3, "bp5");
                var fBid5 = GetDecimalFromJObject(jobj3, "bp6");
                var fBid6 = GetDecimalFromJObject(jobj3, "bp7");
                var fBid7 = GetDecimalFromJObject(jobj3, "bp8");
                var fBid8 = GetDecimalFromJObject(jobj3, "bp9");
                var fBid9 = GetDecimalFromJObject(jobj3, "bp10");
                // Bid volumes use the same offset: "bv1" goes to lBidVolume and "bv10" goes to
                // lBidVolume9.
                var lBidVolume = GetLongFromJObject(jobj3, "bv1");
                var lBidVolume1 = GetLongFromJObject(jobj3, "bv2");
                var lBidVolume2 = GetLongFromJObject(jobj3, "bv3");
                var lBidVolume3 = GetLongFromJObject(jobj3, "bv4");
                var lBidVolume4 = GetLongFromJObject(jobj3, "bv5");
                var lBidVolume5 = GetLongFromJObject(jobj3, "bv6");
                var lBidVolume6 = GetLongFromJObject(jobj3, "bv7");
                var lBidVolume7 = GetLongFromJObject(jobj3, "bv8");
                var lBidVolume8 = GetLongFromJObject(jobj3, "bv9");
                var lBidVolume9 = GetLongFromJObject(jobj3, "bv10");
                var lBidOrderCount = GetLongFromJObject(jobj3, "bc1"); //委买价的委托笔数  
                var lBidOrderCount1 = GetLongFromJObject(jobj3, "bc2"); //委买价的委托笔数  
                var lBidOrderCount2 = GetLongFromJObject(jobj3, "bc3"); //委买价的委托笔数  
                var lBidOrderCount3 = GetLongFromJObject(jobj3, "bc4"); //委买价的委托笔数  
                var lBidOrderCount4 = GetLongFromJObject(jobj3, "bc5"); //委买价的委托笔数  
                var lBidOrderCount5 = GetLongFromJObject(jobj3, "bc6"); //委买价的委托笔数  
                var lBidOrderCount6 = GetLongFromJObject(jobj3, "bc7"); //委买价的委托笔数  
                var lBidOrderCount7 = GetLongFromJObject(jobj3, "bc8"); //委买价的委托笔数  
                var lBidOrderCount8 = GetLongFromJObject(jobj3, "bc9"); //委买价的委托笔数  
                var lBidOrderCount9 = GetLongFromJObject(jobj3, "bc10"); //委买价的委托笔数  

                // The ask ladder mirrors the bid ladder: "sp1" goes to fAsk, which becomes
                // quoteData.Ask, and "sp10" goes to fAsk9.
                var fAsk = GetDecimalFromJObject(jobj3, "sp1");
                var fAsk1 = GetDecimalFromJObject(jobj3, "sp2");
                var fAsk2 = GetDecimalFromJObject(jobj3, "sp3");
                var fAsk3 = GetDecimalFromJObject(jobj3, "sp4");
                var fAsk4 = GetDecimalFromJObject(jobj3, "sp5");
                var fAsk5 = GetDecimalFromJObject(jobj3, "sp6");
                var fAsk6 = GetDecimalFromJObject(jobj3, "sp7");
                var fAsk7 = GetDecimalFromJObject(jobj3, "sp8");
                var fAsk8 = GetDecimalFromJObject(jobj3, "sp9");
                var fAsk9 = GetDecimalFromJObject(jobj3, "sp10");
                var lAskVolume = GetLongFromJObject(jobj3, "sv1");
                var lAskVolume1 = GetLongFromJObject(jobj3, "sv2");
                var lAskVolume2 = GetLongFromJObject(jobj3, "sv3");
                var lAskVolume3 = GetLongFromJObject(jobj3, "sv4");
                var lAskVolume4 = GetLongFromJObject(jobj3, "sv5");
                var lAskVolume5 = GetLongFromJObject(jobj3, "sv6");
                var lAskVolume6 = GetLongFromJObject(jobj3, "sv7");
                var lAskVolume7 = GetLongFromJObject(jobj3, "sv8");
                var lAskVolume8 = GetLongFromJObject(jobj3, "sv9");
                var lAskVolume9 = GetLongFromJObject(jobj3, "sv10");
                var lAskOrderCount = GetLongFromJObject(jobj3, "sc1"); //委卖价的委托笔数  
                var lAskOrderCount1 = GetLongFromJObject(jobj3, "sc2"); //委卖价的委托笔数  
                var lAskOrderCount2 = GetLongFromJObject(jobj3, "sc3"); //委卖价的委托笔数  
                var lAskOrderCount3 = GetLongFromJObject(jobj3, "sc4"); //委卖价的委托笔数  
                var lAskOrderCount4 = GetLongFromJObject(jobj3, "sc5"); //委卖价的委托笔数  
                var lAskOrderCount5 = GetLongFromJObject(jobj3, "sc6"); //委卖价的委托笔数  
                var lAskOrderCount6 = GetLongFromJObject(jobj3, "sc7"); //委卖价的委托笔数  
                var lAskOrderCount7 = GetLongFromJObject(jobj3, "sc8"); //委卖价的委托笔数  
                var lAskOrderCount8 = GetLongFromJObject(jobj3, "sc9"); //委卖价的委托笔数  
                var lAskOrderCount9 = GetLongFromJObject(jobj3, "sc10"); //委卖价的委托笔数  
                var lTradeOrderCount = GetLongFromJObject(jobj3, "tmc"); // 成交笔数  
                // These four totals are cast straight to int later on, without the long.MinValue
                // check the ladder volumes get.
                var lTotalBidCount = GetLongFromJObject(jobj3, "tbc");
                var lTotalBidVolume = GetLongFromJObject(jobj3, "tbv");
                var lTotalAskCount = GetLongFromJObject(jobj3, "tsc");
                var lTotalAskVolume = GetLongFromJObject(jobj3, "tsv");
                var fEstimatePrice = GetDecimalFromJObject(jobj3, "ep");
                var lMonth = GetLongFromJObject(jobj3, "m");
                var lOpenInterest = GetLongFromJObject(jobj3, "oi");
                var lYOpenInterest = GetLongFromJObject(jobj3, "yoi");
                var lContractType = GetLongFromJObject(jobj3, "den");
                var lTradingTime = GetLongFromJObject(jobj3, "mt");
                var lMarketDate = GetLongFromJObject(jobj3, "md");
                var lOpenDate = GetLongFromJObject(jobj3, "od");
                var lTradingDate = GetLongFromJObject(jobj3, "td");
                var lBeginDate = GetLongFromJObject(jobj3, "bd");
                var lEndDate = GetLongFromJObject(jobj3, "ed");
                var fTickSize = GetDecimalFromJObject(jobj3, "tsi");
                var lParity = GetDecimalFromJObject(jobj3, "w");
                var lTickStep = GetLongFromJObject(jobj3, "tu");

                // The simulated price, break reference price, trade status and up/down flag are
                // copied into quoteData near the end of the method.
                var fSimPrice = GetDecimalFromJObject(jobj3, "simp");
                var lSimVolume = GetLongFromJObject(jobj3, "simv");
                var fBreakRefPrice = GetDecimalFromJObject(jobj3, "cs");
                // The status is kept as a long, so a long.MinValue value survives until the
                // status-string choice and shows as "-".
                var lTradeStatus = GetLongFromJObject(jobj3, "sta");
                var lUpDownFlag = GetLongFromJObject(jobj3, "bsf");
                var fBuyConstituentStockCount = GetLongFromJObject(jobj3, "bm");
                var fSellConstituentStockCount = GetLongFromJObject(jobj3, "sm");
                var fTotalBidMarketOrderCount = GetLongFromJObject(jobj3, "tbmc");
                var fTotalAskMarketOrderCount = GetLongFromJObject(jobj3, "tsmc");
                var fUpperLimitProtectionTime = GetLongFromJObject(jobj3, "kud");
                var fUpperLimitProtectionOrderCount = GetLongFromJObject(jobj3, "kuc");
                var fUpperLimitProtectionVolume = GetLongFromJObject(jobj3, "kuv");
                var fLowerLimitProtectionOrderCount = GetLongFromJObject(jobj3, "kdc");
                var fLowerLimitProtectionVolume = GetLongFromJObject(jobj3, "kdv");
                var fMidPrice = GetDecimalFromJObject(jobj3, "mp");

                // The deposit is scaled by 1,000,000 later on, not by the 10^10 factor used for
                // prices.
                var fDeposit = GetDecimalFromJObject(jobj3, "dep");
                var fDeliveryOrderCount = GetLongFromJObject(jobj3, "uct");
                var fDeliveryVolume = GetLongFromJObject(jobj3, "ucv");
                var strCountryCode = GetStringFromJObject(jobj3, "cp");
                var fTradeVolumePercent = GetDecimalFromJObject(jobj3, "tmp");

                var strUnderlyingSymbol = GetStringFromJObject(jobj3, "us");
                var strUnderlyingFuture = GetStringFromJObject(jobj3, "uf");
                var strUnderlyingSubFuture = GetStringFromJObject(jobj3, "usf");
                var fUnderlyingPrice = GetDecimalFromJObject(jobj3, "us_p");
                var fUnderlyingFuturePrice = GetDecimalFromJObject(jobj3, "uf_p");
                var fUnderlyingSubFuturePrice = GetDecimalFromJObject(jobj3, "usf_p");
                var fUnderlyingSubFutureBestBid = GetDecimalFromJObject(jobj3, "us_bp1");
                var fUnderlyingFutureBestBid = GetDecimalFromJObject(jobj3, "uf_bp1");
                var fUnderlyingSubFutureBestAsk = GetDecimalFromJObject(jobj3, "us_sp1");
                var fUnderlyingFutureBestAsk = GetDecimalFromJObject(jobj3, "uf_sp1");

                // The type comes only from the symbol prefix: "TC.S" gives Stock, "TC.F" gives
                // Futures and "TC.O" gives Option. Any other prefix keeps default(SymbolType).
                SymbolType symbolType = default(SymbolType);
                if (strSymbol.StartsWith("TC.S"))
                {
                    symbolType = SymbolType.Stock;
                }
                else if (strSymbol.StartsWith("TC.F"))
                {
                    symbolType = SymbolType.Futures;
                }
                else if (strSymbol.StartsWith("TC.O"))
                {
                    symbolType = SymbolType.Option;
                }

                // The constructor receives the resolved symbol and the type chosen above.
                var quoteData = new QuoteData(strSymbol, symbolType);
                    quoteData.Symbol = strSymbol;


                //调用函数转换为int64
                quoteData.Ask = fAsk == long.MinValue ? long.MinValue : (long)(fAsk * 10000000000L);
                // Every price follows one rule: long.MinValue stays as it is, otherwise the
                // decimal is multiplied by 10^10 and cast to long, dropping further digits. For
                // example, 12.5 becomes 125000000000. A price above about 922,337,203 does not fit
                // in a long, so the cast throws.
                quoteData.Ask1 = fAsk1 == long.MinValue ? long.MinValue : (long)(fAsk1 * 10000000000L);
                quoteData.Ask2 = fAsk2 == long.MinValue ? long.MinValue : (long)(fAsk2 * 10000000000L);
                quoteData.Ask3 = fAsk3 == long.MinValue ? long.MinValue : (long)(fAsk3 * 10000000000L);
                quoteData.Ask4 = fAsk4 == long.MinValue ? long.MinValue : (long)(fAsk4 * 10000000000L);
                quoteData.Ask5 = fAsk5 == long.MinValue ? long.MinValue : (long)(fAsk5 * 10000000000L);
                quoteData.Ask6 = fAsk6 == long.MinValue ? long.MinValue : (long)(fAsk6 * 10000000000L);
                quoteData.Ask7 = fAsk7 == long.MinValue ? long.MinValue : (long)(fAsk7 * 10000000000L);
                quoteData.Ask8 = fAsk8 == long.MinValue ? long.MinValue : (long)(fAsk8 * 10000000000L);
                quoteData.Ask9 = fAsk9 == long.MinValue ? long.MinValue : (long)(fAsk9 * 10000000000L);
                // For volumes the missing-value marker becomes 0 rather than staying
                // long.MinValue. For example, a missing "sv1" gives AskVolume 0.
                quoteData.AskVolume = lAskVolume == long.MinValue ? 0 : (int)lAskVolume;
                quoteData.AskVolume1 = lAskVolume1 == long.MinValue ? 0 : (int)lAskVolume1;
                quoteData.AskVolume2 = lAskVolume2 == long.MinValue ? 0 : (int)lAskVolume2;
                quoteData.AskVolume3 = lAskVolume3 == long.MinValue ? 0 : (int)lAskVolume3;
                quoteData.AskVolume4 = lAskVolume4 == long.MinValue ? 0 : (int)lAskVolume4;
                quoteData.AskVolume5 = lAskVolume5 == long.MinValue ? 0 : (int)lAskVolume5;
                quoteData.AskVolume6 = lAskVolume6 == long.MinValue ? 0 : (int)lAskVolume6;
                quoteData.AskVolume7 = lAskVolume7 == long.MinValue ? 0 : (int)lAskVolume7;
                quoteData.AskVolume8 = lAskVolume8 == long.MinValue ? 0 : (int)lAskVolume8;
                quoteData.AskVolume9 = lAskVolume9 == long.MinValue ? 0 : (int)lAskVolume9;

                // The bid prices and volumes use the same rules as the asks above: prices are
                // scaled by 10^10 with the marker kept, and volumes map the marker to 0.
                quoteData.Bid = fBid == long.MinValue ? long.MinValue : (long)(fBid * 10000000000L);
                quoteData.Bid1 = fBid1 == long.MinValue ? long.MinValue : (long)(fBid1 * 10000000000L);
                quoteData.Bid2 = fBid2 == long.MinValue ? long.MinValue : (long)(fBid2 * 10000000000L);
                quoteData.Bid3 = fBid3 == long.MinValue ? long.MinValue : (long)(fBid3 * 10000000000L);
                quoteData.Bid4 = fBid4 == long.MinValue ? long.MinValue : (long)(fBid4 * 10000000000L);
                quoteData.Bid5 = fBid5 == long.MinValue ? long.MinValue : (long)(fBid5 * 10000000000L);
                quoteData.Bid6 = fBid6 == long.MinValue ? long.MinValue : (long)(fBid6 * 10000000000L);
                quoteData.Bid7 = fBid7 == long.MinValue ? long.MinValue : (long)(fBid7 * 10000000000L);
                quoteData.Bid8 = fBid8 == long.MinValue ? long.MinValue : (long)(fBid8 * 10000000000L);
                quoteData.Bid9 = fBid9 == long.MinValue ? long.MinValue : (long)(fBid9 * 10000000000L);
                quoteData.BidVolume = lBidVolume == long.MinValue ? 0 : (int)lBidVolume;
                quoteData.BidVolume1 = lBidVolume1 == long.MinValue ? 0 : (int)lBidVolume1;
                quoteData.BidVolume2 = lBidVolume2 == long.MinValue ? 0 : (int)lBidVolume2;
                quoteData.BidVolume3 = lBidVolume3 == long.MinValue ? 0 : (int)lBidVolume3;
                quoteData.BidVolume4 = lBidVolume4 == long.MinValue ? 0 : (int)lBidVolume4;
                quoteData.BidVolume5 = lBidVolume5 == long.MinValue ? 0 : (int)lBidVolume5;
                quoteData.BidVolume6 = lBidVolume6 == long.MinValue ? 0 : (int)lBidVolume6;
                quoteData.BidVolume7 = lBidVolume7 == long.MinValue ? 0 : (int)lBidVolume7;
                quoteData.BidVolume8 = lBidVolume8 == long.MinValue ? 0 : (int)lBidVolume8;
                quoteData.BidVolume9 = lBidVolume9 == long.MinValue ? 0 : (int)lBidVolume9;

                // The closing price uses the same 10^10 scaling and marker rule.
                quoteData.ClosingPrice = fClosingPrice == long.MinValue ? long.MinValue : (long)(fClosingPrice * 10000000000L);
                // The exchange is the third dot-separated part of the resolved symbol. For
                // example, "TC.F.AAA.BBB" gives "AAA".
                quoteData.Exchange = strSymbol.Split(new char[] { '.' })[2];
                // The raw time is divided by 1000 and then read as HHMMSS. For example, 93015000
                // becomes 93015, which is later shown as 09:30:15.
                quoteData.FilledTime = (int)lFilledTime / 1000;
                // The up/down flag is copied as a number with no marker check.
                quoteData.FlagOfBuySell = (int)lUpDownFlag;
                quoteData.HighPrice = fHighPrice == long.MinValue ? long.MinValue : (long)(fHighPrice * 10000000000L);
                quoteData.LowerLimitPrice = fLowerLimitPrice == long.MinValue ? long.MinValue : (long)(fLowerLimitPrice * 10000000000L);
                quoteData.LowPrice = fLowPrice == long.MinValue ? long.MinValue : (long)(fLowPrice * 10000000000L);
                quoteData.OpeningPrice = fOpeningPrice == long.MinValue ? long.MinValue : (long)(fOpeningPrice * 10000000000L);

                quoteData.ReferencePrice = fReferencePrice == long.MinValue ? long.MinValue : (long)(fReferencePrice * 10000000000L);
                // The totals, dates, quantity and open interest below are plain casts with no
                // long.MinValue handling.
                quoteData.TotalAskCount = (int)lTotalAskCount;
                quoteData.TotalAskVolume = (int)lTotalAskVolume;
                quoteData.TotalBidCount = (int)lTotalBidCount;
                quoteData.TotalBidVolume = (int)lTotalBidVolume;
                // TradeDate is later read as yyyyMMdd digits when the date string is built.
                quoteData.TradeDate = (int)lTradeDate;
                quoteData.TradingDate = (int)lTradingDate;
                quoteData.TradeQuantity = (int)lTradeQuantity;
                // TradeVolume stays a long, so the marker can reach the TradeVolumeString test
                // above YTradeVolumeString.
                quoteData.TradeVolume = lTradeVolume;
                quoteData.TradingPrice = fTradingPrice == long.MinValue ? long.MinValue : (long)(fTradingPrice * 10000000000L);

                quoteData.UpperLimitPrice = fUpperLimitPrice == long.MinValue ? long.MinValue : (long)(fUpperLimitPrice * 10000000000L);
                quoteData.YClosedPrice = fYClosedPrice == long.MinValue ? long.MinValue : (long)(fYClosedPrice * 10000000000L);
                quoteData.YTradeVolume = fYTradeVolume;
                //静态数据转化
                quoteData.TradeVolumeString = quoteData.TradeVolume == long.MinValue ? "" : quoteData.TradeVolume.ToString();
                // As with TradeVolumeString, a long.MinValue volume is shown as an empty string
                // instead of a number.
                quoteData.YTradeVolumeString = quoteData.YTradeVolume == long.MinValue ? "" : quoteData.YTradeVolume.ToString();

                // Begin and end dates are plain casts of the "bd" and "ed" values.
                quoteData.BeginDate = (int)lBeginDate;
                // The deposit uses a 10^6 scale. For example, 1.5 becomes 1500000, while the
                // marker is passed through unchanged.
                quoteData.Deposit = fDeposit == long.MinValue ? long.MinValue : (long)(fDeposit * 1000000);
                quoteData.EndDate = (int)lEndDate;

                // The month is stored as the text of the raw number, with no marker check.
                quoteData.Month = lMonth.ToString();
                quoteData.OpenInterest = (int)lOpenInterest;
                // The settlement price is scaled by 10^10 before SettlementPriceString reads it
                // below.
                quoteData.SettlementPrice = fSettlementPrice == long.MinValue ? long.MinValue : (long)(fSettlementPrice * 10000000000L);
                quoteData.YOpenInterest = (int)lYOpenInterest;

                // Each string is formatted per symbol from the scaled long, so these calls must
                // stay after the price assignments above.
                quoteData.AskString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask);
                quoteData.Ask1String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask1);
                quoteData.Ask2String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask2);
                quoteData.Ask3String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask3);
                quoteData.Ask4String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask4);
                quoteData.Ask5String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask5);
                quoteData.Ask6String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask6);
                quoteData.Ask7String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask7);
                quoteData.Ask8String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask8);
                quoteData.Ask9String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Ask9);

                quoteData.BidString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid);
                quoteData.Bid1String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid1);
                quoteData.Bid2String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid2);
                quoteData.Bid3String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid3);
                quoteData.Bid4String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid4);
                quoteData.Bid5String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid5);
                quoteData.Bid6String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid6);
                quoteData.Bid7String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid7);
                quoteData.Bid8String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid8);
                quoteData.Bid9String = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Bid9);
                // Change is not assigned in this method, so ChangeString formats whatever value
                // QuoteData holds for it at this point.
                quoteData.ChangeString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.Change);         //涨跌值字符串
                quoteData.ClosingPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.ClosingPrice);         //收盘字符串
                quoteData.HighPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.HighPrice);         //最高价字符串
                quoteData.LowerLimitPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.LowerLimitPrice); //跌停字符串
                quoteData.LowPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.LowPrice);         //最低价字符串
                quoteData.OpeningPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.OpeningPrice);         //开盘价字符串
                quoteData.ReferencePriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.ReferencePrice);         //昨收字符串
                quoteData.TradingPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.TradingPrice);         //最新价字符串
                quoteData.UpperLimitPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.UpperLimitPrice); //涨停字符串
                quoteData.YClosedPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.YClosedPrice);         //前收价字符串

                // BestAsk, BestBid and TickSize are not assigned here either. Their strings
                // reflect QuoteData's own values, not the "tsi" field read earlier.
                quoteData.BestAskString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.BestAsk);
                quoteData.BestBidString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.BestBid);
                quoteData.TickSizeString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.TickSize);
                quoteData.SettlementPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.SettlementPrice);

                // The mid price is scaled right before its string is built, keeping the same
                // price-before-string order.
                quoteData.MidPrice = fMidPrice == long.MinValue ? long.MinValue : (long)(fMidPrice * 10000000000L);
                quoteData.MidPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.MidPrice);

                // The amount is copied as the raw long from "a", with no scaling.
                quoteData.Amount = lAmount;

                // Both strings start as the raw numbers and are replaced by formatted local values
                // when conversion succeeds.
                string strTradeDate = quoteData.TradeDate.ToString();
                string strTradeTime = quoteData.FilledTime.ToString();


                // When both the date and the time are zero, both strings are set empty and no UTC
                // conversion is attempted.
                if (quoteData.TradeDate == 0 && quoteData.FilledTime == 0)
                {
                    strTradeDate = "";
                    strTradeTime = "";
                }
                else
                {
                    try
                    {
                        // Only a value of at least eight digits is split into yyyy/MM/dd. A
                        // shorter value is passed to DateTime.Parse as it is, and a failure there
                        // is caught below.
                        if (strTradeDate.Length >= 8)
                        {
                            strTradeDate = strTradeDate.Substring(0, 4) + "/" + strTradeDate.Substring(4, 2) + "/" + strTradeDate.Substring(6, 2);
                        }
                        // The time is split by powers of ten into hours, minutes and seconds. For
                        // example, 93015 gives 9, 30 and 15, formatted as "09:30:15".
                        strTradeTime = string.Format("{0:00}:{1:00}:{2:00}", quoteData.FilledTime / 10000 % 100, quoteData.FilledTime / 100 % 100, quoteData.FilledTime % 100);

                        // The combined text is parsed with the current culture, marked as UTC and
                        // converted to local time. The date is rendered as a culture short date
                        // and the time as a TimeOfDay string.
                        DateTime dtTradeDateTime = DateTime.SpecifyKind(DateTime.Parse(strTradeDate + " " + strTradeTime), DateTimeKind.Utc);
                        DateTime dtLocalTime = dtTradeDateTime.ToLocalTime();
                        strTradeDate = dtLocalTime.ToShortDateString();
                        strTradeTime = dtLocalTime.TimeOfDay.ToString();
                    }
                    catch (Exception ex)
                    {
                        // On failure only the time is blanked. The date keeps whatever text it had
                        // reached, and the raw TradeDate and FilledTime are logged with the error.
                        strTradeTime = "";
                        _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + "TradeDate=" + quoteData.TradeDate.ToString() + " FilledTime=" + quoteData.FilledTime.ToString());
                    }
                }
                // These two assignments run on every path: blank, converted, or partly converted
                // after an error.
                quoteData.TradeDateString = strTradeDate;
                quoteData.FilledTimeString = strTradeTime;

                // Volume receives the same raw "v" value as TradeVolume.
                quoteData.Volume = lTradeVolume;

                // The simulated price uses the 10^10 scale and is formatted immediately after.
                quoteData.SimPrice = fSimPrice == long.MinValue ? long.MinValue : (long)(fSimPrice * 10000000000L);
                quoteData.SimPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.SimPrice);

                // The simulated volume is copied as a raw long, so a long.MinValue value is kept.
                quoteData.SimVolume = lSimVolume;
                // The break reference price comes from key "cs" and follows the same
                // scale-then-format order.
                quoteData.BreakRefPrice = fBreakRefPrice == long.MinValue ? long.MinValue : (long)(fBreakRefPrice * 10000000000L);
                quoteData.BreakRefPriceString = TCoreConvertToDisplay(quoteData.Symbol, quoteData.BreakRefPrice);

                // The status string is chosen from the value: long.MinValue shows "-", and zero or
                // a negative value uses the "TradeStatus.0" resource. Any positive N looks up
                // "TradeStatus.N", passing N's own text as the second argument.
                quoteData.TradeStatus = lTradeStatus;
                if (quoteData.TradeStatus == long.MinValue)
                    quoteData.TradeStatusString = "-";
                else if (quoteData.TradeStatus <= 0)
                    quoteData.TradeStatusString = I4Framework.Func.GetResource("TradeStatus.0", "连续交易").ToString();
                else
                    quoteData.TradeStatusString = I4Framework.Func.GetResource("TradeStatus." + quoteData.TradeStatus.ToString(), quoteData.TradeStatus.ToString()).ToString();
                // Underlying is taken from the "u" string, not from the "us", "uf" or "usf" fields
                // read earlier.
                quoteData.Underlying = strUnderlying;

                // This return is reached only when every step above completed without an
                // exception.
                return quoteData;
            }
            catch (Exception ex)
            {
                _logManager.Error(this, ex);
            }
            // This is reached after any exception while reading or mapping the snapshot. Examples
            // are a missing "s" key, a symbol with fewer than three dot segments, or a price
            // overflow. It is logged, and callers get null and must check for it.
            return null;
        }
	}
}
