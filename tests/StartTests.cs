/*
 * Checks the service's connection life cycle against the quote host. Startup must raise
 * Initialized and send the day-K request the fixture queued before connecting. After a disconnect,
 * new requests must be held and queries must return empty until a reconnect reloads the symbol
 * tables. The host clearing a symbol's subscriptions must reach OnSubSecurityClear. Handlers are
 * attached inside try and removed in finally because the service is shared.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using TCQuoteWrapperAPILib;
using Xunit;
using static TCoreQuoteService.Tests.ServiceFixture;

namespace TCoreQuoteService.Tests
{
    [Collection("service")]
    public class StartTests
    {
        private readonly ServiceFixture fixture;

        public StartTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Start_ConnectsAndSendsTheRequestsQueuedBeforeTheConnection()
        {
            Assert.True(fixture.Initialized.Wait(EventTimeout));
            Assert.True(fixture.Service.IsSymbolInfoServiceReady);
            // The fixture's SubDayK for Future is logged by the host as a SubQuote request.
            // Eventually polls because the worker sends it on its own schedule.
            Eventually(() => Requested("SubQuote 5 " + Future));
        }

        [Fact]
        public void Disconnect_HoldsRequestsUntilTheReconnectAndClearRaisesOnSubSecurityClear()
        {
            using ManualResetEventSlim initialized = new ManualResetEventSlim();
            BlockingCollection<int> dayK = new BlockingCollection<int>();
            BlockingCollection<string> cleared = new BlockingCollection<string>();
            Action<string, int, int, int> onDayK = (symbol, start, end, count) => dayK.Add(count);
            Action<string> onClear = cleared.Add;
            fixture.Service.OnInitialized += initialized.Set;
            fixture.Service.OnDayKData += onDayK;
            fixture.Service.OnSubSecurityClear += onClear;
            try
            {
                QuoteHost.Disconnect();
                fixture.Service.SubDayK(Future2, 20250102, 20250103);
                // The pause gives the worker time to send if it were going to, so the next assert
                // shows the request is held rather than not yet sent.
                Thread.Sleep(200);
                Assert.False(Requested("SubQuote 5 " + Future2));
                // While disconnected, a query for a known symbol returns the empty string rather
                // than failing.
                Assert.Equal("", fixture.Service.GetProductCurrency(Future));

                // Reconnecting through WaitForSymbolTables returns only after the tables have
                // reloaded, by which time OnInitialized has fired again.
                fixture.WaitForSymbolTables(QuoteHost.Connect);
                Assert.True(initialized.IsSet);
                // After the reconnect, one OnDayKData arrives reporting a count of zero for the
                // requested range.
                Assert.Equal(0, Take(dayK));
                Assert.Equal("TWD", fixture.Service.GetProductCurrency(Future));

                QuoteHost.ClearSubscriptions(Stock);
                Assert.Equal(Stock, Take(cleared));
            }
            finally
            {
                fixture.Service.OnInitialized -= initialized.Set;
                fixture.Service.OnDayKData -= onDayK;
                fixture.Service.OnSubSecurityClear -= onClear;
            }
        }
    }
}
