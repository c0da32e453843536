/*
 * Checks the service's live feeds through the shared fixture. Quotes and Greeks arrive through
 * events with their display strings and derived values. Records that arrive while an earlier
 * delivery is still running are coalesced into one delivery of the same, updated object. An
 * unsubscribe drops the cached object, so a new subscription gets a fresh one. User-defined data
 * and per-leg, per-day snapshots are covered too, including a repeated snapshot request answered
 * from the cache. Handlers are detached and symbols unsubscribed in finally blocks because the
 * fixture's service outlives each test.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Puzzle.Host;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces.Services;
using TCQuoteWrapperAPILib;
using Xunit;
using static TCoreQuoteService.Tests.ServiceFixture;

namespace TCoreQuoteService.Tests
{
    /// <summary>
    /// Shares the service, the host's request log and the global settings with the other "service"
    /// tests, which do not run in parallel with this class.
    /// </summary>
    [Collection("service")]
    public class LiveTests
    {
        private readonly ServiceFixture fixture;
        private readonly TCoreQuoteService service;

        public LiveTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Service;
        }

        [Fact]
        public void Quotes_OfStocksFuturesAndOptionsArriveWithTheirDisplayStrings()
        {
            ConcurrentDictionary<string, QuoteData> quotes = new ConcurrentDictionary<string, QuoteData>();
            string[] symbols = { Stock, Future, Put, "TC.SP.Algo.FITX" };
            // TryAdd keeps only the first quote per symbol, so later updates cannot change what is
            // asserted.
            Action<string, QuoteData> onQuote = (symbol, quote) => quotes.TryAdd(symbol, quote);
            service.OnQuoteData += onQuote;
            try
            {
                foreach (string symbol in symbols)
                {
                    service.SubSymbol(symbol);
                }
                // The subscriptions are left only after all four symbols have delivered a quote.
                Eventually(() => symbols.All(quotes.ContainsKey));
            }
            finally
            {
                service.OnQuoteData -= onQuote;
                foreach (string symbol in symbols)
                {
                    service.UnSubSymbol(symbol);
                }
            }
            QuoteData stock = quotes[Stock];
            // Change and percent are taken against the previous close: 1050.5 is 5.5 above 1045,
            // and 5.5 / 1045 gives 0.53%.
            Assert.Equal((SymbolType.Stock, "1050.5", "1050.0", "▲5.5", "0.53%"),
                (stock.SymbolType, stock.TradingPriceString, stock.BidString, stock.ChangeString, stock.ChangePercentString));
            QuoteData future = quotes[Future];
            Assert.Equal((SymbolType.Futures, "23015", "▼35", "-0.15%", 20250102, 95012L),
                (future.SymbolType, future.TradingPriceString, future.ChangeString, future.ChangePercentString, future.TradingDate, future.Amount));
            QuoteData option = quotes[Put];
            // An option quote also carries its month text, its call/put letter and its open
            // interest.
            Assert.Equal((SymbolType.Option, "120.0", "119.5", "202501", "P", 9000),
                (option.SymbolType, option.TradingPriceString, option.BidString, option.HOT, option.CallPut, option.OpenInterest));
            // An algo spread shows its prices in the decimals of its own tick size, 0.25.
            Assert.Equal(("35.50", "0.25"), (quotes[symbols[3]].TradingPriceString, quotes[symbols[3]].TickSizeString));
        }

        [Fact]
        public void Quotes_ArrivingWhileOneIsPending_AreCoalescedAndTheOptionKeepsItsLatestFields()
        {
            const string stockWithUpdates = "TC.S.TSE.2317";
            BlockingCollection<string> stock = new BlockingCollection<string>();
            ConcurrentQueue<QuoteData> option = new ConcurrentQueue<QuoteData>();
            int stockQuotes = 0;
            Action<string, QuoteData> onQuote = (symbol, quote) =>
            {
                // The two symbols' quotes go to separate collections so that each feed can be
                // checked on its own.
                if (symbol == Call)
                {
                    option.Enqueue(quote);
                }
                else if (symbol == stockWithUpdates)
                {
                    stock.Add(quote.TradingPriceString);
                    // The first quote holds the update worker while the later records of both
                    // feeds arrive.
                    if (Interlocked.Increment(ref stockQuotes) == 1)
                    {
                        Thread.Sleep(600);
                    }
                }
            };
            service.OnQuoteData += onQuote;
            try
            {
                service.SubSymbol(stockWithUpdates);
                service.SubSymbol(Call);
                // Exactly two stock deliveries arrive: the held first one, and a single delivery
                // for everything that came in meanwhile, carrying the latest price 151.0.
                Assert.Equal("150.5", Take(stock));
                Assert.Equal("151.0", Take(stock));
                // The extra wait shows that no third stock delivery follows.
                Thread.Sleep(500);
                Assert.Empty(stock);
                QuoteData last = option.Last();
                Assert.Equal(("187.0", "186.5", "186.0"), (last.TradingPriceString, last.BidString, last.AskString));
                // Every option delivery is the same QuoteData instance, updated in place, so the
                // queue holds only the final object with its last prices.
                Assert.All(option, quote => Assert.Same(last, quote));
            }
            finally
            {
                service.OnQuoteData -= onQuote;
                service.UnSubSymbol(stockWithUpdates);
                service.UnSubSymbol(Call);
            }

            // The unsubscribe dropped the cached option quote, so a new subscription starts afresh.
            BlockingCollection<QuoteData> again = new BlockingCollection<QuoteData>();
            Action<string, QuoteData> onAgain = (symbol, quote) =>
            {
                if (symbol == Call)
                {
                    again.Add(quote);
                }
            };
            service.OnQuoteData += onAgain;
            try
            {
                service.SubSymbol(Call);
                // After the unsubscribe, the new subscription's first quote is a different
                // instance from the old cached one.
                Assert.NotSame(option.Last(), Take(again));
                // Lets the feed end before the unsubscribe.
                Thread.Sleep(300);
            }
            finally
            {
                service.OnQuoteData -= onAgain;
                service.UnSubSymbol(Call);
            }
        }

        [Fact]
        public void Greeks_ArriveWithDisplayStringsAndDerivedValues()
        {
            BlockingCollection<GreeksData> greeks = new BlockingCollection<GreeksData>();
            int deliveries = 0;
            Action<string, GreeksData> onGreeks = (symbol, data) =>
            {
                greeks.Add(data);
                // The first delivery holds the update worker while the two later records arrive.
                if (Interlocked.Increment(ref deliveries) == 1)
                {
                    Thread.Sleep(600);
                }
            };
            service.OnGreeksData += onGreeks;
            GreeksData data;
            try
            {
                service.SubGreeks(Call);
                data = Take(greeks);
                // The later records were coalesced into one delivery of the same, updated data.
                Assert.Same(data, Take(greeks));
                // The wait shows that no third delivery follows the coalesced one.
                Thread.Sleep(300);
                Assert.Empty(greeks);
            }
            finally
            {
                service.OnGreeksData -= onGreeks;
                service.UnSubGreeks(Call);
            }
            Assert.Equal(("REAL", "0.0052", "0.190000", "0.19", "185.5"),
                (data.GreeksType, data.DeltaString, data.MIVString, data.MarginString, data.TheoryString));
            // Straddle 320 and yesterday's 280, each weighted 2.
            Assert.Equal(("640", "560", "▲80", "12.50%"),
                (data.StraddleString, data.YStraddleString, data.StraddleChangeString, data.StraddleChangePercentString));
            // Call and put D values over today's volatility, yesterday's over yesterday's implied volatility.
            Assert.Equal(("10.00", "15.00", "5.59", "22.35"), (data.CSkewString, data.PSkewString, data.YCSkewString, data.YPSkewString));
            Assert.Equal(("▲2.100000", "(11.73%)"), (data.VolatilityChangeString, data.VolatilityChangePercentString));
            // The implied-volatility change is taken against the earlier value: 0.186 − 0.007 =
            // 0.179, and 0.007 / 0.179 = 3.91%.
            Assert.Equal(("0.186000", "0.007000", "3.91%"), (data.ImpVolString, data.ImpVolChangeString, data.ImpVolChangePercentString));

            // The unsubscribe dropped the cached Greeks of "symbol,REAL".
            BlockingCollection<GreeksData> again = new BlockingCollection<GreeksData>();
            Action<string, GreeksData> onAgain = (symbol, next) => again.Add(next);
            service.OnGreeksData += onAgain;
            try
            {
                service.SubGreeks(Call);
                // A fresh subscription after the unsubscribe delivers a new GreeksData instead of
                // the old one.
                Assert.NotSame(data, Take(again));
                Thread.Sleep(300);
            }
            finally
            {
                service.OnGreeksData -= onAgain;
                service.UnSubGreeks(Call);
            }

            GobalSetting setting = (GobalSetting)fixture.Locator.GetInstance<IGobalSetting>();
            BlockingCollection<GreeksData> put = new BlockingCollection<GreeksData>();
            Action<string, GreeksData> onPut = (symbol, next) => put.Add(next);
            // Integer margins give the put's straddles two decimals. The straddle percent is the
            // change over today's straddle: 2.25 / 32.25 = 6.98%, like the call's 80 / 640 =
            // 12.50%.
            setting.MarginIsIntegerType = MarginIsIntegerTypeEnum.Yes;
            service.OnGreeksData += onPut;
            try
            {
                service.SubGreeks(Put);
                GreeksData putData = Take(put);
                // Straddles with two decimals keep their whole change, 2.25.
                Assert.Equal(("32.25", "30.00", "▲2.25", 22500000000L, "6.98%"),
                    (putData.StraddleString, putData.YStraddleString, putData.StraddleChangeString, putData.StraddleChange, putData.StraddleChangePercentString));
                // A later Volatility alone measures today's call skew again: 0.02 over 0.4.
                Eventually(() => putData.CSkewString == "5.00");
                // Lets the update worker's pass end before the next test.
                Thread.Sleep(300);
            }
            finally
            {
                // The setting is shared with every other test, so it is reset even when an
                // assertion fails.
                setting.MarginIsIntegerType = MarginIsIntegerTypeEnum.No;
                service.OnGreeksData -= onPut;
                service.UnSubGreeks(Put);
            }
        }

        [Fact]
        public void UserDefinedData_ArrivesThroughTheQuoteStore()
        {
            BlockingCollection<UserDefineData> data = new BlockingCollection<UserDefineData>();
            Action<string, UserDefineData> onData = (key, value) => data.Add(value);
            service.OnUserDefineData += onData;
            try
            {
                service.SubUserDefine(Stock, "");
                UserDefineData user = Take(data);
                // RTHV2 is absent and shows "-", while the other values show six decimals and the
                // price keeps the stock's format.
                Assert.Equal((Stock, "TSMC volatility", "0.253400", "-", "1050.5", "0.300000", "0.150000", "0.220000"),
                    (user.Symbol, user.Description, user.RTHV1String, user.RTHV2String, user.Price1String, user.HV1String, user.GVX1String, user.HV_YZ1String));
            }
            finally
            {
                service.OnUserDefineData -= onData;
                service.UnSubUserDefine(Stock, "");
            }
            // The unsubscribe must reach the host as "UnsubQuote 7" with the stock symbol.
            Eventually(() => Requested("UnsubQuote 7 " + Stock));
        }

        [Fact]
        public void Snapshots_ArrivePerLegAndDayAndAreReplayedFromTheCache()
        {
            BlockingCollection<string> quotes = new BlockingCollection<string>();
            BlockingCollection<string> greeks = new BlockingCollection<string>();
            // Each event is flattened to leg|date|price|settlement so that deliveries are compared
            // as text, with "-" where a field is absent.
            Action<string, string, QuoteData> onQuote = (leg, date, quote) => quotes.Add(leg + "|" + date + "|" + quote.TradingPriceString + "|" + quote.SettlementPriceString);
            Action<string, string, GreeksData> onGreeks = (leg, date, data) => greeks.Add(leg + "|" + date + "|" + data.Delta);
            service.OnSnapshotQuoteData += onQuote;
            service.OnSnapshotGreeksData += onGreeks;
            // The call of the first day carries a settlement and an estimated price.
            string[] expectedQuotes = { Call + "|20250102|185.5|184.0", Put + "|20250102|120.0|-", Call + "|20250103|190.0|-", Put + "|20250103|115.5|-" };
            string[] expectedGreeks = { Call + "|20250102|5234000000", Put + "|20250102|-4766000000", Call + "|20250103|5234000000", Put + "|20250103|-4766000000" };
            try
            {
                // One chain over two days gives a quote event and a Greeks event for each of two
                // legs on each day, four apiece, in no fixed order; hence the sorting.
                service.SubSnapshot("TC.O.TWF.TXO", 20250102, 20250103);
                Assert.Equal(Sorted(expectedQuotes), Sorted(expectedQuotes.Select(q => Take(quotes))));
                Assert.Equal(Sorted(expectedGreeks), Sorted(expectedGreeks.Select(g => Take(greeks))));
                // Two "SubQuote 900" requests for the chain reach the host for this range.
                Assert.Equal(2, QuoteHost.Requests.Count(r => r == "SubQuote 900 TC.O.TWF.TXO"));

                // The same days as yyyyMMddHH come from the cache, with no new request.
                service.SubSnapshot("TC.O.TWF.TXO", 2025010200, 2025010300);
                Assert.Equal(Sorted(expectedQuotes), Sorted(expectedQuotes.Select(q => Take(quotes))));
                Assert.Equal(Sorted(expectedGreeks), Sorted(expectedGreeks.Select(g => Take(greeks))));
                Assert.Equal(2, QuoteHost.Requests.Count(r => r == "SubQuote 900 TC.O.TWF.TXO"));

                // A bound that is not a date of 8 or 10 digits is ignored.
                service.SubSnapshot("TC.O.TWF.TXO", 202501020, 20250103);
                // The wait gives any delivery time to arrive before the collection is checked for
                // emptiness.
                Thread.Sleep(200);
                Assert.Empty(quotes);
            }
            finally
            {
                service.OnSnapshotQuoteData -= onQuote;
                service.OnSnapshotGreeksData -= onGreeks;
                service.UnSubSnapshot("TC.O.TWF.TXO", 20250102, 20250103);
            }
        }

        /// <summary>
        /// Ordinal ordering keeps the comparison independent of the current culture.
        /// </summary>
        private static string[] Sorted(System.Collections.Generic.IEnumerable<string> items) => items.OrderBy(i => i, StringComparer.Ordinal).ToArray();
    }
}
