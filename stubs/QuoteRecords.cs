// Stand-in for the quote API library (TCQuoteWrapperAPILib): the API object the service talks to,
// the request parameters, and the quote, Greeks, user-defined, snapshot and history records it
// hands back. The records read their values from the quote host's data file (QuoteHost.cs).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TCQuoteWrapperAPILib
{
    /// <summary>
    /// Serves quote, Greeks, user-defined and history records as thin views over JSON objects: each
    /// property looks up the key of its own name through RecordFields (the HV_ properties use
    /// hyphenated keys such as "HV-w4"), so every read goes to the object passed to the
    /// constructor. GetValueFromIndex and GetStringFromIndex turn the index into its decimal text,
    /// so index 12 reads key "12". History batches keep their item list, and GetItem fills a
    /// caller-owned item from Items[index], overwriting whatever the previous call put there.
    /// GetItemData answers only for the batch's own key field, so PriceByVolume, built with field
    /// -1 and an empty column, returns "" on every call.
    /// </summary>
    public delegate void CommandMsgEventHandler(int msgType, int msgCode, string msgContent);

    public delegate void QuoteDataEventHandler(int symbolType, int dataType, object quoteData);

    public delegate void QuoteDataSynEventHandler(int symbolType, int dataType, object quoteData, string strModified);

    public delegate void SetTopicEventHandler(string strTopic, int lParam, string strParam, ref object pvParam);

    public delegate void UserAppConfigEventHandler(string queryKey, string appConfig);

    /// <summary>
    /// The request data types.
    /// </summary>
    public enum ApiParam
    {
        EF_RealQryData = 1,
        EF_Kline = 2,
        EF_PKline = 3,
        EF_MinK = 4,
        EF_DayK = 5,
        EF_GreeksRealQryData = 6,
        EF_Greeks1MRawQry = 7,
        EF_GreeksRawData = 9,
        EF_HistoryTickData = 10,
        EF_GreeksRawDataDay = 19,
        EF_SecGreeksRawData = 20,
        EF_SecKLine = 700
    }

    public enum eTCE_SymbolInputType
    {
        /// <summary>
        /// SymbolLookup maps a raw exchange code to its symbol.
        /// </summary>
        tceSYM_SYMBOL = -3
    }

    public enum eTCE_1SecDataField
    {
        tce1Key = 0
    }

    public enum eTCE_TechnicalDataField
    {
        tceTech_MinK_Key = 0,
        tceTech_DayK_Key = 1
    }

    /// <summary>
    /// The ExtendGreeks selector of day volatility series.
    /// </summary>
    public enum eTCE_TechnicalDataOLOption
    {
        tceTech_OLOption_Call = 1,
        tceTech_OLOption_PCRatio = 2,
        tceTech_OLOption_Put = 3
    }

    public class DataParameters
    {
        public int SecurityType;
        public double StrikePrice;
        public double StrikePrice2;
        public int StartTime;
        public int EndTime;
        public int OnlyCache;
        public string Symbol;
        public string GreeksType;
        public string Security;
        public string Exchange;
        public string Month;
        public string Month2;
        public string CallPut;
        public string CallPut2;
        public string ExtParam;
    }

    /// <summary>
    /// Reads named values of a data-file record: an absent number is long.MinValue (0 for int
    /// fields), an absent text is empty.
    /// </summary>
    internal static class RecordFields
    {
        public static long Long(JObject record, string name)
        {
            JToken token = record[name];
            return token == null || token.Type == JTokenType.Null ? long.MinValue : (long)token;
        }

        public static int Int(JObject record, string name)
        {
            JToken token = record[name];
            return token == null || token.Type == JTokenType.Null ? 0 : (int)token;
        }

        public static string Text(JObject record, string name)
        {
            JToken token = record[name];
            return token == null || token.Type == JTokenType.Null ? "" : (string)token;
        }
    }

    /// <summary>
    /// A live record: named fields, and numbered fields read by index.
    /// </summary>
    public abstract class QuoteRecord
    {
        private readonly JObject _fields;

        protected QuoteRecord(string symbol, JObject fields)
        {
            Symbol = symbol;
            _fields = fields;
        }

        public string Symbol { get; }

        public long GetValueFromIndex(int index) => L(index.ToString());

        protected long L(string name) => RecordFields.Long(_fields, name);

        protected int I(string name) => RecordFields.Int(_fields, name);

        protected string S(string name) => RecordFields.Text(_fields, name);
    }

    public class QuoteDataStock : QuoteRecord
    {
        public QuoteDataStock(string symbol, JObject fields)
            : base(symbol, fields)
        {
        }

        public long Ask => L(nameof(Ask));
        public long Bid => L(nameof(Bid));
        public long TradingPrice => L(nameof(TradingPrice));
        public int FilledTime => I(nameof(FilledTime));
        public int TradeQuantity => I(nameof(TradeQuantity));
        public long TradeVolume => L(nameof(TradeVolume));
        public int SecurityType => I(nameof(SecurityType));
        public long Ask1 => L(nameof(Ask1));
        public long Ask2 => L(nameof(Ask2));
        public long Ask3 => L(nameof(Ask3));
        public long Ask4 => L(nameof(Ask4));
        public long Ask5 => L(nameof(Ask5));
        public long Ask6 => L(nameof(Ask6));
        public long Ask7 => L(nameof(Ask7));
        public long Ask8 => L(nameof(Ask8));
        public long Ask9 => L(nameof(Ask9));
        public int AskVolume => I(nameof(AskVolume));
        public int AskVolume1 => I(nameof(AskVolume1));
        public int AskVolume2 => I(nameof(AskVolume2));
        public int AskVolume3 => I(nameof(AskVolume3));
        public int AskVolume4 => I(nameof(AskVolume4));
        public int AskVolume5 => I(nameof(AskVolume5));
        public int AskVolume6 => I(nameof(AskVolume6));
        public int AskVolume7 => I(nameof(AskVolume7));
        public int AskVolume8 => I(nameof(AskVolume8));
        public int AskVolume9 => I(nameof(AskVolume9));
        public long Bid1 => L(nameof(Bid1));
        public long Bid2 => L(nameof(Bid2));
        public long Bid3 => L(nameof(Bid3));
        public long Bid4 => L(nameof(Bid4));
        public long Bid5 => L(nameof(Bid5));
        public long Bid6 => L(nameof(Bid6));
        public long Bid7 => L(nameof(Bid7));
        public long Bid8 => L(nameof(Bid8));
        public long Bid9 => L(nameof(Bid9));
        public int BidVolume => I(nameof(BidVolume));
        public int BidVolume1 => I(nameof(BidVolume1));
        public int BidVolume2 => I(nameof(BidVolume2));
        public int BidVolume3 => I(nameof(BidVolume3));
        public int BidVolume4 => I(nameof(BidVolume4));
        public int BidVolume5 => I(nameof(BidVolume5));
        public int BidVolume6 => I(nameof(BidVolume6));
        public int BidVolume7 => I(nameof(BidVolume7));
        public int BidVolume8 => I(nameof(BidVolume8));
        public int BidVolume9 => I(nameof(BidVolume9));
        public long ClosingPrice => L(nameof(ClosingPrice));
        public string Exchange => S(nameof(Exchange));
        public int FlagOfBuySell => I(nameof(FlagOfBuySell));
        public long HighPrice => L(nameof(HighPrice));
        public long LowerLimitPrice => L(nameof(LowerLimitPrice));
        public long LowPrice => L(nameof(LowPrice));
        public long OpeningPrice => L(nameof(OpeningPrice));
        public long ReferencePrice => L(nameof(ReferencePrice));
        public int TotalAskCount => I(nameof(TotalAskCount));
        public int TotalAskVolume => I(nameof(TotalAskVolume));
        public int TotalBidCount => I(nameof(TotalBidCount));
        public int TotalBidVolume => I(nameof(TotalBidVolume));
        public int TradeDate => I(nameof(TradeDate));
        public long UpperLimitPrice => L(nameof(UpperLimitPrice));
        public long YClosedPrice => L(nameof(YClosedPrice));
        public long YTradeVolume => L(nameof(YTradeVolume));
        public long Change => L(nameof(Change));
        public int AskSize => I(nameof(AskSize));
        public int BidSize => I(nameof(BidSize));
        public int CloseTime => I(nameof(CloseTime));
        public string ExchangeName => S(nameof(ExchangeName));
        public int OpenTime => I(nameof(OpenTime));
        public int PreciseTime => I(nameof(PreciseTime));
        public string Security => S(nameof(Security));
        public string SecurityName => S(nameof(SecurityName));
    }

    public class QuoteDataFuture : QuoteDataStock
    {
        public QuoteDataFuture(string symbol, JObject fields)
            : base(symbol, fields)
        {
        }

        public string Month => S(nameof(Month));
        public long TickSize => L(nameof(TickSize));
        public int BeginDate => I(nameof(BeginDate));
        public long Deposit => L(nameof(Deposit));
        public int EndDate => I(nameof(EndDate));
        public int OpenInterest => I(nameof(OpenInterest));
        public long SettlementPrice => L(nameof(SettlementPrice));
        public int YOpenInterest => I(nameof(YOpenInterest));
        public long BestAsk => L(nameof(BestAsk));
        public long BestBid => L(nameof(BestBid));
        public int BestAskVolume => I(nameof(BestAskVolume));
        public int BestBidVolume => I(nameof(BestBidVolume));
        public int BuyCount => I(nameof(BuyCount));
        public int ExpiryDate => I(nameof(ExpiryDate));
        public long FirstDerivedAsk => L(nameof(FirstDerivedAsk));
        public int FirstDerivedAskVolume => I(nameof(FirstDerivedAskVolume));
        public long FirstDerivedBid => L(nameof(FirstDerivedBid));
        public int FirstDerivedBidVolume => I(nameof(FirstDerivedBidVolume));
        public int SellCount => I(nameof(SellCount));
        public int YTradeDate => I(nameof(YTradeDate));
    }

    public class QuoteDataOption : QuoteDataFuture
    {
        public QuoteDataOption(string symbol, JObject fields)
            : base(symbol, fields)
        {
        }

        public string Future => S(nameof(Future));
        public string TradeSymbol => S(nameof(TradeSymbol));
        public string SetPRIADJ => S(nameof(SetPRIADJ));
        public string Underlying => S(nameof(Underlying));
        public string CallPut => S(nameof(CallPut));
        public string OptionStyle => S(nameof(OptionStyle));
        public string GetStringItem(string name) => S(name);
    }

    public class OptionGreeks : QuoteRecord
    {
        public OptionGreeks(string symbol, string greeksType, JObject fields)
            : base(symbol, fields)
        {
            GreeksType = greeksType;
        }

        public string GreeksType { get; }

        public long GetGreeksValue(string name) => L(name);

        public long Ask => L(nameof(Ask));
        public long Bid => L(nameof(Bid));
        public long PreciseTime => L(nameof(PreciseTime));
        public long BIV => L(nameof(BIV));
        public long Delta => L(nameof(Delta));
        public long ExtVal => L(nameof(ExtVal));
        public long Gamma => L(nameof(Gamma));
        public long HV_W13 => L("HV-w13");
        public long HV_W26 => L("HV-w26");
        public long HV_W4 => L("HV-w4");
        public long HV_W52 => L("HV-w52");
        public long HV_W8 => L("HV-w8");
        public long ImpVol => L(nameof(ImpVol));
        public long PreImpVol => L(nameof(PreImpVol));
        public long IntVal => L(nameof(IntVal));
        public long Last => L(nameof(Last));
        public long Margin => L(nameof(Margin));
        public long OI => L(nameof(OI));
        public long TradingHours => L(nameof(TradingHours));
        public long PreOI => L(nameof(PreOI));
        public long Rho => L(nameof(Rho));
        public long SIV => L(nameof(SIV));
        public long TheoVal => L(nameof(TheoVal));
        public long Theta => L(nameof(Theta));
        public long TradingDay => L(nameof(TradingDay));
        public long UndOI => L(nameof(UndOI));
        public long UndVol => L(nameof(UndVol));
        public long Vega => L(nameof(Vega));
        public long VIX => L(nameof(VIX));
        public long Vol => L(nameof(Vol));
    }

    public class UsedefQuote : QuoteRecord
    {
        public UsedefQuote(string symbol, JObject fields)
            : base(symbol, fields)
        {
        }

        public string GetStringFromIndex(int index) => S(index.ToString());
    }

    /// <summary>
    /// A table of texts, e.g. a snapshot's JSON array in row 0, column 0.
    /// </summary>
    public class GeneralData
    {
        private readonly string[][] _rows;

        public GeneralData(params string[][] rows)
        {
            _rows = rows;
        }

        public string GetItemString(int row, int column) => _rows[row][column];
    }

    /// <summary>
    /// A history reply: the records of one symbol within the requested time range, with the
    /// request's key column (index 1 the PiecewiseKey, index 2 the ExtendGreeks).
    /// </summary>
    public abstract class HistoryBatch
    {
        private readonly int _keyField;
        private readonly string[] _keyColumn;

        protected HistoryBatch(string symbol, int startTime, int endTime, List<JObject> items, int keyField, string[] keyColumn)
        {
            Symbol = symbol;
            StartTime = startTime;
            EndTime = endTime;
            Items = items;
            _keyField = keyField;
            _keyColumn = keyColumn;
        }

        public string Symbol { get; }
        public int StartTime { get; }
        public int EndTime { get; }
        public int ItemCount => Items.Count;

        protected List<JObject> Items { get; }

        public string GetItemData(int field, int index)
        {
            return field == _keyField && index < _keyColumn.Length ? _keyColumn[index] : "";
        }
    }

    public class TimeAndSales : HistoryBatch
    {
        public TimeAndSales(string symbol, int startTime, int endTime, List<JObject> items, string[] keyColumn)
            : base(symbol, startTime, endTime, items, (int)eTCE_1SecDataField.tce1Key, keyColumn)
        {
        }

        public void GetItem(int index, TimeAndSalesItem item) => item.Fill(Items[index], index);
    }

    public class TimeAndSalesItem
    {
        private JObject _record;

        public long Ask { get; private set; }
        public long Bid { get; private set; }
        public long TradingPrice { get; private set; }
        public int Date { get; set; }
        public int FilledTime { get; set; }
        public int ItemIndex { get; private set; }
        public int TradeQuantity { get; private set; }
        public long TradeVolume { get; private set; }

        public long GetItemValue(string name) => RecordFields.Long(_record, name);

        internal void Fill(JObject record, int index)
        {
            _record = record;
            Ask = RecordFields.Long(record, nameof(Ask));
            Bid = RecordFields.Long(record, nameof(Bid));
            TradingPrice = RecordFields.Long(record, nameof(TradingPrice));
            Date = RecordFields.Int(record, nameof(Date));
            FilledTime = RecordFields.Int(record, nameof(FilledTime));
            ItemIndex = index;
            TradeQuantity = RecordFields.Int(record, nameof(TradeQuantity));
            TradeVolume = RecordFields.Long(record, nameof(TradeVolume));
        }
    }

    /// <summary>
    /// Price levels of a symbol with the volume traded at each.
    /// </summary>
    public class PriceByVolume : HistoryBatch
    {
        public PriceByVolume(string symbol, int startTime, int endTime, List<JObject> items)
            : base(symbol, startTime, endTime, items, -1, new string[0])
        {
        }

        public long GetPrice(int index) => RecordFields.Long(Items[index], "Price");

        public long GetVolume(int index) => RecordFields.Long(Items[index], "Volume");
    }

    public class TechanicalAnalysis : HistoryBatch
    {
        public TechanicalAnalysis(string symbol, int startTime, int endTime, List<JObject> items, int keyField, string[] keyColumn)
            : base(symbol, startTime, endTime, items, keyField, keyColumn)
        {
        }

        public void GetItem(int index, TechanicalAnalysisItem item) => item.Fill(Items[index], index);
    }

    public class TechanicalAnalysisItem
    {
        private JObject _record;

        public long Open { get; private set; }
        public long High { get; private set; }
        public long Low { get; private set; }
        public long Close { get; private set; }
        public long Volume { get; private set; }
        public long UpTick { get; private set; }
        public long DownTick { get; private set; }
        public long UpVolume { get; private set; }
        public long DownVolume { get; private set; }
        public long UnchVolume { get; private set; }
        public int Date { get; private set; }
        public int Time { get; private set; }
        public int ItemIndex { get; private set; }

        public long GetOptValue(string name) => RecordFields.Long(_record, name);

        internal void Fill(JObject record, int index)
        {
            _record = record;
            Open = RecordFields.Long(record, nameof(Open));
            High = RecordFields.Long(record, nameof(High));
            Low = RecordFields.Long(record, nameof(Low));
            Close = RecordFields.Long(record, nameof(Close));
            Volume = RecordFields.Long(record, nameof(Volume));
            UpTick = RecordFields.Long(record, nameof(UpTick));
            DownTick = RecordFields.Long(record, nameof(DownTick));
            UpVolume = RecordFields.Long(record, nameof(UpVolume));
            DownVolume = RecordFields.Long(record, nameof(DownVolume));
            UnchVolume = RecordFields.Long(record, nameof(UnchVolume));
            Date = RecordFields.Int(record, nameof(Date));
            Time = RecordFields.Int(record, nameof(Time));
            ItemIndex = index;
        }
    }
}
