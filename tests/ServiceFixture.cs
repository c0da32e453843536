/*
 * Builds the one service that every test class in the "service" collection shares. First the quote
 * host is pointed at its data file and its tick interval and connect latency are set. The
 * constructor then starts the host locator, counts publications of the symbol-info update event,
 * hooks Initialized, queues a day-K request and waits for the first symbol tables. The static
 * helpers Take, Eventually and Requested let tests wait under the shared ten-second timeout or
 * read the host's request log. The assembly attribute turns off parallel test runs because the
 * host and service state are static.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Puzzle.Host;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine;
using TCQuoteWrapperAPILib;
using Xunit;
using QuoteService = TCoreQuoteService.TCoreQuoteService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TCoreQuoteService.Tests
{
    /// <summary>
    /// The service keeps static state, so one service, started the way the host starts it, serves
    /// every test; the quote host answers from data/quotehost.json.
    /// </summary>
    public class ServiceFixture
    {
        public const string Stock = "TC.S.TSE.2330";
        public const string Future = "TC.F.TWF.FITX.202501";
        public const string Future2 = "TC.F.TWF.FITX.202502";
        public const string Call = "TC.O.TWF.TXO.202501.C.23000";
        public const string Put = "TC.O.TWF.TXO.202501.P.23000";

        public static readonly TimeSpan EventTimeout = TimeSpan.FromSeconds(10);

        public ServiceFixture()
        {
            // Setting invariant culture on the current thread and as the default for new threads
            // keeps numbers such as "31.25" or "23050.5" from being written or read with a local
            // decimal separator.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // This is set before anything starts so the quote host reads the data file copied
            // beside the test assembly.
            Environment.SetEnvironmentVariable(QuoteHost.DataFileVariable, Path.Combine(AppContext.BaseDirectory, "data", "quotehost.json"));
            QuoteHost.TickInterval = TimeSpan.FromMilliseconds(50);
            QuoteHost.ConnectLatency = TimeSpan.FromSeconds(1);

            Locator = HostServiceLocator.Start(TextWriter.Null);
            // The cast expects the factory to return the host's NotifyEventPlatform. Counting its
            // Published events gives Published, which SymbolTests checks is above zero.
            NotifyEventPlatform platform = (NotifyEventPlatform)Locator.GetInstance<IEventPlatformFactory>()
                .CreateNotifyEventPlatform(PredefineEvent.SymbolInfoUpdateEvent);
            platform.Published += () => Interlocked.Increment(ref published);

            Service = new QuoteService();
            // Hooked before any connection exists so the first Initialized is not missed.
            // StartTests waits on it.
            Service.OnInitialized += Initialized.Set;
            // Queued before the connection: the worker sends it once connected.
            Service.SubDayK(Future, 20250102, 20250103);
            // An empty action just waits for the tables that the startup connection loads. If none
            // arrive within EventTimeout, the assert fails the constructor and with it the whole
            // collection.
            WaitForSymbolTables(() => { });
        }

        public HostServiceLocator Locator { get; }

        public QuoteService Service { get; }

        public ManualResetEventSlim Initialized { get; } = new ManualResetEventSlim();

        public int Published => published;

        /// <summary>
        /// Incremented with Interlocked because the Published handler may run on a different thread
        /// from the one reading the count.
        /// </summary>
        private int published;

        /// <summary>
        /// Runs action and waits until the symbol tables it causes to load are published.
        /// </summary>
        public void WaitForSymbolTables(Action action)
        {
            using ManualResetEventSlim updated = new ManualResetEventSlim();
            // The handler is attached before action runs so an update raised during or right after
            // action is still caught.
            Service.SymbolInfoUpdate += updated.Set;
            action();
            Assert.True(updated.Wait(EventTimeout), "symbol tables not loaded");
            Service.SymbolInfoUpdate -= updated.Set;
        }

        /// <summary>
        /// Reconnects with the given login type and waits until the service has reloaded.
        /// </summary>
        public void Reconnect(string loginType)
        {
            // The login type is changed before disconnecting so the reload after the reconnect
            // sees the new value.
            QuoteHost.SetGeneralService("PERMISSIONS.General.LoginType", loginType);
            QuoteHost.Disconnect();
            WaitForSymbolTables(QuoteHost.Connect);
        }

        public static T Take<T>(BlockingCollection<T> items)
        {
            // TryTake gives false once EventTimeout passes with nothing added. The assert turns
            // that into a failure with a message instead of returning a default item.
            Assert.True(items.TryTake(out T item, EventTimeout), "timed out waiting for an event");
            return item;
        }

        public static void Eventually(Func<bool> condition)
        {
            // SpinUntil returns on timeout without throwing, so the condition is checked once more
            // to fail the test.
            SpinWait.SpinUntil(condition, EventTimeout);
            Assert.True(condition());
        }

        /// <summary>
        /// Matches whole logged request strings exactly, not prefixes.
        /// </summary>
        public static bool Requested(string request) => QuoteHost.Requests.Contains(request);
    }

    /// <summary>
    /// Binding the fixture to this collection makes xUnit build it once and pass the same instance
    /// to every class marked [Collection("service")].
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
