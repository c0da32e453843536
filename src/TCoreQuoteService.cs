/*
 * Builds and serves the symbol catalog for a TCore quote connection, and holds the state that its
 * quote and history handling share. The constructor resolves host services through the service
 * locator, creates named event stores and work sets, points the static workers at the instance,
 * hooks the quote API events and connects. When the API reports a classification update, a
 * background task rebuilds the static symbol maps under a write lock. It walks the futures,
 * options and stock trees level by level through GetSymbolClassifications, then marks the service
 * ready, raises ServiceReady, publishes the update event and raises SymbolInfoUpdate. Many maps,
 * queues, workers and the API handle are static, so all instances share them, and the most
 * recently constructed instance is the one the workers and the API field refer to.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Concurrent;
using CommonServiceLocator;
using Puzzle.Predefine;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Interfaces.Infrastructure;
using TCQuoteWrapperAPILib;
using static TCoreAPI.Util;
using IDedicatedEventService = Puzzle.Interfaces.Infrastructure.IDedicatedEventService;
using IDedicatedEventServiceFactory = Puzzle.Interfaces.Infrastructure.IDedicatedEventServiceFactory;
using IMassiveEventService = Puzzle.Predefine.Interfaces.Infrastructure.IMassiveEventService;
using System.Text.RegularExpressions;

namespace TCoreQuoteService
{
    /// <summary>
    /// TCore 行情
    /// </summary>
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        #region Const & Static

        /// <summary>
        /// These are the top-level names passed as the first argument of every
        /// GetSymbolClassifications call. LoadAllSymbolInfos hands FUT, OPT and STK to LoadFutures,
        /// LoadOption and LoadStock in that order, and each name is also stored as ClissifyName on
        /// the exchange and class objects built from it.
        /// </summary>
        private const string Futures_Symbol_Source = "FUT";
        private const string Option_Symbol_Source = "OPT";
        private const string Stock_Symbol_Source = "STK";

        /// <summary>
        /// The lock is static, so one lock covers the static symbol maps for every instance.
        /// LoadAllSymbolInfos holds the write side for the whole clear-and-reload, so any reader
        /// that takes the read side waits until the rebuild has finished.
        /// </summary>
        private static readonly ReaderWriterLockSlim readerWriterLockSlim = new ReaderWriterLockSlim();

        /// <summary>
        /// 虛擬商品字眼
        /// </summary>
        private static readonly HashSet<string> virtualKeywords = new HashSet<string>()
        {
            "HOT", "HOT1", "HOT2"
        };

        /// <summary>
        /// 指数商品字眼
        /// </summary>
        private static readonly HashSet<string> indexKeywords = new HashSet<string>()
        {
            "INDEX"
        };

        /// <summary>
        /// 交易所商品种类 对应交易所
        /// </summary>
        private static readonly Dictionary<SymbolType, HashSet<ExchangeInfo>> symbolTypeExchangeInfosMap
            = new Dictionary<SymbolType, HashSet<ExchangeInfo>>();

        /// <summary>
        /// 交易所代码 对应交易所
        /// </summary>
        private static readonly Dictionary<string , HashSet<ExchangeInfo>> classifyExchangeInfosMap
            = new Dictionary<string , HashSet<ExchangeInfo>>();

        /// <summary>
        /// 交易所商品种类 对应交易所商品分类
        /// </summary>
        private static readonly Dictionary<SymbolType, HashSet<ClassTypeInfo>> symbolTypeClassInfosMap
            = new Dictionary<SymbolType, HashSet<ClassTypeInfo>>();

        /// <summary>
        /// 交易所代码 对应交易所商品分类
        /// </summary>
        private static readonly Dictionary<string, ClassTypeInfo> exchangeCodeClassInfosMap
            = new Dictionary<string, ClassTypeInfo>();

        /// <summary>
        /// 商品代码 对应商品
        /// </summary>
        private static readonly Dictionary<string, SymbolInfoBase> allSymbolMap
            = new Dictionary<string, SymbolInfoBase>();

        /// <summary>
        /// 月主力代码表，存Symbol
        /// </summary>
        private static readonly HashSet<string> hotMonthHashSet = new HashSet<string>()
        {

        };

        private static readonly Dictionary<string, InstrumentInfo> infoDictionary = new Dictionary<string, InstrumentInfo>();

        private static readonly Dictionary<string, string> adjDictionary = new Dictionary<string, string>();

        private const string OPTION_TYPE_C = "C";
        private const string OPTION_TYPE_P = "P";

        /// <summary>
        /// These three letters are the same ones symbolCodeRegex accepts as the second segment of a
        /// code, as in a code starting "TC.F.".
        /// </summary>
        private const string SYMBOL_TYPE_S = "S";
        private const string SYMBOL_TYPE_F = "F";
        private const string SYMBOL_TYPE_O = "O";

        /// <summary>
        /// Symbol codes are dot-separated. LoadOption splits codes on the same character with
        /// Split('.').
        /// </summary>
        private static readonly string[] TCoreSymbolSplitCharArray = new[] { "." };
        /// <summary>
        /// GetSymbolClassifications responses use "&amp;@" between rows and "=@" between the two
        /// columns of a row. GetRows and GetRowData split with these arrays, which hold the same
        /// text as TCORE_ROWS_SPLIT_CHAR and TCORE_COLUMNS_SPLIT_CHAR.
        /// </summary>
        private static readonly string[] TCoreRowsSplitCharArray = new[] { "&@" };
        private static readonly string[] TCoreColumnsSplitCharArray = new[] { "=@" };

        /// <summary>
        /// This is built by a static initializer, so the service locator must already be configured
        /// when the class is first touched; if the lookup throws, the type fails to initialize. It
        /// is published once after each successful reload.
        /// </summary>
        private static readonly IEventPlatform symbolInfoUpdateEventPlatform
            = ServiceLocator.Current.GetInstance<IEventPlatformFactory>()
                .CreateNotifyEventPlatform(PredefineEvent.SymbolInfoUpdateEvent);

        //交易所规则
        private static readonly Regex exchangeRegex = new Regex(@"^[A-Z]{1,3}#");

        /// <summary>
        /// 商品代码规则
        /// </summary>
        private static readonly Regex symbolCodeRegex = new Regex(@"^TC\.[SFO]\.");

        #endregion Const & Static

        #region Fields
      
        /// <summary>
        /// Holds the ServiceReady handlers. It is changed only under serviceReadyEventLock and
        /// invoked at the end of LoadAllSymbolInfos.
        /// </summary>
        private Action serviceReady;

        /// <summary>
        /// Set false at the start of each reload and true at its end, even when no symbol was
        /// loaded. The ServiceReady add accessor reads it to decide whether to call a new handler
        /// at once.
        /// </summary>
        private bool isSymbolInfoServiceReady;

        private readonly object serviceReadyEventLock = new object();

        /// <summary>
        /// Eight uppercase hex digits of GetHashCode; for example, a hash of 42 gives "0000002A".
        /// It prefixes log lines and is appended to the work set and store names, so each instance
        /// registers its own names.
        /// </summary>
        private string _shortID;

        // Option quotes by symbol, and Greeks by "symbol,greeksType", updated in place.
        private readonly Dictionary<string, QuoteData> _dctQuoteData = new Dictionary<string, QuoteData>();
        private readonly Dictionary<string, GreeksData> _dctGreeksData = new Dictionary<string, GreeksData>();

        // Display text caches: per symbol and raw value, and per rounded Greeks value. The quote
        // threads share them.
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<long, string>> _dctConvertToDsp = new ConcurrentDictionary<string, ConcurrentDictionary<long, string>>();
        private readonly ConcurrentDictionary<string, string> _dctGreeksConvertToDsp = new ConcurrentDictionary<string, string>();

        // History batches, keyed "symbol,start,end" or "symbol,piecewiseKey,end".
        private readonly Dictionary<string, TechanicalAnalysis> dict_minK = new Dictionary<string, TechanicalAnalysis>();
        /// <summary>
        /// These batch maps are per instance, unlike the static queues and workers further down, so
        /// two service instances keep separate history caches.
        /// </summary>
        private readonly Dictionary<string, TechanicalAnalysis> dict_dayK = new Dictionary<string, TechanicalAnalysis>();
        private readonly Dictionary<string, TechanicalAnalysis> dict_dayIv = new Dictionary<string, TechanicalAnalysis>();
        private readonly Dictionary<string, TechanicalAnalysis> dict_dayPCRatio = new Dictionary<string, TechanicalAnalysis>();
        private readonly Dictionary<string, TechanicalAnalysis> dict_minGreeks = new Dictionary<string, TechanicalAnalysis>();
        private readonly Dictionary<string, TechanicalAnalysis> dict_minIv = new Dictionary<string, TechanicalAnalysis>();
        private readonly Dictionary<string, TechanicalAnalysis> dict_minPCRatio = new Dictionary<string, TechanicalAnalysis>();
        private readonly Dictionary<string, TimeAndSales> dict_SecGreeks = new Dictionary<string, TimeAndSales>();
        private readonly Dictionary<string, TimeAndSales> dict_SecIv = new Dictionary<string, TimeAndSales>();
        private readonly Dictionary<string, TimeAndSales> dict_HistoryTickData = new Dictionary<string, TimeAndSales>();
        private readonly Dictionary<string, TimeAndSales> dict_matchListData = new Dictionary<string, TimeAndSales>();
        private readonly Dictionary<string, PriceByVolume> dict_priceListData = new Dictionary<string, PriceByVolume>();

        // Snapshots by "product,yyyyMMdd", then by leg symbol.
        private readonly Dictionary<string, Dictionary<string, QuoteData>> dict_date_symbol_snap_quote = new Dictionary<string, Dictionary<string, QuoteData>>();
        private readonly Dictionary<string, Dictionary<string, GreeksData>> dict_date_symbol_snap_greeks = new Dictionary<string, Dictionary<string, GreeksData>>();

        #endregion

        #region Property

        /// <summary>
        /// A handler added while the catalog is ready is called once, at once, on the adding thread
        /// and after the lock is released, so a late subscriber still learns that the service is
        /// ready. Every handler is also called again after each later reload. A handler added
        /// during a reload, while the flag is false, is only called when that reload ends.
        /// </summary>
        public event Action ServiceReady
        {
            add
            {
                lock (serviceReadyEventLock)
                {
                    serviceReady += value;
                }
                if (IsSymbolInfoServiceReady && value != null)
                {
                    value();
                }
            }
            remove
            {
                lock (serviceReadyEventLock)
                {
                    serviceReady -= value;
                }
            }
        }

        /// <summary>
        /// 讯息主机连线后，并且商品资讯载入完成
        /// </summary>
        public bool IsSymbolInfoServiceReady
        {
            get
            {
                return isSymbolInfoServiceReady;
            }
            set
            {
                isSymbolInfoServiceReady = value;
            }
        }

        /// <summary>
        /// Raised after each successful reload, after the platform event has been published. It is
        /// not raised when the reload task faults.
        /// </summary>
        public event Action SymbolInfoUpdate;

        #endregion

        #region Methods

        /// <summary>
        /// The host creates the service: it resolves the host services, creates the work sets
        /// and their stores, hands itself to the static workers, registers the quote API
        /// handlers and connects.
        /// </summary>
        public TCoreQuoteService()
        {
            // ServiceLocator.Current must be set up before construction. The log manager is used
            // by every later step, including the error paths of the reload.
            _logManager = ServiceLocator.Current.GetInstance<ICommonLogs>();
            _gobalSetting = ServiceLocator.Current.GetInstance<IGobalSetting>();
            _dsFactory = ServiceLocator.Current.GetInstance<IDedicatedEventServiceFactory>();

            _shortID = GetHashCode().ToString("X8");
            _quoteWorkSetID = "TCoreQuoteWorkSet." + _shortID;
            _quoteStoreID = "TCoreQuoteStore." + _shortID;
            _quoteHistoryWorkSetID = "TCoreQuoteHistoryWorkSet." + _shortID;
            _quoteHistoryStoreID = "TCoreQuoteHistoryStore." + _shortID;

            // Each store is created with its handler first and then wrapped by a massive event
            // service under the matching work set ID, so a store must exist before its work set.
            _quoteStore = _dsFactory.CreateDedicatedEventService(_quoteStoreID, ProcessTask);
            _quoteWorkSet = _dsFactory.CreateMassiveEventService(_quoteWorkSetID, _quoteStore);
            _quoteHistoryStore = _dsFactory.CreateDedicatedEventService(_quoteHistoryStoreID, OnQuoteHistoryStoreTask);
            _quoteHistoryWorkSet = _dsFactory.CreateMassiveEventService(_quoteHistoryWorkSetID, _quoteHistoryStore);

            // These objects are static and created only when still null, so the first instance
            // creates them and later instances share the same lock and dictionaries.
            _converterLock_ = _converterLock_ ?? new ReaderWriterLock();
            _convertDict_ = _convertDict_ ?? new Dictionary<string, decimal>();
            _QuoteUpdateDict_ = _QuoteUpdateDict_ ?? new Dictionary<string, string>();
            _GreeksUpdateDict_ = _GreeksUpdateDict_ ?? new Dictionary<string, string>();

            // Both workers are static. Assigning Param makes their tasks, UnSubExpiredSymbol and
            // UpdateQuote, act on this instance, so each newly constructed instance replaces the
            // one set before it.
            worker.Param = this;
            qUptWorker.Param = this;

            // The API handle is static and replaced by each new instance. All handlers are
            // attached before Connect, so events raised once the connection starts find them in
            // place.
            _quoteApi = new TCQuoteAPIEx();
            _quoteApi.OnCommandMsg += QuoteAPI_OnCommandMsg;
            _quoteApi.OnGeneralServiceUpdate += QuoteAPI_OnGeneralServiceUpdate;
            _quoteApi.OnQuoteData += QuoteAPI_OnQuoteData;
            _quoteApi.OnQuoteDataSyn += QuoteAPI_OnQuoteDataSyn;
            _quoteApi.OnSymbolClassificationsUpdate += QuoteAPI_OnSymbolClassificationsUpdate;
            _quoteApi.OnSetTopic += QuoteAPI_OnSetTopic;
            _quoteApi.OnUserAppConfig += QuoteAPI_OnUserAppConfig;
            _quoteApi.OnSymbolLookupUpdate += QuoteAPI_OnSymbolLookupUpdate;
            _quoteApi.OnInstrumentInfoUpdate += QuoteAPI_OnInstrumentInfoUpdate;
            _quoteApi.OnProductCurrencyUpdate += QuoteAPI_OnProductCurrencyUpdate;
            Connect(_quoteApi);
        }

        /// <summary>
        /// The subscription worker's task: it drains SubUnsubQueue for the service it was given.
        /// </summary>
        internal static void UnSubExpiredSymbol(object param)
        {
            // The cast throws InvalidCastException if param holds anything other than a
            // TCoreQuoteService; a null param passes through the cast as null.
            DequeueSubUnsub((TCoreQuoteService)param);
        }

        /// <summary>
        /// The quote update worker's task: it hands the coalesced updates to the service's host.
        /// </summary>
        private static void UpdateQuote(object param)
        {
            // The same cast rule applies here: the worker's Param must be a TCoreQuoteService or
            // null.
            DoQuoteUpdate((TCoreQuoteService)param);
        }

        /// <summary>
        /// Runs the rebuild on a thread-pool task so that the API callback returns at once. The
        /// surrounding catch only sees errors from scheduling the task; errors from the rebuild
        /// itself show up in the continuation.
        /// </summary>
        private void QuoteAPI_OnSymbolClassificationsUpdate()
        {
            try
            {
                _logManager.Info(string.Format("[{0}] SymbolInfoService QuoteAPI_OnSymbolClassificationsUpdate", _shortID));
                Task.Factory.StartNew(() =>
                {
                    LoadAllSymbolInfos();
                }).ContinueWith((task) =>
                 {
                     // A failed reload is logged and announces nothing.
                     if (task.IsFaulted)
                     {
                         // task.Exception is an AggregateException wrapping what
                         // LoadAllSymbolInfos threw, such as a failing top-level
                         // GetSymbolClassifications call that sits outside the per-exchange try
                         // blocks.
                         _logManager.Error(this, task.Exception);
                         return;
                     }
                     symbolInfoUpdateEventPlatform.Publish();

                     // Copying the delegate first means a handler removed by another thread
                     // between the null check and the call cannot cause a null invocation.
                     var temp = this.SymbolInfoUpdate;
                     if (temp != null)
                     {
                         temp();
                     }
                 }
                );
            }
            catch (Exception exp)
            {
                _logManager.Error(this, exp);
            }
        }

        private void LoadAllSymbolInfos()
        {
            try
            {
                // This property is static, so after each reload SymbolInfoBase.SymbolInfoService
                // holds whichever instance ran it last.
                SymbolInfoBase.SymbolInfoService = this;

                // The ready flag is cleared only after the write lock is held, so a ServiceReady
                // subscriber added during the rebuild is not called while the maps are half built.
                readerWriterLockSlim.EnterWriteLock();
                this.IsSymbolInfoServiceReady = false;
                // Every SymbolInfoBase, ExchangeInfo and ClassTypeInfo is rebuilt rather than
                // updated. Objects from an earlier load are therefore no longer in these five
                // collections after this point.
                allSymbolMap.Clear();
                symbolTypeExchangeInfosMap.Clear();
                symbolTypeClassInfosMap.Clear();
                exchangeCodeClassInfosMap.Clear();
                hotMonthHashSet.Clear();

                // The order matters because CreateSymbolInfoBase reuses any code already in
                // allSymbolMap. A code met by an earlier loader keeps the Name, ExchangeInfo and
                // ClassTypeInfo it got first; later trees only add it to their own class sets and
                // refresh its display names.
                LoadFutures(Futures_Symbol_Source);
                LoadOption(Option_Symbol_Source);
                LoadStock(Stock_Symbol_Source);

                // An empty catalog is only logged. The flag still becomes true and ServiceReady
                // still fires.
                if (allSymbolMap.Count == 0)
                {
                    _logManager.Error(string.Format("[{0}] SymbolInfoService loadsymbol no data.", _shortID));
                }

                this.IsSymbolInfoServiceReady = true;
            }
            finally
            {
                // EnterWriteLock can throw before it takes the lock, so the exit is guarded to
                // avoid calling ExitWriteLock on a lock this thread does not hold.
                if (readerWriterLockSlim.IsWriteLockHeld)
                {
                    readerWriterLockSlim.ExitWriteLock();
                }
            }

            // Handlers run after the write lock is released, so a handler that takes the read lock
            // on this thread does not trip lock recursion. If one handler throws, the handlers
            // after it in the list are not called, but the error is logged and the task still
            // completes normally, so the update event is still published.
            try
            {
                if (serviceReady != null)
                {
                    serviceReady();
                }
            }
            catch (Exception exp)
            {
                _logManager.Error(this, exp);
            }
        }

        private void LoadStock(string loadName)
        {
            // Stock takes three levels: exchanges from loadName alone, then classification types
            // for each exchange, then rows for each type. Those third-level rows go straight to
            // CreateSymbolInfoBase, one level less than futures and options.
            var exchangeListString = _quoteApi.GetSymbolClassifications(loadName, string.Empty, string.Empty, string.Empty, string.Empty);
            _logManager.Debug(this, "[GetSymbolClassifications] " + loadName + " " + exchangeListString);
            // GetRowData is lazy, so rows are split only as the foreach walks them.
            var exchangeRows = GetRowData(GetRows(exchangeListString));

            foreach (var exchangeRow in exchangeRows)
            {
                // A failure anywhere under one exchange is logged with the exchange code, and the
                // loop moves on. Symbols already added for that exchange stay in allSymbolMap, but
                // the exchange itself is not put into symbolTypeExchangeInfosMap.
                try
                {
                    // SymbolType starts as Stock, but CreateSymbolInfoBase overwrites it with the
                    // type of each symbol it handles. It ends as the type of the last matching
                    // code, or stays Stock if no row matched.
                    ExchangeInfo exchangeInfo = new ExchangeInfo()
                        {
                            Code = exchangeRow.Item1,
                            Name = exchangeRow.Item2,
                            ClissifyName = loadName,
                            SymbolType = SymbolType.Stock
                        };

                    // Each query uses the codes from the response rows, not exchangeInfo.Code or
                    // classInfo.Code, which CreateSymbolInfoBase may rewrite while this loop runs.
                    var classificationTypeListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, string.Empty, string.Empty, string.Empty);
                    var classificationTypeRows = GetRowData(GetRows(classificationTypeListString));
                    foreach (var classificationTypeRow in classificationTypeRows)
                    {
                        // The blank ExchangeInfo is a placeholder until the rows of this type are
                        // processed. Symbols still get the real exchange, because
                        // CreateSymbolInfoBase receives exchangeInfo as its own argument.
                        ClassTypeInfo classInfo = new ClassTypeInfo()
                        {
                            Code = classificationTypeRow.Item1,
                            Name = classificationTypeRow.Item2,
                            ClissifyName = loadName,
                            ExchangeInfo = new ExchangeInfo()
                        };

                        exchangeInfo.ClassTypeInfoHashSet.Add(classInfo);

                        var classificationListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, classificationTypeRow.Item1, string.Empty, string.Empty);
                        var classificationRows = GetRowData(GetRows(classificationListString));
                        foreach (var classificationRow in classificationRows)
                        {
                            try
                            {
                                exchangeInfo.ClassTypeInfoHashSet.Add(classInfo);
                            }
                            catch (Exception exp)
                            {
                                _logManager.Error(this, exp);
                            }

                            // Each row here is treated as a full symbol code; CreateSymbolInfoBase
                            // ignores rows that fail symbolCodeRegex.
                            CreateSymbolInfoBase(classificationRow.Item1, classificationRow.Item2, exchangeInfo, classInfo);
                        }

                        // Only now does the class point at the real exchange, so it is the real
                        // exchange that ends up in the maps below.
                        classInfo.ExchangeInfo = exchangeInfo;

                        // classInfo.SymbolType was set by CreateSymbolInfoBase from the last
                        // matching symbol. If no row matched, it keeps the value ClassTypeInfo
                        // starts with.
                        if (!symbolTypeClassInfosMap.ContainsKey(classInfo.SymbolType))
                        {
                            symbolTypeClassInfosMap.Add(classInfo.SymbolType, new HashSet<ClassTypeInfo>());
                        }
                        symbolTypeClassInfosMap[classInfo.SymbolType].Add(classInfo);

                        //这里不需要CheckVirtualAndIndex，因为分类的Type是确实值。能Check的时机是商品代码那一层.所以在CreateSymbolInfoBase做
                        var key = GetClassTypeInfoKey(exchangeInfo.Code, classInfo.Code, classInfo.SymbolType.ToString());
                        // On a repeated key the first class stays mapped and the later one is only
                        // logged. For example, exchange "AB" with class "C" of Stock type gives
                        // "AB#C#Stock".
                        if (!exchangeCodeClassInfosMap.ContainsKey(key))
                        {
                            exchangeCodeClassInfosMap.Add(key, classInfo);
                        }
                        else
                        {
                            //同交易所，同Symbol属性类型,同Symbol属性值可能会有两笔
                            _logManager.Error(string.Format("[{0}] SymbolInfoService 分類表可能有重複商品key = " + key, _shortID));
                        }
                    }

                    // The exchange is filed under the SymbolType left by its last symbol, so each
                    // pass through this loop puts it into exactly one type set.
                    if (!symbolTypeExchangeInfosMap.ContainsKey(exchangeInfo.SymbolType))
                    {
                        symbolTypeExchangeInfosMap.Add(exchangeInfo.SymbolType, new HashSet<ExchangeInfo>());
                    }
                    symbolTypeExchangeInfosMap[exchangeInfo.SymbolType].Add(exchangeInfo);
                }
                catch (Exception exp)
                {
                    _logManager.Error("LoadAllSymbolInfos Error.Classify = " + loadName
                        + " Exchange = " + exchangeRow.Item1, exp);
                }
            }
        }

        /// <summary>
        /// Futures take five levels: exchange, classification type, classification, symbol and
        /// symbol detail. Rows from the last three levels are all offered to CreateSymbolInfoBase,
        /// and only those whose first column matches symbolCodeRegex become symbols.
        /// </summary>
        private void LoadFutures(string loadName)
        {
            var exchangeListString = _quoteApi.GetSymbolClassifications(loadName, string.Empty, string.Empty, string.Empty, string.Empty);
            _logManager.Debug(this, "[GetSymbolClassifications] " + loadName + " " + exchangeListString);
            var exchangeRows = GetRowData(GetRows(exchangeListString));

            foreach (var exchangeRow in exchangeRows)
            {
                try
                {
                    ExchangeInfo exchangeInfo = new ExchangeInfo()
                        {
                            Code = exchangeRow.Item1,
                            Name = exchangeRow.Item2,
                            ClissifyName = loadName
                        };

                    var classificationTypeListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, string.Empty, string.Empty, string.Empty);
                    var classificationTypeRows = GetRowData(GetRows(classificationTypeListString));
                    foreach (var classificationTypeRow in classificationTypeRows)
                    {
                        // Unlike in LoadStock, the class points at the real exchange from the
                        // start.
                        ClassTypeInfo classInfo = new ClassTypeInfo()
                        {
                            Code = classificationTypeRow.Item1,
                            Name = classificationTypeRow.Item2,
                            ClissifyName = loadName,
                            ExchangeInfo = exchangeInfo
                        };

                        exchangeInfo.ClassTypeInfoHashSet.Add(classInfo);

                        // This checks the type code itself. A type coded HOT, HOT1 or HOT2 marks
                        // the class virtual, and one coded INDEX marks it as index. These flags
                        // decide, in CreateSymbolInfoBase, whether virtual wrappers are made and
                        // whether class codes are rewritten.
                        CheckVirtualAndIndex(classInfo, classificationTypeRow.Item1);

                        var classificationListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, classificationTypeRow.Item1, string.Empty, string.Empty);
                        var classificationRows = GetRowData(GetRows(classificationListString));
                        foreach (var classificationRow in classificationRows)
                        {
                            // The symbol list is fetched before the classification row itself goes
                            // to CreateSymbolInfoBase. The order has no effect, because the query
                            // uses row codes and not the codes that CreateSymbolInfoBase may
                            // rewrite.
                            var symbolListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, classificationTypeRow.Item1, classificationRow.Item1, string.Empty);
                            CreateSymbolInfoBase(classificationRow.Item1, classificationRow.Item2, exchangeInfo, classInfo);
                            var symbolRows = GetRowData(GetRows(symbolListString));
                            foreach (var symbolRow in symbolRows)
                            {
                                CreateSymbolInfoBase(symbolRow.Item1, symbolRow.Item2, exchangeInfo, classInfo);
                                string symbolAllString = _quoteApi.GetSymbolClassifications(loadName,
                                    exchangeRow.Item1, classificationTypeRow.Item1, classificationRow.Item1, symbolRow.Item1);
                                var symbolAllRows = GetRowData(GetRows(symbolAllString));
                                foreach (var symbolAllRow in symbolAllRows)
                                {
                                    CreateSymbolInfoBase(symbolAllRow.Item1, symbolAllRow.Item2, exchangeInfo, classInfo);
                                }
                            }
                        }

                        if (!symbolTypeClassInfosMap.ContainsKey(classInfo.SymbolType))
                        {
                            symbolTypeClassInfosMap.Add(classInfo.SymbolType, new HashSet<ClassTypeInfo>());
                        }
                        symbolTypeClassInfosMap[classInfo.SymbolType].Add(classInfo);

                        // By this point CreateSymbolInfoBase may have replaced exchangeInfo.Code
                        // and classInfo.Code with codes derived from the last symbol, so the key
                        // can differ from the codes of the response rows.
                        var key = GetClassTypeInfoKey(exchangeInfo.Code, classInfo.Code, classInfo.SymbolType.ToString());
                        // The two checks act as an if/else: a repeated key is logged, and the
                        // class mapped first stays.
                        if (exchangeCodeClassInfosMap.ContainsKey(key))
                        {
                            _logManager.Error(string.Format("[{0}] SymbolInfoService 分類表可能有重複商品key = " + key, _shortID));
                        }
                        if (!exchangeCodeClassInfosMap.ContainsKey(key))
                        {
                            exchangeCodeClassInfosMap.Add(key, classInfo);
                        }
                    }

                    if (!symbolTypeExchangeInfosMap.ContainsKey(exchangeInfo.SymbolType))
                    {
                        symbolTypeExchangeInfosMap.Add(exchangeInfo.SymbolType, new HashSet<ExchangeInfo>());
                    }
                    symbolTypeExchangeInfosMap[exchangeInfo.SymbolType].Add(exchangeInfo);
                }
                catch (Exception exp)
                {
                    _logManager.Error("LoadAllSymbolInfos Error.Classify = " + loadName
                        + " Exchange = " + exchangeRow.Item1, exp);
                }
            }
        }

        /// <summary>
        /// Options use the same five-level walk as futures, except that classification rows coded
        /// HOT, HOT1 or HOT2 are handled apart. Their symbols go into a separate virtual class, and
        /// the trade symbol of each is recorded on the real class.
        /// </summary>
        private void LoadOption(string loadName)
        {
            var exchangeListString = _quoteApi.GetSymbolClassifications(loadName, string.Empty, string.Empty, string.Empty, string.Empty);
            _logManager.Debug(this, "[GetSymbolClassifications] " + loadName + " " + exchangeListString);
            var exchangeRows = GetRowData(GetRows(exchangeListString));

            foreach (var exchangeRow in exchangeRows)
            {
                try
                {
                    ExchangeInfo exchangeInfo = new ExchangeInfo()
                        {
                            Code = exchangeRow.Item1,
                            Name = exchangeRow.Item2,
                            ClissifyName = loadName
                        };

                    var classificationTypeListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, string.Empty, string.Empty, string.Empty);

                    var classificationTypeRows = GetRowData(GetRows(classificationTypeListString));
                    foreach (var classificationTypeRow in classificationTypeRows)
                    {
                        // CheckVirtualAndIndex is not called here, so an option class is never
                        // flagged virtual or index by its type code. Virtual handling comes only
                        // from the classification rows below.
                        ClassTypeInfo optionClassInfo = new ClassTypeInfo()
                        {
                            Code = classificationTypeRow.Item1,
                            Name = classificationTypeRow.Item2,
                            ClissifyName = loadName,
                            ExchangeInfo = exchangeInfo
                        };

                        exchangeInfo.ClassTypeInfoHashSet.Add(optionClassInfo);

                        var classificationListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, classificationTypeRow.Item1, string.Empty, string.Empty);

                        var classificationRows = GetRowData(GetRows(classificationListString));
                        foreach (var classificationRow in classificationRows)
                        {
                            if (virtualKeywords.Contains(classificationRow.Item1))
                            {
                                // A new virtual class is made for each virtual row, so HOT1 and
                                // HOT2 rows yield separate classes. Each shares the real class's
                                // code and name but is added only to the exchange's set, never to
                                // symbolTypeClassInfosMap or exchangeCodeClassInfosMap.
                                ClassTypeInfo virtualOptionClassInfo = new ClassTypeInfo()
                                {
                                    Code = classificationTypeRow.Item1,
                                    Name = classificationTypeRow.Item2,
                                    ClissifyName = loadName,
                                    ExchangeInfo = exchangeInfo,
                                    IsVirtual = true,
                                    VirtualString = classificationRow.Item1
                                };
                                exchangeInfo.ClassTypeInfoHashSet.Add(virtualOptionClassInfo);

                                var symbolListString = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, classificationTypeRow.Item1, classificationRow.Item1, string.Empty);
                                var symbolRows = GetRowData(GetRows(symbolListString));
                                foreach (var symbolRow in symbolRows)
                                {
                                    string symbolAllString = _quoteApi.GetSymbolClassifications(loadName,
                                        exchangeRow.Item1, classificationTypeRow.Item1, classificationRow.Item1, symbolRow.Item1);
                                    var symbolAllRows = GetRowData(GetRows(symbolAllString));

                                    foreach (var symbolAllRow in symbolAllRows)
                                    {
                                        // The fifth dot-separated segment is taken before any
                                        // regex check, so a code such as "TC.O.A.B.C.D" gives "C".
                                        // Any row with fewer than five segments throws
                                        // IndexOutOfRangeException, and the per-exchange catch
                                        // then abandons the rest of that exchange.
                                        var tradeSymbol = symbolAllRow.Item1.Split('.')[4];  //TCore依目前API架构，只知道有HOT，但不知道是属于1还是2哪一个，所以这边都要做，才不会漏掉1或2的目前的商品
                                        CreateSymbolInfoBase(symbolAllRow.Item1, symbolAllRow.Item2, exchangeInfo, virtualOptionClassInfo);

                                        // HOT and HOT1 both write HOT. When several rows arrive,
                                        // the last one processed sets the value.
                                        if (classificationRow.Item1 == "HOT" || classificationRow.Item1 == "HOT1")
                                        {
                                            optionClassInfo.HOT = tradeSymbol;
                                        }
                                        else if (classificationRow.Item1 == "HOT2")
                                        {
                                            optionClassInfo.HOT2 = tradeSymbol;
                                        }
                                    }
                                }
                                // This skips the normal path, so a virtual row is never offered to
                                // CreateSymbolInfoBase under the real class.
                                continue;
                            }

                            // A non-virtual classification row is first tried as a symbol code
                            // itself, before its children are fetched.
                            CreateSymbolInfoBase(classificationRow.Item1, classificationRow.Item2, exchangeInfo, optionClassInfo);

                            var symbolListString2 = _quoteApi.GetSymbolClassifications(loadName, exchangeRow.Item1, classificationTypeRow.Item1, classificationRow.Item1, string.Empty);

                            var symbolRows2 = GetRowData(GetRows(symbolListString2));
                            foreach (var symbolRow in symbolRows2)
                            {
                                CreateSymbolInfoBase(symbolRow.Item1, symbolRow.Item2, exchangeInfo, optionClassInfo);

                                string symbolAllString = _quoteApi.GetSymbolClassifications(loadName,
                                    exchangeRow.Item1, classificationTypeRow.Item1, classificationRow.Item1, symbolRow.Item1);
                                var symbolAllRows = GetRowData(GetRows(symbolAllString));
                                foreach (var symbolAllRow in symbolAllRows)
                                {
                                    CreateSymbolInfoBase(symbolAllRow.Item1, symbolAllRow.Item2, exchangeInfo, optionClassInfo);
                                }
                            }
                        }

                        // This registration step matches LoadFutures: it files the class under the
                        // SymbolType left by its last symbol.
                        if (!symbolTypeClassInfosMap.ContainsKey(optionClassInfo.SymbolType))
                        {
                            symbolTypeClassInfosMap.Add(optionClassInfo.SymbolType, new HashSet<ClassTypeInfo>());
                        }
                        symbolTypeClassInfosMap[optionClassInfo.SymbolType].Add(optionClassInfo);

                        var key = GetClassTypeInfoKey(exchangeInfo.Code, optionClassInfo.Code, optionClassInfo.SymbolType.ToString());

                        if (exchangeCodeClassInfosMap.ContainsKey(key))
                        {
                            _logManager.Error(string.Format("[{0}] SymbolInfoService 分類表可能有重複商品key = " + key, _shortID));
                        }

                        if (!exchangeCodeClassInfosMap.ContainsKey(key))
                        {
                            exchangeCodeClassInfosMap.Add(key, optionClassInfo);
                        }
                    }

                    if (!symbolTypeExchangeInfosMap.ContainsKey(exchangeInfo.SymbolType))
                    {
                        symbolTypeExchangeInfosMap.Add(exchangeInfo.SymbolType, new HashSet<ExchangeInfo>());
                    }
                    symbolTypeExchangeInfosMap[exchangeInfo.SymbolType].Add(exchangeInfo);
                }
                catch (Exception exp)
                {
                    _logManager.Error("ISymbolInfoService LoadOption() Error. Classify = " + loadName
                        + " Exchange = " + exchangeRow.Item1, exp);
                }
            }
        }

        /// <summary>
        /// Joins the three parts with '#'; for example, "AB", "C" and "Stock" give "AB#C#Stock".
        /// The parts must not contain '#' for two different triples to produce different keys.
        /// </summary>
        private string GetClassTypeInfoKey(string exchangeCode, string classTypeInfoCode, string symbolType)
        {
            return exchangeCode + "#" + classTypeInfoCode + "#" + symbolType;
        }

        /// <summary>
        /// The flags only ever move from false to true. Once a class is virtual or index, later
        /// checks with other strings leave it so, and VirtualString keeps the first keyword that
        /// matched.
        /// </summary>
        private void CheckVirtualAndIndex(ClassTypeInfo classInfo, string checkString)
        {
            if (!classInfo.IsVirtual)
            {
                classInfo.IsVirtual = virtualKeywords.Contains(checkString);

                if (classInfo.IsVirtual)
                {
                    classInfo.VirtualString = checkString;
                }
            }

            if (!classInfo.IsIndex)
            {
                classInfo.IsIndex = indexKeywords.Contains(checkString);
            }
        }

        /// <summary>
        /// Registers one code in allSymbolMap and links it into the given exchange and class. A
        /// code seen before is reused, so a repeat call only refreshes links, lists and display
        /// names. A first sighting may also create a virtual wrapper and rewrite the exchange and
        /// class codes.
        /// </summary>
        private void CreateSymbolInfoBase(string code, string name, ExchangeInfo exchangeInfo, ClassTypeInfo classInfo)
        {
            //code存成商品代码
            //name 存成商品名称
            //TCore原本的名称，改存成HolderName
            string holderName = name;   //TCore原本的名稱，存成Holder 
            // GetProductShowName3 runs for every row, including rows that the regex check below
            // then rejects.
            string shortName = GetProductShowName3(code); // ShortName 存放簡稱

            //只有代碼才需要建立 SymbolInfo       
            if (symbolCodeRegex.IsMatch(code))
            {
                // A code qualifies only if it starts with "TC.", then S, F or O, then a dot. For
                // example, "TC.F.X" matches but "TC.X.F" does not.
                SymbolInfoBase symbolInfo = null;
                if (allSymbolMap.ContainsKey(code))
                {
                    symbolInfo = allSymbolMap[code];
                }
                else
                {
                    // MakeSymbolInfo also returns the exchange and class codes derived from the
                    // symbol. Name is set only here, so a code met again keeps its first name.
                    allSymbolMap.Add(code, MakeSymbolInfo(code, out var _exchangeCode, out var _classTypeInfoCode));
                    symbolInfo = allSymbolMap[code];
                    symbolInfo.Name = name;

                    if (classInfo.IsVirtual)
                    {
                        // Only settlement-type symbols get a virtual wrapper. Other symbols under
                        // a virtual class are linked as they are.
                        var settlementSymbolInfo = symbolInfo as SettlementSymbolInfo;
                        if (settlementSymbolInfo != null)
                        {
                            // From here on, symbolInfo is the wrapper, stored under its own
                            // Symbol, and all later steps in this call link the wrapper rather
                            // than the underlying symbol. Dictionary.Add throws if that key is
                            // already present, and the error reaches the caller's per-exchange
                            // catch.
                            symbolInfo = settlementSymbolInfo.CreateVirtualSettlementSymbolInfo(classInfo.VirtualString);
                            allSymbolMap.Add(symbolInfo.Symbol, symbolInfo);
                        }
                    }

                    // For a HOT-type wrapper, its underlying symbol is recorded once in
                    // hotMonthHashSet. That set is rebuilt from scratch on every reload.
                    var virtualSymbolInfo = symbolInfo as VirtualSettlementSymbolInfo;
                    if (virtualSymbolInfo != null && classInfo.VirtualString.Contains("HOT")
                        && !hotMonthHashSet.Contains(virtualSymbolInfo.SymbolInfo.Symbol))
                    {
                        hotMonthHashSet.Add(virtualSymbolInfo.SymbolInfo.Symbol);
                    }

                    //分類表會有一筆Code=RY的根交易所，如RY#F#S#SRY000....CBT;ICE在互相搶這個Code。
                    //先用代碼到Instrument得到代碼的交易所，然後設置回程呼可得到正確的交易所與分類
                    if (!classInfo.IsIndex && !classInfo.IsVirtual)
                    {
                        // Only a plain class takes the code derived by MakeSymbolInfo. An index or
                        // virtual class keeps the type code from its row, and so does its key in
                        // exchangeCodeClassInfosMap.
                        classInfo.Code = _classTypeInfoCode;
                    }

                    // The exchange code is always rewritten, even for index and virtual classes.
                    exchangeInfo.Code = _exchangeCode;
                }

                // These are overwritten on every call, reused codes included, so both objects end
                // with the type of the last symbol handled under them.
                classInfo.SymbolType = symbolInfo.SymbolType;
                exchangeInfo.SymbolType = symbolInfo.SymbolType;

                //這個Code早已被建立在allSymbolMap，只需要再新增對應的代碼表結構
                if (symbolInfo.ExchangeInfo == null)
                {
                    // A symbol keeps the first exchange and class that reached it. A later tree
                    // that meets the same code only adds it to its own class set.
                    symbolInfo.ExchangeInfo = exchangeInfo;
                }

                if (symbolInfo.ClassTypeInfo == null)
                {
                    symbolInfo.ClassTypeInfo = classInfo;
                }

                // The sets are per class, so a code reached from several classes appears in each
                // of their sets.
                classInfo.SymbolInfoHashSet.Add(symbolInfo);

                var settlementSymbol = symbolInfo as SettlementSymbolInfo;
                // MonthList and StrikeList are kept free of duplicates by the Contains checks and
                // hold values in first-seen order.
                if (settlementSymbol != null && !classInfo.MonthList.Contains(settlementSymbol.Month))
                {
                    classInfo.MonthList.Add(settlementSymbol.Month);
                }

                var futureInfo = symbolInfo as FutureSymbolInfo;
                if (futureInfo != null)
                {
                    if (classInfo.IsIndex)
                    {
                        // The index flag is copied onto future symbols but never cleared here, so
                        // it stays set once any index class reaches the symbol.
                        futureInfo.IsIndex = true;
                    }
                }

                //为了解决当在七盤過後，執行 Web 登入時可能會出現【訂閱失敗】的問題。
                //先建立Option的Strike清單時，將Call & Put都算進去，不特別區分它到底是Call 或是 Put 的Strike ， 
                //這樣出來的效果 Web端Open Symbol 開Option  的Strike清單就會是全的。
                //這不函數解決：Call & Put同時存在Strike不一定一樣問題，會影響到的 IsContain() & NextContract() 功能
                //所以必須修改到 PRISM2-759。
                var optionSymbol = symbolInfo as OptionSymbolInfo;
                if (optionSymbol != null && !classInfo.StrikeList.Contains(optionSymbol.Strike))
                {
                    classInfo.StrikeList.Add(optionSymbol.Strike);
                }

                // SymbolName, ShortName and TradeSymbol are rewritten on every call, so a reused
                // code takes the values of the last row naming it, while Name keeps the first.
                symbolInfo.SymbolName = holderName;
                symbolInfo.ShortName = shortName;
                // 加入對應使用下單所需的商品代碼資料
                string symbolTrade = GetSingleInstrumentInfo("Instrument", code);
                // The trade symbol is looked up anew on each call through GetSingleInstrumentInfo
                // with "Instrument" and the code.
                symbolInfo.TradeSymbol = symbolTrade;
            }
        }

        /// <summary>
        /// A response without "&amp;@" becomes a single row, so one record or an empty string still
        /// yields a one-element array. A null response throws at Contains.
        /// </summary>
        private string[] GetRows(string response)
        {

            if (response.Contains(TCORE_ROWS_SPLIT_CHAR))
            {
                return response.Split(TCoreRowsSplitCharArray, StringSplitOptions.None);
            }

            return new[] { response };
        }
        private IEnumerable<Tuple<string, string>> GetRowData(string[] rows)
        {
            for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
            {
                var row = rows[rowIndex];
                if (row.Contains(TCORE_COLUMNS_SPLIT_CHAR))
                {
                    var rowData = row.Split(TCoreColumnsSplitCharArray, StringSplitOptions.None);
                    yield return Tuple.Create(rowData[0], rowData[1]);
                }
            }
        }



        // 分隔符號定義
        // ------------------------------------
        private static readonly string TCORE_ROWS_SPLIT_CHAR = @"&@";
        /// <summary>
        /// These constants are the text forms of the split arrays; GetRows and GetRowData test a
        /// string with them before splitting.
        /// </summary>
        private static readonly string TCORE_COLUMNS_SPLIT_CHAR = @"=@";
        private static readonly string TCORE_SYMBOL_SPLIT_CHAR = @";";

        private const string PERMANENTDATA_FILE_NAME = "I4Framework.PermanentData.xml";
      
        private const string APPINFO_FILE_NAME = "AppInfo.xml";
       
        private static XmlDictionary _xmlAppInfo_ = null;
       
        private static XmlDictionary _xmlPermanentData_ = null;

        //Permanent Data
        private const string PROPERTY_ENTRY = "property";

        private const string GET_SYSTEMNAME = "TCSystemName";         // TCore 主機系統名稱
        private const string GET_TCHOSTADDRESS = "TCHostAddress";     // TCoreHost 連線位置

        private const string GET_SERVICE_KEY = "ServiceKey";          // TCoreHostSettings.xml [key] 密碼
        private const string GET_APP_ID = "APPID";                    // TCoreHostSettings.xml [Appid] 代碼

        private const string GET_APP_NAME = "APPNAME";                //程式名稱
        private const string GET_ENGLISH_APP_NAME = "ENGLISHAPPNAME"; //英文程式名稱
        private const string GET_WEB_URL = "WEBURL";                  //官網連結
        private const string GET_DISPLAY_WEB_URL = "DISPLAYWEBURL";   //官網連結顯示名稱

        //預載要連接的報價主機
        private static TCQuoteAPIEx _quoteApi = null;

        //啟用連接絕對成功機制
        private static bool _isConnected = false;
        private static int _nLoginType = 1;
        private static int _connectType_ = 0;

        //啟用倍率換算機制
        private static ReaderWriterLock _converterLock_ = null;
        private static Dictionary<string, decimal> _convertDict_ = null;

        // 商品DataWorkSet
       //委買委賣代碼表
        private static DataParameters dataParam = new DataParameters();

        private static Dictionary<string, string> _QuoteUpdateDict_ = null;
        private static Dictionary<string, string> _GreeksUpdateDict_ = null;

        // =================================================================== Quote Time & Saleable ========================================================
        private static ConcurrentQueue<QueueObject> SubUnsubQueue = new ConcurrentQueue<QueueObject>();
        /// <summary>
        /// A static worker whose task is UnSubExpiredSymbol, which drains SubUnsubQueue for the
        /// instance held in the worker's Param.
        /// </summary>
        private static Worker worker = new Worker((object param) => { UnSubExpiredSymbol(param); });
        // =================================================================== END Quote Time & Saleable ========================================================


        private static QuoteUpdateWorker qUptWorker = new QuoteUpdateWorker((object param) => { UpdateQuote(param); });
        private static ConcurrentQueue<string> grkUptQueue = new ConcurrentQueue<string>();
        private static Dictionary<string, object> grkUptToObj = new Dictionary<string, object>();
        //緩存訊息佇列
        private static ConcurrentQueue<string> quoteUptQueue = new ConcurrentQueue<string>();
        //放置緩存訊息
        private static Dictionary<string, object> quoteUptToObj = new Dictionary<string, object>();
        private static Dictionary<string, int> quoteSymbolToType = new Dictionary<string, int>();

        /// <summary>
        /// 存放TCore 符合Timeandsale的請求名單
        /// </summary>
        private static ConcurrentQueue<TimeAndSalesItem> queueTimeAndSalesItem = new ConcurrentQueue<TimeAndSalesItem>();
        /// <summary>
        /// 存放TCore 符合交易明細的請求名單
        /// </summary>
        private static ConcurrentQueue<TechanicalAnalysisItem> queueTechanicalAnalysisItem = new ConcurrentQueue<TechanicalAnalysisItem>();
        //Greek更新的小數位數，由分母而來 ex: Delta = 1109204 / 10000 = 110.9204，分母10000 => 4位
        private IGobalSetting _gobalSetting;
        private static int frac_Delta = 4;
        /// <summary>
        /// A value of 0 means Gamma is shown with no decimal places, while Delta's 4 divides its
        /// raw value by 10000.
        /// </summary>
        private static int frac_Gamma = 0;
        private static int frac_Theta = 3;
        private static int frac_Vega = 4;
        private static int frac_Rho = 3;
        private static int frac_IV = 6;
        /// <summary>
        /// 產品別幣別
        /// </summary>
        private static Dictionary<string, string> dict_ProductCurrency = new Dictionary<string, string>();
        //緩存訊息佇列
        private static ConcurrentQueue<string> quoteQueueU = new ConcurrentQueue<string>();
        //放置緩存訊息
        private static Dictionary<string, object> quoteObjU = new Dictionary<string, object>();
        private static Dictionary<string, int> qSymbolToTypeU = new Dictionary<string, int>();
        private static Dictionary<string, Dictionary<int, int>> qOptUpdField = new Dictionary<string, Dictionary<int, int>>();
        //緩存訊息佇列
        private static ConcurrentQueue<string> grkQueueU = new ConcurrentQueue<string>();
        //放置緩存訊息
        private static Dictionary<string, object> grkObjU = new Dictionary<string, object>();
        private static Dictionary<string, Dictionary<string, string>> grkGreeksUpdField = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// 實例
        /// </summary>
        private ICommonLogs _logManager=null; 
        /// <summary>
        /// 設置WorkSet名稱
        /// </summary>
        private string _quoteWorkSetID = null;
        /// <summary>
        /// 設置notify 存儲訊息名稱
        /// </summary>
        private string _quoteStoreID = null;
        /// <summary>
        /// 設置行情WorkSet名稱
        /// </summary>
        private string _quoteHistoryWorkSetID = null;
        /// <summary>
        /// 设置用于监听处理行情的缓存名称。
        /// </summary>
        private string _quoteHistoryStoreID = null;
        
        /// <summary>
        /// service factory
        /// </summary>
        private IDedicatedEventServiceFactory _dsFactory = null;
        /// <summary>
        /// Each work set wraps the store of the same kind passed in the constructor: _quoteWorkSet
        /// wraps _quoteStore, and _quoteHistoryWorkSet wraps _quoteHistoryStore.
        /// </summary>
        private IMassiveEventService _quoteWorkSet = null;
        private IMassiveEventService _quoteHistoryWorkSet = null;
        private IDedicatedEventService _quoteStore = null;
        private IDedicatedEventService _quoteHistoryStore = null;
        /// <summary>
        /// Parity是否显示选择权价格的EventPlatform
        /// </summary>
        protected IEventPlatform QryParityByRefPlatform;

        /// <summary>
        /// Parity是否显示选择权价格的EventPlatform
        /// </summary>
        protected IEventPlatform RtnParityByRefPlatform;

        /// <summary>
        /// 定義widget啟動後，開始連線，若沒有訂閱行情，需要通知第二個行情服務初始化訂閱行情，這是必須的
        /// 當創建QuoteAPI時，TCore就會開始建立連線
        /// </summary>
        private IEventPlatform LoadWidgetOKPlatform;

        /// <summary>
        /// 事件平台相关方法的工厂
        /// </summary>
        private IEventPlatformFactory _eventPlatformFactory;

        #endregion
    }
}
