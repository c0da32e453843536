/*
 * Checks that the service's query methods return what the quote host's data file holds, and that a
 * published topic reaches OnSetTopic handlers while the topic is subscribed but not after it is
 * unsubscribed. Both tests use the one started service from ServiceFixture through the "service"
 * collection, so they run one after another against shared static state.
 */
using System;
using System.Collections.Concurrent;
using Puzzle.Predefine.Enum.Services.Quote;
using Xunit;
using static TCoreQuoteService.Tests.ServiceFixture;

namespace TCoreQuoteService.Tests
{
    [Collection("service")]
    public class QueryTests
    {
        private readonly TCoreQuoteService service;

        public QueryTests(ServiceFixture fixture)
        {
            service = fixture.Service;
        }

        [Fact]
        public void QuoteHostQueries_AnswerFromTheQuoteHost()
        {
            Assert.Equal("20250115", service.GetExpirationDate(Future));
            Assert.Equal("USD", service.GetProductCurrency("TC.F.CME.ES.202503"));
            Assert.Equal("31.25", service.GetCurrencyExchangeRate("USD"));
            Assert.Equal("SEMI=@Semiconductors", service.GetSymbolClassifications("STK", "TSE", "", "", ""));
            Assert.True(service.IsHoliday("20250128", Future));
            Assert.False(service.IsHoliday("20250102", Future));
            // DoSomething returns nothing to check, so the test looks for its arguments, joined by
            // spaces, in the quote host's request log.
            service.DoSomething(3, 7, "reload", null);
            Assert.True(Requested("DoSomething 3 7 reload"));
        }

        [Fact]
        public void Topics_ComeBackThroughOnSetTopicWhileSubscribed()
        {
            BlockingCollection<string> topics = new BlockingCollection<string>();
            // Each callback is flattened to "topic|param1|param2" and put in a blocking
            // collection, so the test thread can wait for it with Take instead of racing the
            // callback thread. pvParam is dropped.
            Action<string, int, string, object> onTopic = (topic, param1, param2, pvParam) => topics.Add(topic + "|" + param1 + "|" + param2);
            service.OnSetTopic += onTopic;
            try
            {
                service.TopicSub("NOTICE");
                service.TopicPublish("NOTICE", 7, "market open");
                Assert.Equal("NOTICE|7|market open", Take(topics));

                service.TopicUnsub("NOTICE");
                service.TopicPublish("NOTICE", 8, "market closed");
                Assert.Empty(topics);

                // RemoveHistoryCache shows up in the request log as a TopicPublish on
                // REMOVEHISTORYCACHE, carrying a number that differs per history type, followed by
                // the symbol.
                service.RemoveHistoryCache(HistoryType.Day1, Future);
                Assert.True(Requested("TopicPublish REMOVEHISTORYCACHE 2 " + Future));
                service.RemoveHistoryCache(HistoryType.All, Future);
                Assert.True(Requested("TopicPublish REMOVEHISTORYCACHE 700 " + Future));
            }
            finally
            {
                // The handler is removed in finally so that later tests on the shared service do
                // not keep feeding a collection nobody reads.
                service.OnSetTopic -= onTopic;
            }
        }
    }
}
