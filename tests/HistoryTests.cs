/*
 * Exercises the service's history subscriptions, with one test per series. Each test subscribes
 * and checks the "symbol,start,end,count" line, plus a piecewise key for some series, that the
 * series' event reports. It then reads the cached records back through the matching Get method by
 * index and unsubscribes. After that it checks either that the cache entry goes away or that the
 * host received the matching UnsubQuote request. The Announced helpers wrap attaching, subscribing
 * and detaching, and ReadAll walks the indexed getters. A last test switches the fixture's
 * connection and checks that history requests then report a count of zero without sending SubQuote
 * requests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Puzzle.Predefine.Domains.Services.Quote;
using Xunit;
using static TCoreQuoteService.Tests.ServiceFixture;

namespace TCoreQuoteService.Tests
{
    /// <summary>
    /// Shares the service and its connection with the other "service" tests, which do not run in
    /// parallel with this class.
    /// </summary>
    [Collection("service")]
    public class HistoryTests
    {
        private readonly ServiceFixture fixture;
        private readonly TCoreQuoteService service;

        public HistoryTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Service;
        }

        /// <summary>
        /// Subscribes with the event attached and returns the first "symbol,start,end,count" it
        /// reports.
        /// </summary>
        private static string Announced(Action<Action<string, int, int, int>> add, Action<Action<string, int, int, int>> remove, Action subscribe)
        {
            // A blocking collection lets the test wait for an event raised on another thread; only
            // the first line is returned.
            BlockingCollection<string> events = new BlockingCollection<string>();
            Action<string, int, int, int> handler = (symbol, start, end, count) => events.Add($"{symbol},{start},{end},{count}");
            return Announced(events, () => add(handler), () => remove(handler), subscribe);
        }

        /// <summary>
        /// The same for the events that also report a piecewise key: "symbol,start,end,count,key".
        /// </summary>
        private static string Announced(Action<Action<string, int, int, int, string>> add, Action<Action<string, int, int, int, string>> remove, Action subscribe)
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            // The key is written last, so an event with an empty key gives a line that ends in a
            // comma, as the unkeyed one-second and minute tests expect.
            Action<string, int, int, int, string> handler = (symbol, start, end, count, key) => events.Add($"{symbol},{start},{end},{count},{key}");
            return Announced(events, () => add(handler), () => remove(handler), subscribe);
        }

        /// <summary>
        /// Common part of both overloads: the caller builds the handler, and this method orders
        /// attaching, subscribing, reading and detaching.
        /// </summary>
        private static string Announced(BlockingCollection<string> events, Action attach, Action detach, Action subscribe)
        {
            // The handler is attached before subscribe() so that an event raised before subscribe
            // returns is not missed.
            attach();
            try
            {
                subscribe();
                return Take(events);
            }
            finally
            {
                // Detaching in finally stops this handler from collecting events of later tests on
                // the same service, even when the read fails.
                detach();
            }
        }

        /// <summary>
        /// Reads items from index 0 until one is marked last.
        /// </summary>
        private static List<T> ReadAll<T>(Func<int, T> get, Func<T, bool> isLast)
        {
            List<T> items = new List<T>();
            do
            {
                // The next index is the number of items read so far, and Assert.IsType fails on
                // null, so a getter that runs past its records ends the loop with a failure
                // instead of looping forever.
                items.Add(Assert.IsType<T>(get(items.Count)));
            }
            while (!isLast(items[items.Count - 1]));
            return items;
        }

        [Fact]
        public void OneSecondBars_AreAnnouncedAndReadBackByRangeOrPiecewiseKey()
        {
            // One-second bars use the keyed handler; without a key the line ends in a comma.
            Assert.Equal(Future + ",90000,90001,2,", Announced(h => service.On1SecData += h, h => service.On1SecData -= h,
                () => service.Sub1Sec(Future, 90000, 90001)));
            // Index 1 is the second of the two announced records, with FilledTime 90001 and price
            // 23002.
            SecData second = service.Get1SecData(Future, 90000, 90001, 1);
            Assert.Equal(("23002", 20250102, 90001, 2, 5L), (second.TradingPriceString, second.Date, second.FilledTime, second.TradeQuantity, second.TradeVolume));

            Assert.Equal(Future + ",90000,90001,2,k1", Announced(h => service.On1SecData += h, h => service.On1SecData -= h,
                () => service.Sub1Sec(Future, 90000, 90001, "k1")));
            // Under a piecewise key the start time is not part of the key.
            Assert.Equal("23001", service.Get1SecData(Future, 0, 90001, 0, "k1").TradingPriceString);

            // The unsubscribe evicts only the piecewise entry.
            service.UnSub1Sec(Future, 90000, 90001, "k1");
            // The piecewise entry's removal is awaited through Eventually, and then the entry
            // stored without a key must still read back.
            Eventually(() => service.Get1SecData(Future, 0, 90001, 0, "k1") == null);
            Assert.NotNull(service.Get1SecData(Future, 90000, 90001, 0));
        }

        [Fact]
        public void MatchList_IsAnnouncedAndReadBack()
        {
            // Match lists report no key, so their handler takes four values.
            Assert.Equal(Future + ",90000,90005,2", Announced(h => service.OnMatchListData += h, h => service.OnMatchListData -= h,
                () => service.SubMatchList(Future, 90000, 90005)));
            MatchListData first = service.GetMatchListData(Future, 90000, 90005, 0);
            MatchListData second = service.GetMatchListData(Future, 90000, 90005, 1);
            Assert.Equal(("23000", 4, "23003", 90005), (first.TradingPriceString, first.TradeQuantity, second.TradingPriceString, second.FilledTime));
            service.UnSubMatchList(Future, 90000, 90005);
            // Unsubscribing must reach the host as "UnsubQuote 2" for the symbol, yet the list
            // cached for 90000–90005 stays readable. A range that was never requested reads null.
            Eventually(() => Requested("UnsubQuote 2 " + Future));
            Assert.NotNull(service.GetMatchListData(Future, 90000, 90005, 0));
            Assert.Null(service.GetMatchListData(Future, 90000, 90001, 0));
        }

        [Fact]
        public void PriceList_IsAnnouncedAndReadBackAsARangeOfPriceLevels()
        {
            Assert.Equal(Future + ",20250102,20250102,3", Announced(h => service.OnPriceListData += h, h => service.OnPriceListData -= h,
                () => service.SubPriceList(Future, 20250102, 20250102)));
            // Indexes 1 and 2 of the three announced levels come back as parallel arrays: raw
            // prices at 10^10 scale (230010000000000 / 10^10 = 23001), their display texts and
            // their volumes.
            PriceListData levels = service.GetPriceListData(Future, 20250102, 20250102, 1, 2);
            Assert.Equal(new[] { 230010000000000L, 230020000000000L }, levels.Prices);
            Assert.Equal(new[] { "23001", "23002" }, levels.PriceStrings);
            Assert.Equal(new[] { 80L, 35L }, levels.Volumes);
            // A start date other than the subscribed one finds no cache entry.
            Assert.Null(service.GetPriceListData(Future, 20250101, 20250102, 0, 0));
            service.UnSubPriceList(Future, 20250102, 20250102);
            // Here the unsubscribe evicts the entry, so a later read returns null.
            Eventually(() => service.GetPriceListData(Future, 20250102, 20250102, 0, 0) == null);
        }

        [Fact]
        public void MinuteBars_AreAnnouncedAndReadBackUntilTheLast()
        {
            Assert.Equal(Future + ",845,846,2,", Announced(h => service.OnMinKData += h, h => service.OnMinKData -= h,
                () => service.SubMinK(Future, 845, 846)));
            // ReadAll stops at the bar flagged IsLast; the announced count of 2 plays no part in
            // that.
            List<MinKData> bars = ReadAll(i => service.GetMinKData(Future, 845, 846, i), bar => bar.IsLast);
            Assert.Equal(("23000", "23005", 3012L, 10L), (bars[0].CloseString, bars[0].HighString, bars[0].Volume, bars[0].UpTick));
            // The second bar has no high.
            Assert.Equal(("23003", "-", 846), (bars[1].CloseString, bars[1].HighString, bars[1].Time));

            // Only the announcement's arrival matters here; the bar is then read with start 0
            // under the key p1.
            Announced(h => service.OnMinKData += h, h => service.OnMinKData -= h, () => service.SubMinK(Future, 845, 846, "p1"));
            Assert.Equal("23000", service.GetMinKData(Future, 0, 846, 0, "p1").CloseString);
            service.UnSubMinK(Future, 845, 846, "p1");
            Eventually(() => service.GetMinKData(Future, 0, 846, 0, "p1") == null);
        }

        [Fact]
        public void DayBars_AreAnnouncedAndReadBackUntilTheLast()
        {
            Assert.Equal(Future + ",20250102,20250103,2", Announced(h => service.OnDayKData += h, h => service.OnDayKData -= h,
                () => service.SubDayK(Future, 20250102, 20250103)));
            // Day bars are read the same way: the first has close 23015 on 20250102, and the
            // second has close 23150 with high 23200.
            List<DayKData> bars = ReadAll(i => service.GetDayKData(Future, 20250102, 20250103, i), bar => bar.IsLast);
            Assert.Equal(("23015", 20250102, "23150", "23200"), (bars[0].CloseString, bars[0].Date, bars[1].CloseString, bars[1].HighString));
            service.UnSubDayK(Future, 20250102, 20250103);
            // Unsubscribing must reach the host as "UnsubQuote 5" for the symbol.
            Eventually(() => Requested("UnsubQuote 5 " + Future));
        }

        [Fact]
        public void MinuteGreeksIvAndPutCallRatio_AreRoutedByExtendGreeksAndComputedFromTheirValues()
        {
            Assert.Equal(Call + ",900,901,2,", Announced(h => service.OnMinGreeksData += h, h => service.OnMinGreeksData -= h,
                () => service.SubMinGreeks(Call, 900, 901)));
            List<VolData> greeks = ReadAll(i => service.GetMinGreeksData(Call, 900, 901, i), bar => bar.IsLast);
            // The first record's IV of 25 divides the raw D values: CallD 5 / 25 = 0.2 and PutD 2
            // / 25 = 0.08. The skews show those ratios times 100 as 20.00 and 8.00, while
            // CallDString keeps the raw 5.000000.
            Assert.Equal((25m, 0.2m, 0.08m, "25.000000", "5.000000", "20.00", "8.00"),
                (greeks[0].IV, greeks[0].CallD, greeks[0].PutD, greeks[0].IVString, greeks[0].CallDString, greeks[0].CSkewString, greeks[0].PSkewString));
            // Without an IV the D values are not divided and the skews stay absent.
            Assert.Equal((0m, 0m, "-", "4.000000", "-", "-"),
                (greeks[1].IV, greeks[1].CallD, greeks[1].IVString, greeks[1].CallDString, greeks[1].PutDString, greeks[1].CSkewString));

            Assert.Equal(Call + ",900,901,2,", Announced(h => service.OnMinIvData += h, h => service.OnMinIvData -= h,
                () => service.SubMinIv(Call, 900, 901)));
            List<VolData> iv = ReadAll(i => service.GetMinIvData(Call, 900, 901, i), bar => bar.IsLast);
            // The IV series shows the same 25 for the first record and "-" for the record without
            // an IV.
            Assert.Equal((25m, "25.000000", 0m, "-"), (iv[0].IV, iv[0].IVString, iv[1].IV, iv[1].IVString));

            Assert.Equal(Call + ",900,901,2,", Announced(h => service.OnMinPCRatioData += h, h => service.OnMinPCRatioData -= h,
                () => service.SubMinPCRatio(Call, 900, 901)));
            List<VolData> ratio = ReadAll(i => service.GetMinPCRatioData(Call, 900, 901, i), bar => bar.IsLast);
            // The first record's put/call ratios for volume and for open interest are both 150.
            Assert.Equal((150m, 150m), (ratio[0].PCVolRatio, ratio[0].PCOIRatio));
            // Without a call volume every count is taken as zero.
            Assert.Equal((0L, 0L, 0m, 0m), (ratio[1].PutVol, ratio[1].PutOI, ratio[1].PCVolRatio, ratio[1].PCOIRatio));

            service.UnSubMinIv(Call, 900, 901);
            // Only UnSubMinIv is called before waiting for "UnsubQuote 9" with the call symbol.
            Eventually(() => Requested("UnsubQuote 9 " + Call));
        }

        [Fact]
        public void DayIvAndPutCallRatio_AreRoutedByExtendGreeks()
        {
            Assert.Equal(Call + ",20250102,20250103,2", Announced(h => service.OnDayIvData += h, h => service.OnDayIvData -= h,
                () => service.SubDayIv(Call, 20250102, 20250103)));
            List<VolData> iv = ReadAll(i => service.GetDayIvData(Call, 20250102, 20250103, i), bar => bar.IsLast);
            // The second day has no IV and shows "-", but it still carries its close text, 190.0.
            Assert.Equal((25m, "25.000000", "-", "190.0"), (iv[0].IV, iv[0].IVString, iv[1].IVString, iv[1].CloseString));

            Assert.Equal(Call + ",20250102,20250103,2", Announced(h => service.OnDayPCRatioData += h, h => service.OnDayPCRatioData -= h,
                () => service.SubDayPCRatio(Call, 20250102, 20250103)));
            List<VolData> ratio = ReadAll(i => service.GetDayPCRatioData(Call, 20250102, 20250103, i), bar => bar.IsLast);
            // The first day's volume and open-interest ratios differ, 25 and 125, while the second
            // day's volume ratio is 0.
            Assert.Equal((25m, 125m, 0m), (ratio[0].PCVolRatio, ratio[0].PCOIRatio, ratio[1].PCVolRatio));

            service.UnSubDayIv(Call, 20250102, 20250103);
            service.UnSubDayPCRatio(Call, 20250102, 20250103);
            // Both day series are unsubscribed before the test waits for "UnsubQuote 19" with the
            // call symbol.
            Eventually(() => Requested("UnsubQuote 19 " + Call));
        }

        [Fact]
        public void HistoryTicks_AreAnnouncedAndReadBackUntilTheLast()
        {
            Assert.Equal(Call + ",90000,90100,2", Announced(h => service.OnHistoryTickData += h, h => service.OnHistoryTickData -= h,
                () => service.SubHistoryTick(Call, 90000, 90100)));
            List<HistoryTickData> ticks = ReadAll(i => service.GetHistoryTickData(Call, 90000, 90100, i), tick => tick.IsLast);
            // The first tick carries every volatility field as six-decimal text. The second keeps
            // its price, 186.0, but shows "-" for the volatility fields it lacks.
            Assert.Equal((20250102, 90000, "185.5", "20.000000", "18.000000", "0.500000", "2.000000", "1.500000", "1.750000"),
                (ticks[0].Date, ticks[0].Time, ticks[0].TradingPriceString, ticks[0].VolatilityString, ticks[0].PreImpVolString,
                ticks[0].CPIVString, ticks[0].CallDString, ticks[0].TVString, ticks[0].ATVString));
            Assert.Equal((90100, "186.0", "-", "-"), (ticks[1].Time, ticks[1].TradingPriceString, ticks[1].VolatilityString, ticks[1].CPIVString));
            service.UnSubHistoryTick(Call, 90000, 90100);
            Eventually(() => Requested("UnsubQuote 10 " + Call));
        }

        [Fact]
        public void OneSecondGreeksAndIv_AreRoutedByExtendGreeks()
        {
            Assert.Equal(Call + ",90000,90001,2,", Announced(h => service.On1SecGreeksData += h, h => service.On1SecGreeksData -= h,
                () => service.Sub1SecGreeks(Call, 90000, 90001)));
            List<SecGreeksData> greeks = ReadAll(i => service.Get1SecGreeksData(Call, 90000, 90001, i), item => item.IsLast);
            // Skews here are the D values over the volatility, times 100: 2 / 20 × 100 = 10.00 and
            // 3 / 20 × 100 = 15.00.
            Assert.Equal((20250102, 90000, "20.000000", "2.000000", "3.000000", "10.00", "15.00"),
                (greeks[0].Date, greeks[0].Time, greeks[0].VolatilityString, greeks[0].CallDString, greeks[0].PutDString, greeks[0].CSkewString, greeks[0].PSkewString));
            // Without a volatility the second record keeps its CallD text, but its skew becomes
            // "-".
            Assert.Equal(("-", "2.000000", "-"), (greeks[1].VolatilityString, greeks[1].CallDString, greeks[1].CSkewString));

            Assert.Equal(Call + ",90000,90001,2,", Announced(h => service.On1SecIvData += h, h => service.On1SecIvData -= h,
                () => service.Sub1SecIv(Call, 90000, 90001)));
            List<SecGreeksData> iv = ReadAll(i => service.Get1SecIvData(Call, 90000, 90001, i), item => item.IsLast);
            // The IV series reads the same volatility texts, 20.000000 and then "-".
            Assert.Equal(("20.000000", "-"), (iv[0].VolatilityString, iv[1].VolatilityString));

            service.UnSub1SecGreeks(Call, 90000, 90001);
            service.UnSub1SecIv(Call, 90000, 90001);
            // Both one-second series are unsubscribed before the test waits for "UnsubQuote 20"
            // with the call symbol.
            Eventually(() => Requested("UnsubQuote 20 " + Call));
        }

        [Fact]
        public void VirtualAccount_FeedsHistoryRequestsToTheWorkSetWithCountZero()
        {
            // After Reconnect("9") the checks below expect zero counts. The finally block
            // reconnects with "1" so that later tests find the usual connection.
            fixture.Reconnect("9");
            try
            {
                // Every announced line reports a count of 0 whether keyed or not, and the day IV
                // line has no key field at all.
                Assert.Equal(Future2 + ",845,846,0,v1", Announced(h => service.OnMinKData += h, h => service.OnMinKData -= h,
                    () => service.SubMinK(Future2, 845, 846, "v1")));
                Assert.Equal(Future2 + ",1,2,0,v2", Announced(h => service.OnMinPCRatioData += h, h => service.OnMinPCRatioData -= h,
                    () => service.SubMinPCRatio(Future2, 1, 2, "v2")));
                Assert.Equal(Future2 + ",3,4,0", Announced(h => service.OnDayIvData += h, h => service.OnDayIvData -= h,
                    () => service.SubDayIv(Future2, 3, 4)));
                // Neither "SubQuote 4" nor "SubQuote 9" for this symbol may reach the host.
                Assert.False(Requested("SubQuote 4 " + Future2));
                Assert.False(Requested("SubQuote 9 " + Future2));
            }
            finally
            {
                fixture.Reconnect("1");
            }
        }
    }
}
