/*
 * Turns quote objects from the TCore quote API into the service's QuoteData and GreeksData.
 * Futures quotes are rebuilt into a new QuoteData on every call. Their raw values are copied,
 * extra values are read by numeric index, and display strings are built for prices, change,
 * percentage, date, time and trade status. Options quotes and Greeks are kept in _dctQuoteData and
 * _dctGreeksData, and each access to those caches takes a lock. The first sight of a key creates
 * an entry and fills it fully; later calls update that same object in place with only the names
 * strModified reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using I4Framework;

using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;

using TCoreAPI;

using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        #region 靜態工具方法

        /// <summary>
        /// Builds a new QuoteData for a futures quote on each call, with no caching, unlike the
        /// options path. Every assignment runs inside one try. If a step throws, the copy stops
        /// there, later fields keep their defaults, and the partly filled qd is still returned.
        /// </summary>
        protected QuoteData GetFuturesQuote(QuoteDataFuture quote, int symbolType)
        {
            QuoteData qd = new QuoteData(quote.Symbol, SymbolType.Futures);
            try
            {
                #region 一般欄位

                // Depth is copied as raw values: the top level plus nine further levels on each
                // side. Their display strings are built in the formatted block further down.
                qd.Ask = quote.Ask;
                qd.Ask1 = quote.Ask1;
                qd.Ask2 = quote.Ask2;
                qd.Ask3 = quote.Ask3;
                qd.Ask4 = quote.Ask4;
                qd.Ask5 = quote.Ask5;
                qd.Ask6 = quote.Ask6;
                qd.Ask7 = quote.Ask7;
                qd.Ask8 = quote.Ask8;
                qd.Ask9 = quote.Ask9;
                qd.AskSize = quote.AskSize;
                qd.AskVolume = quote.AskVolume;
                qd.AskVolume1 = quote.AskVolume1;
                qd.AskVolume2 = quote.AskVolume2;
                qd.AskVolume3 = quote.AskVolume3;
                qd.AskVolume4 = quote.AskVolume4;
                qd.AskVolume5 = quote.AskVolume5;
                qd.AskVolume6 = quote.AskVolume6;
                qd.AskVolume7 = quote.AskVolume7;
                qd.AskVolume8 = quote.AskVolume8;
                qd.AskVolume9 = quote.AskVolume9;
                qd.Bid = quote.Bid;
                qd.Bid1 = quote.Bid1;
                qd.Bid2 = quote.Bid2;
                qd.Bid3 = quote.Bid3;
                qd.Bid4 = quote.Bid4;
                qd.Bid5 = quote.Bid5;
                qd.Bid6 = quote.Bid6;
                qd.Bid7 = quote.Bid7;
                qd.Bid8 = quote.Bid8;
                qd.Bid9 = quote.Bid9;
                qd.BidSize = quote.BidSize;
                qd.BidVolume = quote.BidVolume;
                qd.BidVolume1 = quote.BidVolume1;
                qd.BidVolume2 = quote.BidVolume2;
                qd.BidVolume3 = quote.BidVolume3;
                qd.BidVolume4 = quote.BidVolume4;
                qd.BidVolume5 = quote.BidVolume5;
                qd.BidVolume6 = quote.BidVolume6;
                qd.BidVolume7 = quote.BidVolume7;
                qd.BidVolume8 = quote.BidVolume8;
                qd.BidVolume9 = quote.BidVolume9;

                // Symbols containing ".SP." take Change from index 020 of the quote rather than
                // from its Change property. Every other symbol uses the property.
                if (quote.Symbol.Contains(".SP."))
                {
                    qd.Change = quote.GetValueFromIndex(020);
                }
                else
                {
                    qd.Change = quote.Change;
                }

                qd.CloseTime = quote.CloseTime;
                qd.ClosingPrice = quote.ClosingPrice;
                qd.Exchange = quote.Exchange;
                qd.ExchangeName = quote.ExchangeName;
                qd.FilledTime = quote.FilledTime;
                qd.FlagOfBuySell = quote.FlagOfBuySell;
                qd.HighPrice = quote.HighPrice;
                qd.LowerLimitPrice = quote.LowerLimitPrice;
                qd.LowPrice = quote.LowPrice;
                qd.OpeningPrice = quote.OpeningPrice;
                qd.OpenTime = quote.OpenTime;
                qd.PreciseTime = quote.PreciseTime;
                qd.ReferencePrice = quote.ReferencePrice;
                qd.Security = quote.Security;
                qd.SecurityName = quote.SecurityName;
                qd.SecurityType = quote.SecurityType;
                qd.Symbol = quote.Symbol;
                qd.TotalAskCount = quote.TotalAskCount;
                qd.TotalAskVolume = quote.TotalAskVolume;
                qd.TotalBidCount = quote.TotalBidCount;
                qd.TotalBidVolume = quote.TotalBidVolume;
                qd.TradeDate = quote.TradeDate;

                // TradingDate is read from index 101 first and falls back to index 099 when 101
                // holds long.MinValue, which this code treats as "no value". If both are missing,
                // TradingDate is stored as 0.
                long lonTradingDate = quote.GetValueFromIndex(101);
                if (lonTradingDate == long.MinValue)
                {
                    lonTradingDate = quote.GetValueFromIndex(099);
                }
                // Convert.ToInt32 throws OverflowException for a value outside the int range. The
                // outer catch then ends the copy at this point, so none of the later fields are
                // set.
                qd.TradingDate = lonTradingDate == long.MinValue ? 0 : Convert.ToInt32(lonTradingDate);

                qd.TradeQuantity = quote.TradeQuantity;
                qd.TradeVolume = quote.TradeVolume;
                qd.TradingPrice = quote.TradingPrice;
                qd.UpperLimitPrice = quote.UpperLimitPrice;
                qd.YClosedPrice = quote.YClosedPrice;
                qd.YTradeVolume = quote.YTradeVolume;

                // An absent volume, marked by long.MinValue, becomes an empty string rather than
                // the text of the sentinel number.
                qd.TradeVolumeString = quote.TradeVolume == long.MinValue ? "" : Convert.ToString(quote.TradeVolume);
                qd.YTradeVolumeString = quote.YTradeVolume == long.MinValue ? "" : Convert.ToString(quote.YTradeVolume);

                #endregion

                #region 期貨特有欄位（非属性报价）

                qd.BeginDate = quote.BeginDate;

                qd.BestAsk = quote.BestAsk;
                qd.BestAskVolume = quote.BestAskVolume;
                qd.BestBid = quote.BestBid;
                qd.BestBidVolume = quote.BestBidVolume;
                qd.BuyCount = quote.BuyCount;
                qd.Deposit = quote.Deposit;
                qd.EndDate = quote.EndDate;
                qd.ExpiryDate = quote.ExpiryDate;
                qd.FirstDerivedAsk = quote.FirstDerivedAsk;
                qd.FirstDerivedAskVolume = quote.FirstDerivedAskVolume;
                qd.FirstDerivedBid = quote.FirstDerivedBid;
                qd.FirstDerivedBidVolume = quote.FirstDerivedBidVolume;
                qd.Month = quote.Month;
                qd.OpenInterest = quote.OpenInterest;
                qd.SellCount = quote.SellCount;
                qd.SettlementPrice = quote.SettlementPrice;


                // n starts at -1 and is passed to every ConvertToDisplay call below. Only symbols
                // starting with "TC.SP.Algo." replace it with a value derived from their tick
                // size.
                decimal n = decimal.MinusOne;
                if (quote.Symbol.StartsWith("TC.SP.Algo."))
                {
                    // For these symbols the tick size comes from index 200, and n is that value
                    // divided by 10^10. For example, 25000000 gives n = 0.0025; the decimal
                    // division keeps the fraction exact.
                    qd.TickSize = quote.GetValueFromIndex(200);
                    n = (decimal)qd.TickSize / 10000000000;
                }
                else
                {
                    qd.TickSize = quote.TickSize;
                }

                qd.YOpenInterest = quote.YOpenInterest;
                qd.YTradeDate = quote.YTradeDate;

                #endregion

                #region TC版格式化报价

                // Each price string comes from ConvertToDisplay with the symbol and the same n, so
                // all prices of one quote share one scaling. TickSizeString uses qd.TickSize, so
                // it follows whichever tick-size source was chosen above.
                qd.AskString = ConvertToDisplay(quote.Symbol, quote.Ask, n);
                qd.Ask1String = ConvertToDisplay(quote.Symbol, quote.Ask1, n);
                qd.Ask2String = ConvertToDisplay(quote.Symbol, quote.Ask2, n);
                qd.Ask3String = ConvertToDisplay(quote.Symbol, quote.Ask3, n);
                qd.Ask4String = ConvertToDisplay(quote.Symbol, quote.Ask4, n);
                qd.Ask5String = ConvertToDisplay(quote.Symbol, quote.Ask5, n);
                qd.Ask6String = ConvertToDisplay(quote.Symbol, quote.Ask6, n);
                qd.Ask7String = ConvertToDisplay(quote.Symbol, quote.Ask7, n);
                qd.Ask8String = ConvertToDisplay(quote.Symbol, quote.Ask8, n);
                qd.Ask9String = ConvertToDisplay(quote.Symbol, quote.Ask9, n);
                qd.BidString = ConvertToDisplay(quote.Symbol, quote.Bid, n);
                qd.Bid1String = ConvertToDisplay(quote.Symbol, quote.Bid1, n);
                qd.Bid2String = ConvertToDisplay(quote.Symbol, quote.Bid2, n);
                qd.Bid3String = ConvertToDisplay(quote.Symbol, quote.Bid3, n);
                qd.Bid4String = ConvertToDisplay(quote.Symbol, quote.Bid4, n);
                qd.Bid5String = ConvertToDisplay(quote.Symbol, quote.Bid5, n);
                qd.Bid6String = ConvertToDisplay(quote.Symbol, quote.Bid6, n);
                qd.Bid7String = ConvertToDisplay(quote.Symbol, quote.Bid7, n);
                qd.Bid8String = ConvertToDisplay(quote.Symbol, quote.Bid8, n);
                qd.Bid9String = ConvertToDisplay(quote.Symbol, quote.Bid9, n);
                qd.ChangeString = ConvertToDisplay(quote.Symbol, quote.Change, n);
                qd.ClosingPriceString = ConvertToDisplay(quote.Symbol, quote.ClosingPrice, n);
                qd.HighPriceString = ConvertToDisplay(quote.Symbol, quote.HighPrice, n);
                qd.LowerLimitPriceString = ConvertToDisplay(quote.Symbol, quote.LowerLimitPrice, n);
                qd.LowPriceString = ConvertToDisplay(quote.Symbol, quote.LowPrice, n);
                qd.OpeningPriceString = ConvertToDisplay(quote.Symbol, quote.OpeningPrice, n);
                qd.ReferencePriceString = ConvertToDisplay(quote.Symbol, quote.ReferencePrice, n);
                qd.TradingPriceString = ConvertToDisplay(quote.Symbol, quote.TradingPrice, n);
                qd.UpperLimitPriceString = ConvertToDisplay(quote.Symbol, quote.UpperLimitPrice, n);
                qd.YClosedPriceString = ConvertToDisplay(quote.Symbol, quote.YClosedPrice, n);
                qd.BestAskString = ConvertToDisplay(quote.Symbol, quote.BestAsk, n);
                qd.BestBidString = ConvertToDisplay(quote.Symbol, quote.BestBid, n);
                qd.TickSizeString = ConvertToDisplay(quote.Symbol, qd.TickSize, n);
                qd.SettlementPriceString = ConvertToDisplay(quote.Symbol, quote.SettlementPrice, n);

                // The mid price and the amount are read by index rather than by property. The mid
                // price is formatted like the other prices, with the same n.
                qd.MidPrice = quote.GetValueFromIndex(1001);
                qd.MidPriceString = ConvertToDisplay(quote.Symbol, qd.MidPrice, n);

                qd.Amount = quote.GetValueFromIndex(07);

                // Builds the arrow text that ChangeString finally holds. A negative change shows
                // "▼" with the display of its absolute value, a positive one shows "▲" with its
                // display, and zero gives "". The MinValue guard also keeps Math.Abs from being
                // reached with long.MinValue, on which it throws.
                string strChange = "";
                if (quote.Change != long.MinValue)
                {
                    // Each Replace removes a "0 " that directly follows the arrow in the displayed
                    // text.
                    strChange = quote.Change < 0 ? String.Format("▼{0}", TCoreAPI.Util.ConvertToDisplay(
                        quote.Symbol, Math.Abs(quote.Change))).Replace("▼0 ", "▼") : (quote.Change > 0 ? String.Format(
                        "▲{0}", TCoreAPI.Util.ConvertToDisplay(quote.Symbol, quote.Change)).Replace(
                        "▲0 ", "▲") : "");
                }

                // The percentage stays "0.00%" when either value is missing. It becomes "-" when
                // the reference price is zero, so nothing is divided by zero. Otherwise it is
                // Change / ReferencePrice × 100 to two decimals; for example, Change 150 and
                // ReferencePrice 10000 give "1.50%".
                string strChangePercent = "0.00%";
                if (quote.Change != long.MinValue && quote.ReferencePrice != long.MinValue)
                {
                    if (quote.ReferencePrice == 0)
                    {
                        strChangePercent = "-";
                    }
                    else
                    {
                        strChangePercent = String.Format("{0:0.00}%", (double)quote.Change / (double)quote.ReferencePrice * 100);
                    }
                }

                // The final ChangeString is the arrow text built above, and ChangePercentString is
                // the percentage.
                qd.ChangeString = strChange;
                qd.ChangePercentString = strChangePercent;

                string strTradeDate = quote.TradeDate.ToString();
                string strFilledTime = quote.FilledTime.ToString();

                // Date and time are blanked only when TradeDate and FilledTime are both 0. Any
                // other pair goes through parsing and conversion to local time.
                if (quote.TradeDate == 0 && quote.FilledTime == 0)
                {
                    strTradeDate = "";
                    strFilledTime = "";
                }
                else
                {
                    try
                    {
                        // A value of eight or more digits is read as yyyyMMdd and cut into
                        // "yyyy/MM/dd". A shorter value is passed to DateTime.Parse unchanged.
                        if (strTradeDate.Length >= 8)
                        {
                            strTradeDate = strTradeDate.Substring(0, 4) + "/" + strTradeDate.Substring(4, 2) + "/" + strTradeDate.Substring(6, 2);
                        }

                        // FilledTime is read as hhmmss, and % 100 keeps each part to two digits.
                        // For example, 93015 gives hour 9, minute 30 and second 15, which prints
                        // as "09:30:15".
                        strFilledTime = String.Format("{0:00}:{1:00}:{2:00}",
                            (quote.FilledTime / 10000) % 100,
                            (quote.FilledTime / 100) % 100,
                            (quote.FilledTime) % 100);

                        // The combined text is parsed, marked as UTC and converted to the
                        // machine's local time zone, so the shown date can shift by a day near
                        // midnight. The short date is rendered in the current culture's format.
                        DateTime dateTime = DateTime.SpecifyKind(DateTime.Parse(strTradeDate + " " + strFilledTime), DateTimeKind.Utc);
                        DateTime localTime = dateTime.ToLocalTime();
                        strTradeDate = localTime.ToShortDateString();
                        strFilledTime = localTime.TimeOfDay.ToString();
                    }
                    catch (Exception ex)
                    {
                        // On a parse failure only the time is blanked, and the error goes to
                        // _logManager. The date keeps whatever text it had, raw or slashed.
                        strFilledTime = "";
                        _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }

                qd.TradeDateString = strTradeDate;
                qd.FilledTimeString = strFilledTime;
                #endregion

                #region 模擬合約

                // Simulated-contract values are raw index reads. Only SimPrice gets a display
                // string, and it uses the same n as the other prices.
                qd.Volume = quote.GetValueFromIndex(07);
                qd.SimPrice = quote.GetValueFromIndex(122);
                qd.SimPriceString = ConvertToDisplay(quote.Symbol, qd.SimPrice, n);
                qd.SimVolume = quote.GetValueFromIndex(123);
                qd.SimChange = quote.GetValueFromIndex(124);

                #endregion

                #region Level 2 市場委託五檔

                // Level 2 asks come from indexes 290–299 and bids from 280–289, top level first.
                // No display strings are built for them.
                qd.Level2Ask = quote.GetValueFromIndex(290);
                qd.Level2Ask1 = quote.GetValueFromIndex(291);
                qd.Level2Ask2 = quote.GetValueFromIndex(292);
                qd.Level2Ask3 = quote.GetValueFromIndex(293);
                qd.Level2Ask4 = quote.GetValueFromIndex(294);
                qd.Level2Ask5 = quote.GetValueFromIndex(295);
                qd.Level2Ask6 = quote.GetValueFromIndex(296);
                qd.Level2Ask7 = quote.GetValueFromIndex(297);
                qd.Level2Ask8 = quote.GetValueFromIndex(298);
                qd.Level2Ask9 = quote.GetValueFromIndex(299);
                qd.Level2Bid = quote.GetValueFromIndex(280);
                qd.Level2Bid1 = quote.GetValueFromIndex(281);
                qd.Level2Bid2 = quote.GetValueFromIndex(282);
                qd.Level2Bid3 = quote.GetValueFromIndex(283);
                qd.Level2Bid4 = quote.GetValueFromIndex(284);
                qd.Level2Bid5 = quote.GetValueFromIndex(285);
                qd.Level2Bid6 = quote.GetValueFromIndex(286);
                qd.Level2Bid7 = quote.GetValueFromIndex(287);
                qd.Level2Bid8 = quote.GetValueFromIndex(288);
                qd.Level2Bid9 = quote.GetValueFromIndex(289);

                #endregion

                #region 参考价及交易状态

                qd.BreakRefPrice = quote.GetValueFromIndex(145);//SimilarQuote,BreakRefPrice 參考價
                // BreakRefPrice is formatted with TCoreConvertToDisplay, which takes no n, unlike
                // the prices above.
                qd.BreakRefPriceString = TCoreConvertToDisplay(quote.Symbol, qd.BreakRefPrice);
                qd.TradeStatus = quote.GetValueFromIndex(121);//SimilarQuote,TradeStatus。
                // A missing status shows "-", and zero or a negative value uses resource
                // "TradeStatus.0". A positive N looks up "TradeStatus.N" and passes N's own text
                // as the second argument; for example, 3 looks up "TradeStatus.3" with "3".
                if (qd.TradeStatus == long.MinValue)
                {
                    qd.TradeStatusString = "-";
                }
                else if (qd.TradeStatus <= 0)
                {
                    qd.TradeStatusString = I4Framework.Func.GetResource("TradeStatus.0", "连续交易").ToString();
                }
                else
                {
                    qd.TradeStatusString = I4Framework.Func.GetResource("TradeStatus." + qd.TradeStatus.ToString(), qd.TradeStatus.ToString()).ToString();
                }

                #endregion

                #region 專用型組合(0.0.4.230)
                // The Greeks fields are filled only when index 500 reads exactly 1. Otherwise they
                // keep the values a new QuoteData starts with.
                if (quote.GetValueFromIndex(500) == 1)
                {
                    #region Delta/Gamma/Theta/Vega/Rho
                    //複用選擇權欄位編號
                    qd.SP_Delta = quote.GetValueFromIndex(501);
                    qd.SP_Gamma = quote.GetValueFromIndex(502);
                    qd.SP_Theta = quote.GetValueFromIndex(503);
                    qd.SP_Vega = quote.GetValueFromIndex(504);
                    qd.SP_Rho = quote.GetValueFromIndex(505);
                    qd.SP_Charm = quote.GetValueFromIndex(506);
                    qd.SP_Vanna = quote.GetValueFromIndex(507);
                    qd.SP_Vomma = quote.GetValueFromIndex(508);
                    qd.SP_Zomma = quote.GetValueFromIndex(510);
                    qd.SP_Speed = quote.GetValueFromIndex(509);

                    // Delta is formatted with first argument 2 and every other Greek with 3.
                    // Gamma, Theta, Vega and Rho each have their own frac_ field, while Charm,
                    // Vanna, Vomma, Speed and Zomma reuse frac_Delta.
                    qd.SP_DeltaString = GreeksConvertToDisplay(2, qd.SP_Delta, frac_Delta);
                    qd.SP_GammaString = GreeksConvertToDisplay(3, qd.SP_Gamma, frac_Gamma);
                    qd.SP_ThetaString = GreeksConvertToDisplay(3, qd.SP_Theta, frac_Theta);
                    qd.SP_VegaString = GreeksConvertToDisplay(3, qd.SP_Vega, frac_Vega);
                    qd.SP_RhoString = GreeksConvertToDisplay(3, qd.SP_Rho, frac_Rho);
                    qd.SP_CharmString = GreeksConvertToDisplay(3, qd.SP_Charm, frac_Delta);
                    qd.SP_VannaString = GreeksConvertToDisplay(3, qd.SP_Vanna, frac_Delta);
                    qd.SP_VommaString = GreeksConvertToDisplay(3, qd.SP_Vomma, frac_Delta);
                    qd.SP_SpeedString = GreeksConvertToDisplay(3, qd.SP_Speed, frac_Delta);
                    qd.SP_ZommaString = GreeksConvertToDisplay(3, qd.SP_Zomma, frac_Delta);

                    #endregion

                    #region $-Delta/Gamma/Theta/Vega/Rho
                    // The dollar Greeks come from indexes 511–520. All of them are formatted by
                    // ConvertToDollarGreeksString, which takes no symbol.
                    qd.SP_DDelta = quote.GetValueFromIndex(511);
                    qd.SP_DGamma = quote.GetValueFromIndex(512);
                    qd.SP_DTheta = quote.GetValueFromIndex(513);
                    qd.SP_DVega = quote.GetValueFromIndex(514);
                    qd.SP_DRho = quote.GetValueFromIndex(515);
                    qd.SP_DCharm = quote.GetValueFromIndex(516);
                    qd.SP_DVanna = quote.GetValueFromIndex(517);
                    qd.SP_DVomma = quote.GetValueFromIndex(518);
                    qd.SP_DSpeed = quote.GetValueFromIndex(519);
                    qd.SP_DZomma = quote.GetValueFromIndex(520);

                    qd.SP_DDeltaString = ConvertToDollarGreeksString(qd.SP_DDelta);
                    qd.SP_DGammaString = ConvertToDollarGreeksString(qd.SP_DGamma);
                    qd.SP_DThetaString = ConvertToDollarGreeksString(qd.SP_DTheta);
                    qd.SP_DVegaString = ConvertToDollarGreeksString(qd.SP_DVega);
                    qd.SP_DRhoString = ConvertToDollarGreeksString(qd.SP_DRho);
                    qd.SP_DCharmString = ConvertToDollarGreeksString(qd.SP_DCharm);
                    qd.SP_DVannaString = ConvertToDollarGreeksString(qd.SP_DVanna);
                    qd.SP_DVommaString = ConvertToDollarGreeksString(qd.SP_DVomma);
                    qd.SP_DSpeedString = ConvertToDollarGreeksString(qd.SP_DSpeed);
                    qd.SP_DZommaString = ConvertToDollarGreeksString(qd.SP_DZomma);
                    #endregion

                    #region 1% DDelta/DGamma
                    // The 1% dollar delta and gamma use indexes 521 and 522, with the same dollar
                    // formatting.
                    qd.SP_1PctDDelta = quote.GetValueFromIndex(521);
                    qd.SP_1PctDGamma = quote.GetValueFromIndex(522);

                    qd.SP_1PctDDeltaString = ConvertToDollarGreeksString(qd.SP_1PctDDelta);
                    qd.SP_1PctDGammaString = ConvertToDollarGreeksString(qd.SP_1PctDGamma);
                    #endregion
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Failures here go to Trace only, not to _logManager. Execution then falls through
                // to return the partly filled qd.
                Trace.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace);
            }

            return qd;
        }

        /// <summary>
        /// Returns the cached QuoteData for an options symbol and creates it on first sight. Every
        /// call for a symbol hands out the same object, so callers holding it see later in-place
        /// updates. FilledTime and the date and time strings are recomputed on every call, whatever
        /// strModified lists.
        /// </summary>
        protected QuoteData GetOptionsQuote(QuoteDataOption quote, string strModified)
        {
            QuoteData qd = null;

            bool blnContainsSymbol = false;

            lock (_dctQuoteData)
            {
                blnContainsSymbol = _dctQuoteData.ContainsKey(quote.Symbol);
            }

            // A known symbol is refreshed only in the fields that strModified names, through
            // UpdateOptionQuote.
            if (blnContainsSymbol)
            {
                lock (_dctQuoteData)
                {
                    qd = _dctQuoteData[quote.Symbol];
                }

                UpdateOptionQuote(quote, qd, strModified);
            }
            else
            {
                // Descriptive fields such as exchange, month, call/put, underlying and HOT are
                // copied only here, when the entry is created; later calls do not refresh them.
                qd = new QuoteData(quote.Symbol, SymbolType.Options);

                qd.Exchange = quote.Exchange;
                qd.ExchangeName = quote.ExchangeName;
                qd.Month = quote.Month;
                qd.Security = quote.Security;
                qd.SecurityName = quote.SecurityName;
                qd.CallPut = quote.CallPut;
                qd.Underlying = quote.Underlying;
                qd.Future = quote.Future;
                qd.OptionStyle = quote.OptionStyle;
                qd.TradeSymbol = quote.TradeSymbol;
                qd.SetPRIADJ = quote.SetPRIADJ;
                qd.HOT = quote.GetStringItem("HOT");

                // The new entry goes into the cache before its price fields are filled.
                lock (_dctQuoteData)
                {
                    _dctQuoteData[quote.Symbol] = qd;
                }

                // bUpdAll true makes UpdateOptionQuote use its full name list, so the empty
                // strModified is never parsed.
                UpdateOptionQuote(quote, qd, "", true);
            }

            // FilledTime is copied on every call, outside the strModified path.
            qd.FilledTime = quote.FilledTime;

            #region 成交日期及時間

            // The date and time are handled as in GetFuturesQuote. They are blank when both values
            // are 0, otherwise parsed as UTC and shown in local time, and on failure only the time
            // is blanked.
            string strTradeDate = quote.TradeDate.ToString();
            string strFilledTime = quote.FilledTime.ToString();

            if (quote.TradeDate == 0 && quote.FilledTime == 0)
            {
                strTradeDate = "";
                strFilledTime = "";
            }
            else
            {
                try
                {
                    if (strTradeDate.Length >= 8)
                    {
                        strTradeDate = strTradeDate.Substring(0, 4) + "/" + strTradeDate.Substring(4, 2) + "/" + strTradeDate.Substring(6, 2);
                    }

                    strFilledTime = string.Format("{0:00}:{1:00}:{2:00}",
                        (quote.FilledTime / 10000) % 100,
                        (quote.FilledTime / 100) % 100,
                        (quote.FilledTime) % 100);

                    DateTime dateTime = DateTime.SpecifyKind(DateTime.Parse(strTradeDate + " " + strFilledTime), DateTimeKind.Utc);
                    DateTime localTime = dateTime.ToLocalTime();
                    strTradeDate = localTime.ToShortDateString();
                    strFilledTime = localTime.TimeOfDay.ToString();
                }
                catch (Exception ex)
                {
                    strFilledTime = "";
                    _logManager.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }

            qd.TradeDateString = strTradeDate;
            qd.FilledTimeString = strFilledTime;

            #endregion

            return qd;
        }

        /// <summary>
        /// Greeks are cached per "symbol,greeksType" in _dctGreeksData, the key DequeueSubUnsub
        /// removes on unsubscribe, and the same GreeksData is updated in place: a new entry with
        /// every field, a cached one with the names strModified lists.
        /// </summary>
        protected GreeksData GetGreeksQuote(OptionGreeks quote, string strModified)
        {
            GreeksData gd = null;
            // A symbol "S" with GreeksType 1 gives the key "S,1", so each Greeks type of one
            // symbol has its own entry.
            string key = quote.Symbol + "," + quote.GreeksType;

            bool blnContainsKey = false;

            lock (_dctGreeksData)
            {
                // TryGetValue sets gd only when the key exists. Otherwise gd stays null and a new
                // object is made below.
                blnContainsKey = _dctGreeksData.TryGetValue(key, out gd);
            }

            if (blnContainsKey)
            {
                // The cached object is updated after the lock is released, with only the names
                // that strModified reports.
                UpdateGreeksQuote(quote, gd, strModified, false);
            }
            else
            {
                gd = new GreeksData(quote.Symbol);
                gd.GreeksType = quote.GreeksType;

                lock (_dctGreeksData)
                {
                    // The new entry is stored before UpdateGreeksQuote fills every field with
                    // bUpdAll true.
                    _dctGreeksData[key] = gd;
                }

                UpdateGreeksQuote(quote, gd, "", true);
            }

            return gd;
        }

        /// <summary>
        /// Copies the option quote's price, volume and depth fields, with the display text of each
        /// price, into the cached QuoteData: every field when bUpdAll is true, otherwise only the
        /// names that strModified marks with the "T" prefix ("T:Name;"), as in UpdateGreeksQuote.
        /// </summary>
        protected void UpdateOptionQuote(QuoteDataOption quote, QuoteData qd, string strModified, bool bUpdAll = false)
        {
            List<string> modifiedList = null;
            if (bUpdAll == true)
            {
                // This list names every case in the switch below, so a first fill sets every
                // price, volume and count field. A new case must also be added here to be filled
                // on creation.
                modifiedList = new List<string>() {
                        "Ask", "Ask1", "Ask2", "Ask3", "Ask4", "Ask5", "Ask6", "Ask7", "Ask8", "Ask9", "Bid", "Bid1",
                        "Bid2", "Bid3", "Bid4", "Bid5", "Bid6", "Bid7", "Bid8", "Bid9", "BestAsk", "BestBid",
                        "TradingPrice", "OpeningPrice", "HighPrice", "LowPrice", "ClosingPrice", "ReferencePrice",
                        "YClosedPrice", "UpperLimitPrice", "LowerLimitPrice", "SettlementPrice", "Change", "AskSize",
                        "AskVolume", "AskVolume1", "AskVolume2", "AskVolume3", "AskVolume4", "AskVolume5",
                        "AskVolume6", "AskVolume7", "AskVolume8", "AskVolume9", "BidSize", "BidVolume", "BidVolume1",
                        "BidVolume2", "BidVolume3", "BidVolume4", "BidVolume5", "BidVolume6", "BidVolume7",
                        "BidVolume8", "BidVolume9", "BestAskVolume", "BestBidVolume", "TradeQuantity", "TradeVolume",
                        "YTradeVolume", "TotalAskCount", "TotalAskVolume", "TotalBidCount", "TotalBidVolume",
                        "OpenInterest", "YOpenInterest"
                    };
            }
            else
            {
                // For partial updates the names come from strModified through GetModifiedNames. A
                // name that matches no case is ignored by the switch.
                modifiedList = GetModifiedNames(strModified);
            }

            // Names are applied in list order. A repeated name copies the same value again and
            // changes nothing further.
            for (int j = 0; j < modifiedList.Count; j++)
            {
                switch (modifiedList[j])
                {
                    case "Ask":
                        qd.Ask = quote.Ask;
                        // Option prices are formatted with TCoreConvertToDisplay, with no n as in
                        // the futures path. Each display string is refreshed together with its raw
                        // value, so the two never drift apart.
                        qd.AskString = TCoreConvertToDisplay(quote.Symbol, qd.Ask);
                        break;

                    case "Ask1":
                        qd.Ask1 = quote.Ask1;
                        qd.Ask1String = TCoreConvertToDisplay(quote.Symbol, qd.Ask1);
                        break;

                    case "Ask2":
                        qd.Ask2 = quote.Ask2;
                        qd.Ask2String = TCoreConvertToDisplay(quote.Symbol, qd.Ask2);
                        break;

                    case "Ask3":
                        qd.Ask3 = quote.Ask3;
                        qd.Ask3String = TCoreConvertToDisplay(quote.Symbol, qd.Ask3);
                        break;

                    case "Ask4":
                        qd.Ask4 = quote.Ask4;
                        qd.Ask4String = TCoreConvertToDisplay(quote.Symbol, qd.Ask4);
                        break;

                    case "Ask5":
                        qd.Ask5 = quote.Ask5;
                        qd.Ask5String = TCoreConvertToDisplay(quote.Symbol, qd.Ask5);
                        break;

                    case "Ask6":
                        qd.Ask6 = quote.Ask6;
                        qd.Ask6String = TCoreConvertToDisplay(quote.Symbol, qd.Ask6);
                        break;

                    case "Ask7":
                        qd.Ask7 = quote.Ask7;
                        qd.Ask7String = TCoreConvertToDisplay(quote.Symbol, qd.Ask7);
                        break;

                    case "Ask8":
                        qd.Ask8 = quote.Ask8;
                        qd.Ask8String = TCoreConvertToDisplay(quote.Symbol, qd.Ask8);
                        break;

                    case "Ask9":
                        qd.Ask9 = quote.Ask9;
                        qd.Ask9String = TCoreConvertToDisplay(quote.Symbol, qd.Ask9);
                        break;

                    case "Bid":
                        qd.Bid = quote.Bid;
                        qd.BidString = TCoreConvertToDisplay(quote.Symbol, qd.Bid);
                        break;

                    case "Bid1":
                        qd.Bid1 = quote.Bid1;
                        qd.Bid1String = TCoreConvertToDisplay(quote.Symbol, qd.Bid1);
                        break;

                    case "Bid2":
                        qd.Bid2 = quote.Bid2;
                        qd.Bid2String = TCoreConvertToDisplay(quote.Symbol, qd.Bid2);
                        break;

                    case "Bid3":
                        qd.Bid3 = quote.Bid3;
                        qd.Bid3String = TCoreConvertToDisplay(quote.Symbol, qd.Bid3);
                        break;

                    case "Bid4":
                        qd.Bid4 = quote.Bid4;
                        qd.Bid4String = TCoreConvertToDisplay(quote.Symbol, qd.Bid4);
                        break;

                    case "Bid5":
                        qd.Bid5 = quote.Bid5;
                        qd.Bid5String = TCoreConvertToDisplay(quote.Symbol, qd.Bid5);
                        break;

                    case "Bid6":
                        qd.Bid6 = quote.Bid6;
                        qd.Bid6String = TCoreConvertToDisplay(quote.Symbol, qd.Bid6);
                        break;

                    case "Bid7":
                        qd.Bid7 = quote.Bid7;
                        qd.Bid7String = TCoreConvertToDisplay(quote.Symbol, qd.Bid7);
                        break;

                    case "Bid8":
                        qd.Bid8 = quote.Bid8;
                        qd.Bid8String = TCoreConvertToDisplay(quote.Symbol, qd.Bid8);
                        break;

                    case "Bid9":
                        qd.Bid9 = quote.Bid9;
                        qd.Bid9String = TCoreConvertToDisplay(quote.Symbol, qd.Bid9);
                        break;

                    case "BestAsk":
                        qd.BestAsk = quote.BestAsk;
                        qd.BestAskString = TCoreConvertToDisplay(quote.Symbol, qd.BestAsk);
                        break;

                    case "BestBid":
                        qd.BestBid = quote.BestBid;
                        qd.BestBidString = TCoreConvertToDisplay(quote.Symbol, qd.BestBid);
                        break;

                    case "TradingPrice":
                        qd.TradingPrice = quote.TradingPrice;
                        qd.TradingPriceString = TCoreConvertToDisplay(quote.Symbol, qd.TradingPrice);
                        break;

                    case "OpeningPrice":
                        qd.OpeningPrice = quote.OpeningPrice;
                        qd.OpeningPriceString = TCoreConvertToDisplay(quote.Symbol, qd.OpeningPrice);
                        break;

                    case "HighPrice":
                        qd.HighPrice = quote.HighPrice;
                        qd.HighPriceString = TCoreConvertToDisplay(quote.Symbol, qd.HighPrice);
                        break;

                    case "LowPrice":
                        qd.LowPrice = quote.LowPrice;
                        qd.LowPriceString = TCoreConvertToDisplay(quote.Symbol, qd.LowPrice);
                        break;

                    case "ClosingPrice":
                        qd.ClosingPrice = quote.ClosingPrice;
                        qd.ClosingPriceString = TCoreConvertToDisplay(quote.Symbol, qd.ClosingPrice);
                        break;

                    case "ReferencePrice":
                        qd.ReferencePrice = quote.ReferencePrice;
                        qd.ReferencePriceString = TCoreConvertToDisplay(quote.Symbol, qd.ReferencePrice);
                        break;

                    case "YClosedPrice":
                        qd.YClosedPrice = quote.YClosedPrice;
                        qd.YClosedPriceString = TCoreConvertToDisplay(quote.Symbol, qd.YClosedPrice);
                        break;

                    case "UpperLimitPrice":
                        qd.UpperLimitPrice = quote.UpperLimitPrice;
                        qd.UpperLimitPriceString = TCoreConvertToDisplay(quote.Symbol, qd.UpperLimitPrice);
                        break;

                    case "LowerLimitPrice":
                        qd.LowerLimitPrice = quote.LowerLimitPrice;
                        qd.LowerLimitPriceString = TCoreConvertToDisplay(quote.Symbol, qd.LowerLimitPrice);
                        break;

                    case "SettlementPrice":
                        qd.SettlementPrice = quote.SettlementPrice;
                        qd.SettlementPriceString = TCoreConvertToDisplay(quote.Symbol, qd.SettlementPrice);
                        break;

                    case "Change":
                        // ChangeString here is the plain formatted change, not the arrow text the
                        // futures path builds, and no percentage string is set.
                        qd.Change = quote.Change;
                        qd.ChangeString = TCoreConvertToDisplay(quote.Symbol, qd.Change);
                        break;

                    case "AskSize":
                        // Size, volume, count and open-interest fields carry no display string,
                        // apart from TradeVolume and YTradeVolume.
                        qd.AskSize = quote.AskSize;
                        break;

                    case "AskVolume":
                        qd.AskVolume = quote.AskVolume;
                        break;

                    case "AskVolume1":
                        qd.AskVolume1 = quote.AskVolume1;
                        break;

                    case "AskVolume2":
                        qd.AskVolume2 = quote.AskVolume2;
                        break;

                    case "AskVolume3":
                        qd.AskVolume3 = quote.AskVolume3;
                        break;

                    case "AskVolume4":
                        qd.AskVolume4 = quote.AskVolume4;
                        break;

                    case "AskVolume5":
                        qd.AskVolume5 = quote.AskVolume5;
                        break;

                    case "AskVolume6":
                        qd.AskVolume6 = quote.AskVolume6;
                        break;

                    case "AskVolume7":
                        qd.AskVolume7 = quote.AskVolume7;
                        break;

                    case "AskVolume8":
                        qd.AskVolume8 = quote.AskVolume8;
                        break;

                    case "AskVolume9":
                        qd.AskVolume9 = quote.AskVolume9;
                        break;

                    case "BidSize":
                        qd.BidSize = quote.BidSize;
                        break;

                    case "BidVolume":
                        qd.BidVolume = quote.BidVolume;
                        break;

                    case "BidVolume1":
                        qd.BidVolume1 = quote.BidVolume1;
                        break;

                    case "BidVolume2":
                        qd.BidVolume2 = quote.BidVolume2;
                        break;

                    case "BidVolume3":
                        qd.BidVolume3 = quote.BidVolume3;
                        break;

                    case "BidVolume4":
                        qd.BidVolume4 = quote.BidVolume4;
                        break;

                    case "BidVolume5":
                        qd.BidVolume5 = quote.BidVolume5;
                        break;

                    case "BidVolume6":
                        qd.BidVolume6 = quote.BidVolume6;
                        break;

                    case "BidVolume7":
                        qd.BidVolume7 = quote.BidVolume7;
                        break;

                    case "BidVolume8":
                        qd.BidVolume8 = quote.BidVolume8;
                        break;

                    case "BidVolume9":
                        qd.BidVolume9 = quote.BidVolume9;
                        break;

                    case "BestAskVolume":
                        qd.BestAskVolume = quote.BestAskVolume;
                        break;

                    case "BestBidVolume":
                        qd.BestBidVolume = quote.BestBidVolume;
                        break;

                    case "TradeQuantity":
                        qd.TradeQuantity = quote.TradeQuantity;
                        break;

                    case "TradeVolume":
                        qd.TradeVolume = quote.TradeVolume;
                        // As in the futures path, long.MinValue gives an empty string instead of
                        // the number.
                        qd.TradeVolumeString = qd.TradeVolume == long.MinValue ? "" : Convert.ToString(qd.TradeVolume);
                        break;

                    case "YTradeVolume":
                        qd.YTradeVolume = quote.YTradeVolume;
                        qd.YTradeVolumeString = qd.YTradeVolume == long.MinValue ? "" : Convert.ToString(qd.YTradeVolume);
                        break;

                    case "TotalAskCount":
                        qd.TotalAskCount = quote.TotalAskCount;
                        break;

                    case "TotalAskVolume":
                        qd.TotalAskVolume = quote.TotalAskVolume;
                        break;

                    case "TotalBidCount":
                        qd.TotalBidCount = quote.TotalBidCount;
                        break;

                    case "TotalBidVolume":
                        qd.TotalBidVolume = quote.TotalBidVolume;
                        break;

                    case "OpenInterest":
                        qd.OpenInterest = quote.OpenInterest;
                        break;

                    case "YOpenInterest":
                        qd.YOpenInterest = quote.YOpenInterest;
                        break;
                }
            }
        }
        #endregion
    }


}
