/*
 * Checks how the service builds its exchange, class and symbol tables from the quote host's
 * classification tree, and how its symbol look-up and per-symbol queries behave. The tests read
 * the tables the fixture waited for and never reload them. Look-ups and GetSymbolInfo calls can
 * add symbols returned by the host to the service's cache, and later tests on the shared service
 * see that cache.
 */
using System;
using System.Linq;
using Puzzle.Predefine.Domains.Services.Quote;
using Xunit;
using static TCoreQuoteService.Tests.ServiceFixture;

namespace TCoreQuoteService.Tests
{
    [Collection("service")]
    public class SymbolTests
    {
        private readonly TCoreQuoteService service;
        private readonly ServiceFixture fixture;

        public SymbolTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Service;
        }

        [Fact]
        public void SymbolTables_AreLoadedFromTheClassificationTreeAndPublished()
        {
            Assert.True(fixture.Published > 0);
            // Codes are sorted ordinally because the service's return order is not part of the
            // check. TWF appears twice, so the list holds exchange entries, not distinct codes.
            Assert.Equal(new[] { "OTC", "SSE", "TSE", "TWF", "TWF" }, service.GetAllExchangeInfos().Select(e => e.Code).OrderBy(c => c, StringComparer.Ordinal));
            Assert.Equal("TWF", Assert.Single(service.GetExchangeInfos(SymbolType.Futures)).Code);
            // A stock exchange with no contracts is still filed under stocks.
            Assert.Equal(new[] { "OTC", "TSE" }, service.GetExchangeInfos(SymbolType.Stock).Select(e => e.Code).OrderBy(c => c, StringComparer.Ordinal));
            // HOT and INDEX are listed as class codes alongside the real contracts.
            Assert.Equal(new[] { "2330", "510050", "FITX", "HOT", "INDEX", "TXO" }, service.GetAllClassInfos().Select(c => c.Code).OrderBy(c => c, StringComparer.Ordinal));
            Assert.Equal("2330", Assert.Single(service.GetClassInfos(SymbolType.Stock)).Code);
            ClassTypeInfo txo = Assert.Single(service.GetClassInfos(SymbolType.Option), c => c.Code == "TXO");
            // Strikes stay as text exactly as given, including the fractional "23050.5".
            Assert.Equal(new[] { "23000", "23050.5" }, txo.StrikeList);
            Assert.Equal("202501", txo.HOT);
            // GetClassTypeInfo takes the symbol type as the enum's name string.
            ClassTypeInfo fitx = service.GetClassTypeInfo("TWF", "FITX", SymbolType.Futures.ToString());
            Assert.Equal(new[] { "202501", "202502" }, fitx.MonthList);
            // Order matters here: Future comes before Future2 in the class's symbol set.
            Assert.Equal(new[] { Future, Future2 }, fitx.SymbolInfoHashSet.Select(s => s.Symbol));
            // Only the front month is hot. Future (202501) is hot and Future2 (202502) is not.
            Assert.True(service.IsHot(service.GetSymbolInfo(Future)));
            Assert.False(service.IsHot(service.GetSymbolInfo(Future2)));
        }

        [Fact]
        public void VirtualAndIndexClasses_KeepTheirCodesAndMarkTheirSymbols()
        {
            ClassTypeInfo hot = service.GetClassTypeInfo("TWF", "HOT", SymbolType.Futures.ToString());
            Assert.True(hot.IsVirtual);
            // The HOT symbol resolves to a wrapper that holds the same object as Future, checked
            // by reference, and points at the HOT class.
            VirtualSettlementSymbolInfo front = Assert.IsType<VirtualSettlementSymbolInfo>(service.GetSymbolInfo("TC.F.TWF.FITX.HOT"));
            Assert.Same(service.GetSymbolInfo(Future), front.SymbolInfo);
            Assert.Same(hot, front.ClassTypeInfo);
            // Future's own class stays FITX even though the HOT class also refers to it.
            Assert.Equal("FITX", service.GetSymbolInfo(Future).ClassTypeInfo.Code);

            ClassTypeInfo index = service.GetClassTypeInfo("TWF", "INDEX", SymbolType.Futures.ToString());
            Assert.True(index.IsIndex);
            // A contract filed under the INDEX class is marked IsIndex, while an ordinary FITX
            // contract is not.
            Assert.True(Assert.IsType<FutureSymbolInfo>(service.GetSymbolInfo("TC.F.TWF.TXI.202501")).IsIndex);
            Assert.False(((FutureSymbolInfo)service.GetSymbolInfo(Future)).IsIndex);
        }

        [Fact]
        public void ServiceReady_CallsAHandlerAddedAfterLoadingAtOnce()
        {
            // Once loading is done, adding a ServiceReady handler calls it right away. Removing it
            // immediately afterwards still leaves calls at 1.
            int calls = 0;
            Action handler = () => calls++;
            service.ServiceReady += handler;
            service.ServiceReady -= handler;
            Assert.Equal(1, calls);
        }

        [Fact]
        public void Classifications_AreParsedRowByRow()
        {
            // Each row becomes a (code, name) tuple in row order. An unknown exchange yields an
            // empty list.
            Assert.Equal(new[] { Tuple.Create("HOT", "Front month"), Tuple.Create("FITX", "TAIEX Futures"), Tuple.Create("INDEX", "Index futures") },
                service.GetClassifications("FUT", "TWF", "", "", ""));
            // One level deeper, under the SEMI classification, the rows are symbols with their
            // names.
            Assert.Equal(Tuple.Create("TC.S.TSE.2330", "TSMC"), Assert.Single(service.GetClassifications("STK", "TSE", "SEMI", "", "")));
            Assert.Empty(service.GetClassifications("FUT", "NONE", "", "", ""));
        }

        [Fact]
        public void SymbolLookup_PagesThroughTheHostAndCachesSymbolsItHasNotSeen()
        {
            // Here three symbols match, and a page of one holds only the second, "C.23050.5",
            // while TotalCount still reports all three.
            SymbolLookupStruct page = service.SymbolLookup(1, 1, "TXO 2025/01");
            Assert.Equal(3, page.TotalCount);
            Assert.Equal("TC.O.TWF.TXO.202501.C.23050.5", Assert.Single(page.SymbolList).Symbol);

            // This contract is not in the tree. The look-up still builds a FutureSymbolInfo, with
            // exchange, class and month taken from the code and the name from the host.
            FutureSymbolInfo es = Assert.IsType<FutureSymbolInfo>(service.GetSymbolInfo("TC.F.CME.ES.202503"));
            Assert.Equal("E-mini S&P 500 2025/03", es.Name);
            Assert.Equal("CME", es.ExchangeInfo.Code);
            Assert.Equal("ES", es.ClassTypeInfo.Code);
            Assert.Equal("202503", es.Month);
            // ShortName joins the class code with the two-digit month: "ES" and 202503 give "ES
            // 03".
            Assert.Equal("ES 03", es.ShortName);
            // A second call returns the same instance, so the symbol was cached.
            Assert.Same(es, service.GetSymbolInfo("TC.F.CME.ES.202503"));

            // An unknown symbol and the empty string both give null rather than throwing.
            Assert.Null(service.GetSymbolInfo("TC.F.CME.NQ.202503"));
            Assert.Null(service.GetSymbolInfo(""));

            // A code of another type makes no symbol, and the rest of the page is still read.
            Assert.Null(service.GetSymbolInfo("TC.SP.Algo.FITX"));
            // A FITX month that is not in the tree still comes back from a broader look-up.
            SymbolLookupStruct fitx = service.SymbolLookup(0, 10, "FITX");
            Assert.Contains(fitx.SymbolList, s => s.Symbol == "TC.F.TWF.FITX.202503");
            Assert.DoesNotContain(fitx.SymbolList, s => s.Symbol == "TC.SP.Algo.FITX");
        }

        [Fact]
        public void MakeSymbolInfo_ReadsTypeExchangeClassMonthCallPutAndStrikeFromTheSegments()
        {
            // The code is read segment by segment: "TC.O.TWF.TXO.202501.C.23050.5" gives TWF, TXO,
            // 202501 and Call, and the rest stays joined as "23050.5", so the dot in the strike
            // survives.
            OptionSymbolInfo call = Assert.IsType<OptionSymbolInfo>(service.GetSymbolInfo("TC.O.TWF.TXO.202501.C.23050.5"));
            Assert.Equal(("TWF", "TXO", "202501", CallPutTypeEnum.Call, "23050.5"),
                (call.ExchangeInfo.Code, call.ClassTypeInfo.Code, call.Month, call.CallPutType, call.Strike));

            // Not in the tree: built by the look-up, with the ADJ suffix cut off the class code.
            OptionSymbolInfo put = Assert.IsType<OptionSymbolInfo>(service.GetSymbolInfo("TC.O.SSE.510050A.202501.P.2.9"));
            // ContractID keeps "510050A", while the class code drops the A. TradeSymbol comes from
            // the host rather than from the code.
            Assert.Equal(("SSE", "510050", "510050A", CallPutTypeEnum.Put, "2.9", "10005002"),
                (put.ExchangeInfo.Code, put.ClassTypeInfo.Code, put.ContractID, put.CallPutType, put.Strike, put.TradeSymbol));

            SymbolInfoBase stock = service.GetSymbolInfo(Stock);
            // The stock's trade symbol is the last segment of its code.
            Assert.Equal((SymbolType.Stock, "TSE", "TSMC", "2330"), (stock.SymbolType, stock.ExchangeInfo.Code, stock.SymbolName, stock.TradeSymbol));
        }

        [Fact]
        public void InstrumentFacts_ComeFromTheInstrumentOrFallBack()
        {
            // A factor of 200 comes from the instrument. A class with no value and an unknown
            // exchange both fall back to 1.
            Assert.Equal(200m, service.GetFactor(Future));
            Assert.Equal(1m, service.GetFactor("TC.F.TWF.NOVAL.202501"));
            Assert.Equal(1m, service.GetFactor("TC.F.XXX.NONE.202501"));
            // Tick size is an exact decimal fraction. When the value is missing, the result is 0,
            // not 1.
            Assert.Equal(0.03125m, service.GetTickSize("TC.F.CBT.ZB.202503"));
            Assert.Equal(0m, service.GetTickSize("TC.F.TWF.NOVAL.202501"));
            // GetADJ returns the suffix from the class code, "A" here. A code too short to have a
            // class gives the empty string.
            Assert.Equal("A", service.GetADJ("TC.O.SSE.510050A.202501.C.2.9"));
            Assert.Equal("", service.GetADJ("TC.O"));
            // For the same option, GetUnderlying gives the index symbol and GetUnderlyingF gives
            // the futures contract.
            Assert.Equal("TC.S.TSE.TAIEX", service.GetUnderlying(Call));
            Assert.Equal(Future, service.GetUnderlyingF(Call));
            // The expiration text "20250115" becomes a DateTime. A missing value gives
            // default(DateTime).
            Assert.Equal(new DateTime(2025, 1, 15), service.GetExpirationDateByDateTime(Future));
            Assert.Equal(default, service.GetExpirationDateByDateTime("TC.F.TWF.NOVAL.202501"));
        }
    }
}
