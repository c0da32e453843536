// Stand-in for the quote host and the API object that reaches it (TCQuoteWrapperAPILib): an
// in-process quote host answering from a JSON data file. The file is named by the environment
// variable TCQUOTE_DATA_FILE; without it, quotehost.json beside this assembly (the README's
// sample) is read. README.md describes the file's format.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TCQuoteWrapperAPILib
{
    /// <summary>
    /// The quote host: it serves every connected API object from the data file, and lets its
    /// operator disconnect, reconnect and clear subscriptions. Each request it receives is logged
    /// in Requests.
    /// </summary>
    public static class QuoteHost
    {
        public const string DataFileVariable = "TCQUOTE_DATA_FILE";

        private static readonly object dataLock = new object();
        private static JObject data;
        private static readonly List<TCQuoteAPIEx> clients = new List<TCQuoteAPIEx>();

        /// <summary>
        /// How long a new connection takes before the host answers it.
        /// </summary>
        public static TimeSpan ConnectLatency { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// The pause before each further record of a live subscription.
        /// </summary>
        public static TimeSpan TickInterval { get; set; } = TimeSpan.FromMilliseconds(500);

        public static ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        internal static JObject Data
        {
            get
            {
                lock (dataLock)
                {
                    if (data == null)
                    {
                        string path = Environment.GetEnvironmentVariable(DataFileVariable);
                        if (string.IsNullOrEmpty(path))
                        {
                            path = Path.Combine(AppContext.BaseDirectory, "quotehost.json");
                        }
                        data = JObject.Parse(File.ReadAllText(path));
                    }
                    return data;
                }
            }
        }

        /// <summary>
        /// The instrument record of a symbol, or null.
        /// </summary>
        internal static JObject Instrument(string symbol)
        {
            return Data["instruments"]?[symbol] as JObject;
        }

        public static void SetGeneralService(string key, string value)
        {
            lock (dataLock)
            {
                Data["general"][key] = value;
            }
        }

        /// <summary>
        /// Drops every connection: the clients get command message 2/0 and their live feeds stop.
        /// </summary>
        public static void Disconnect()
        {
            foreach (TCQuoteAPIEx client in Clients())
            {
                client.StopFeeds();
                client.RaiseCommandMsg(2, 0, "Disconnected");
            }
        }

        /// <summary>
        /// Connects every client again, as after a network outage.
        /// </summary>
        public static void Connect()
        {
            foreach (TCQuoteAPIEx client in Clients())
            {
                client.RaiseConnected();
            }
        }

        /// <summary>
        /// Ends every live subscription; the clients get command message 2/5 with content.
        /// </summary>
        public static void ClearSubscriptions(string content)
        {
            foreach (TCQuoteAPIEx client in Clients())
            {
                client.StopFeeds();
                client.RaiseCommandMsg(2, 5, content);
            }
        }

        internal static void Attach(TCQuoteAPIEx client)
        {
            lock (clients)
            {
                clients.Add(client);
            }
        }

        internal static List<TCQuoteAPIEx> Clients()
        {
            lock (clients)
            {
                return clients.ToList();
            }
        }

        /// <summary>
        /// Subscription symbol type by prefix: 1 stock, 2 future, 3 option.
        /// </summary>
        internal static int SymbolTypeOf(string symbol)
        {
            if (symbol.StartsWith("TC.S."))
            {
                return (int)TCQuoteAPIEx.QuerySymbolType.Stock;
            }
            return symbol.StartsWith("TC.O.") ? (int)TCQuoteAPIEx.QuerySymbolType.BlockUpdate : (int)TCQuoteAPIEx.QuerySymbolType.Futures;
        }
    }

    /// <summary>
    /// The API object: calls go to the quote host, answers come back as events.
    /// </summary>
    public class TCQuoteAPIEx
    {
        public enum QuerySymbolType
        {
            Stock = 1,
            Futures = 2,
            BlockUpdate = 3
        }

        private readonly HashSet<string> _topics = new HashSet<string>();
        private readonly ConcurrentDictionary<string, CancellationTokenSource> _feeds = new ConcurrentDictionary<string, CancellationTokenSource>();

        public event CommandMsgEventHandler OnCommandMsg;
        public event Action OnGeneralServiceUpdate;
        public event QuoteDataEventHandler OnQuoteData;
        public event QuoteDataSynEventHandler OnQuoteDataSyn;
        public event Action OnSymbolClassificationsUpdate;
        public event SetTopicEventHandler OnSetTopic;
#pragma warning disable CS0067 // the host's tables do not change while this stand-in runs
        public event UserAppConfigEventHandler OnUserAppConfig;
        public event Action OnSymbolLookupUpdate;
        public event Action OnInstrumentInfoUpdate;
        public event Action OnProductCurrencyUpdate;
#pragma warning restore CS0067

        public int SubscriptionLevel { get; private set; }

        /// <summary>
        /// Starts connecting; after the host's latency the connect events arrive on another thread.
        /// </summary>
        internal int Connect()
        {
            QuoteHost.Attach(this);
            Task.Delay(QuoteHost.ConnectLatency).ContinueWith(task => RaiseConnected());
            return 0;
        }

        internal void RaiseConnected()
        {
            RaiseCommandMsg(2, 1, "Connected");
            OnGeneralServiceUpdate?.Invoke();
            OnSymbolClassificationsUpdate?.Invoke();
        }

        internal void RaiseCommandMsg(int msgType, int msgCode, string msgContent)
        {
            OnCommandMsg?.Invoke(msgType, msgCode, msgContent);
        }

        internal void StopFeeds()
        {
            foreach (string key in _feeds.Keys)
            {
                if (_feeds.TryRemove(key, out CancellationTokenSource feed))
                {
                    feed.Cancel();
                }
            }
        }

        public void SetSubscriptionLevel(int level)
        {
            SubscriptionLevel = level;
        }

        public string GetGeneralService(string key)
        {
            return RecordFields.Text((JObject)QuoteHost.Data["general"], key);
        }

        /// <summary>
        /// The children of one node of a classification tree, as "code=@name" rows joined by
        /// "&amp;@". Each non-empty argument after the first goes one level deeper.
        /// </summary>
        public string GetSymbolClassifications(string classify, string exchange, string symbol, string month, string callPut)
        {
            JArray nodes = QuoteHost.Data["classifications"]?[classify] as JArray;
            foreach (string code in new[] { exchange, symbol, month, callPut }.TakeWhile(c => !string.IsNullOrEmpty(c)))
            {
                JObject node = nodes?.OfType<JObject>().FirstOrDefault(n => (string)n["code"] == code);
                nodes = node?["children"] as JArray;
            }
            if (nodes == null)
            {
                return "";
            }
            return string.Join("&@", nodes.Select(n => (string)n["code"] + "=@" + (string)n["name"]));
        }

        /// <summary>
        /// tceSYM_SYMBOL maps a raw exchange code to its symbol (empty when none has it). Type 0
        /// pages through the symbols whose code or name contains the filter, with the text
        /// "page||count||filter": the first line is the number of matches, then one "symbol,name"
        /// line per symbol of the page, an exact match first.
        /// </summary>
        public string SymbolLookup(int type, string text)
        {
            IEnumerable<JProperty> instruments = ((JObject)QuoteHost.Data["instruments"]).Properties();
            if (type == (int)eTCE_SymbolInputType.tceSYM_SYMBOL)
            {
                return instruments.FirstOrDefault(p => RecordFields.Text((JObject)p.Value, "Raw") == text)?.Name ?? "";
            }
            if (type != 0)
            {
                return "";
            }
            string[] parts = text.Split(new[] { "||" }, StringSplitOptions.None);
            int page = int.Parse(parts[0]);
            int count = int.Parse(parts[1]);
            string filter = parts[2];
            List<JProperty> matches = instruments
                .Where(p => p.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
                    || RecordFields.Text((JObject)p.Value, "Name").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(p => p.Name != filter)
                .ToList();
            IEnumerable<string> lines = matches.Skip(page * count).Take(count)
                .Select(p => p.Name + "," + RecordFields.Text((JObject)p.Value, "Name"));
            return string.Join("\n", new[] { matches.Count.ToString() }.Concat(lines));
        }

        public string GetSymbolName(string symbol) => InstrumentText(symbol, "Name");

        public string GetExpirationDate(string symbol) => InstrumentText(symbol, "ExpirationDate");

        public string GetProductCurrency(string symbol) => InstrumentText(symbol, "Currency");

        public string GetCurrencyExchangeRate(string currency)
        {
            return RecordFields.Text((JObject)QuoteHost.Data["exchangeRates"], currency);
        }

        /// <summary>
        /// 1 when the date (yyyyMMdd) is a holiday of the symbol's exchange, else 0.
        /// </summary>
        public int isHoliday(string date, string symbol)
        {
            string[] segments = symbol.Split('.');
            string exchange = segments.Length > 2 ? segments[2] : symbol;
            JArray holidays = QuoteHost.Data["holidays"]?[exchange] as JArray;
            return holidays != null && holidays.Any(d => (string)d == date) ? 1 : 0;
        }

        public void DoSomething(int funcType, int param1, string param2, ref object param3)
        {
            QuoteHost.Requests.Enqueue($"DoSomething {funcType} {param1} {param2}");
        }

        public void TopicSub(string topic)
        {
            lock (_topics)
            {
                _topics.Add(topic);
            }
        }

        public void TopicUnsub(string topic)
        {
            lock (_topics)
            {
                _topics.Remove(topic);
            }
        }

        /// <summary>
        /// Delivers the topic to every client subscribed to it, this one included.
        /// </summary>
        public void TopicPublish(string topic, int param1, string param2, ref object pvParam)
        {
            QuoteHost.Requests.Enqueue($"TopicPublish {topic} {param1} {param2}");
            foreach (TCQuoteAPIEx client in QuoteHost.Clients())
            {
                bool subscribed;
                lock (client._topics)
                {
                    subscribed = client._topics.Contains(topic);
                }
                if (subscribed)
                {
                    client.OnSetTopic?.Invoke(topic, param1, param2, ref pvParam);
                }
            }
        }

        /// <summary>
        /// Answers a subscription from the data file: live data (1, 6, 7) through OnQuoteDataSyn,
        /// the first record at once and each further one after TickInterval until unsubscribed;
        /// snapshots (900) and history through OnQuoteData.
        /// </summary>
        public void SubQuote(int dataType, DataParameters param)
        {
            QuoteHost.Requests.Enqueue($"SubQuote {dataType} {param.Symbol}");
            string symbol = param.Symbol;
            int symbolType = QuoteHost.SymbolTypeOf(symbol);
            switch (dataType)
            {
                case 1:
                    StartFeed(dataType, symbol, "quotes", "", (fields) =>
                        symbolType == (int)QuerySymbolType.Stock ? new QuoteDataStock(symbol, fields)
                        : symbolType == (int)QuerySymbolType.Futures ? new QuoteDataFuture(symbol, fields)
                        : new QuoteDataOption(symbol, fields), symbolType);
                    break;
                case 6:
                    StartFeed(dataType, symbol, "greeks", param.GreeksType, (fields) => new OptionGreeks(symbol, param.GreeksType, fields), symbolType);
                    break;
                case 7:
                    StartFeed(dataType, symbol, "userDefined", "", (fields) => new UsedefQuote(symbol, fields), symbolType);
                    break;
                case 900:
                    string day = (param.StartTime / 100).ToString();
                    foreach (JObject snapshot in (QuoteHost.Data["snapshots"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                    {
                        if ((string)snapshot["d"] == day && SymbolLookup((int)eTCE_SymbolInputType.tceSYM_SYMBOL, (string)snapshot["s"]) == symbol)
                        {
                            OnQuoteData?.Invoke(symbolType, dataType, new GeneralData(new[] { new JArray(snapshot).ToString(Formatting.None) }));
                        }
                    }
                    break;
                default:
                    OnQuoteData?.Invoke(symbolType, dataType, History(dataType, param));
                    break;
            }
        }

        /// <summary>
        /// Stops the live feed of the subscription and replies with its symbol.
        /// </summary>
        public string UnsubQuote(int dataType, DataParameters param)
        {
            QuoteHost.Requests.Enqueue($"UnsubQuote {dataType} {param.Symbol}");
            if (_feeds.TryRemove(dataType + "," + param.Symbol + "," + param.GreeksType, out CancellationTokenSource feed))
            {
                feed.Cancel();
            }
            return param.Symbol;
        }

        private string InstrumentText(string symbol, string name)
        {
            JObject instrument = QuoteHost.Instrument(symbol);
            return instrument == null ? "" : RecordFields.Text(instrument, name);
        }

        /// <summary>
        /// Sends the records of a live section for the symbol, each merged into the ones before
        /// it; the modified list names the fields a record carries ("T:Name;").
        /// </summary>
        private void StartFeed(int dataType, string symbol, string section, string greeksType, Func<JObject, object> create, int symbolType)
        {
            List<JObject> records = (QuoteHost.Data[section]?[symbol] as JArray)?.OfType<JObject>().ToList();
            if (records == null || records.Count == 0)
            {
                return;
            }
            CancellationTokenSource feed = new CancellationTokenSource();
            _feeds[dataType + "," + symbol + "," + greeksType] = feed;
            JObject fields = new JObject();
            Action<JObject> send = (record) =>
            {
                fields = (JObject)fields.DeepClone();
                fields.Merge(record);
                string modified = string.Concat(record.Properties().Select(p => "T:" + p.Name + ";"));
                OnQuoteDataSyn?.Invoke(symbolType, dataType, create(fields), modified);
            };
            send(records[0]);
            Task.Run(() =>
            {
                foreach (JObject record in records.Skip(1))
                {
                    if (feed.Token.WaitHandle.WaitOne(QuoteHost.TickInterval))
                    {
                        return;
                    }
                    send(record);
                }
            });
        }

        /// <summary>
        /// The history records of the request's symbol whose "time" lies within StartTime and
        /// EndTime, in the reply type of its data type.
        /// </summary>
        private object History(int dataType, DataParameters param)
        {
            List<JObject> items = ((QuoteHost.Data["history"]?[dataType.ToString()]?[param.Symbol] as JArray)?.OfType<JObject>()
                ?? Enumerable.Empty<JObject>())
                .Where(i => (int)i["time"] >= param.StartTime && (int)i["time"] <= param.EndTime)
                .ToList();
            string[] keyColumn = new[] { "", "", "" };
            foreach (string pair in (param.ExtParam ?? "").Split(';'))
            {
                if (pair.StartsWith("PiecewiseKey="))
                {
                    keyColumn[1] = pair.Substring("PiecewiseKey=".Length);
                }
                else if (pair.StartsWith("ExtendGreeks="))
                {
                    keyColumn[2] = pair.Substring("ExtendGreeks=".Length);
                }
            }
            switch (dataType)
            {
                case 3:
                    return new PriceByVolume(param.Symbol, param.StartTime, param.EndTime, items);
                case 4:
                case 9:
                    return new TechanicalAnalysis(param.Symbol, param.StartTime, param.EndTime, items,
                        (int)eTCE_TechnicalDataField.tceTech_MinK_Key, keyColumn);
                case 5:
                case 19:
                    return new TechanicalAnalysis(param.Symbol, param.StartTime, param.EndTime, items,
                        (int)eTCE_TechnicalDataField.tceTech_DayK_Key, keyColumn);
                default:
                    return new TimeAndSales(param.Symbol, param.StartTime, param.EndTime, items, keyColumn);
            }
        }
    }
}
