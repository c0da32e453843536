// Stand-in for the host framework's quote domain types (Puzzle.Predefine.Domains.Services.Quote):
// the symbol tables, the quote, Greeks and user-defined records, and the history counts and items
// that the service hands to the host. Plain data holders with the members the service uses.
using System.Collections.Generic;
using Puzzle.Predefine.Interfaces.Services.Quote;

namespace Puzzle.Predefine.Domains.Services.Quote
{
    public enum SymbolType
    {
        All = 0,
        Futures = 1,
        Future = Futures,
        Option = 2,
        Options = Option,
        Stock = 3,
        Spot = Stock
    }

    public enum CallPutTypeEnum
    {
        None,
        Call,
        Put
    }

    public class ExchangeInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ClissifyName { get; set; }
        public SymbolType SymbolType { get; set; }
        public HashSet<ClassTypeInfo> ClassTypeInfoHashSet { get; } = new HashSet<ClassTypeInfo>();
    }

    public class ClassTypeInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ClissifyName { get; set; }
        public ExchangeInfo ExchangeInfo { get; set; }
        public SymbolType SymbolType { get; set; }
        public bool IsVirtual { get; set; }
        public string VirtualString { get; set; }
        public bool IsIndex { get; set; }
        public string HOT { get; set; }
        public string HOT2 { get; set; }
        public HashSet<SymbolInfoBase> SymbolInfoHashSet { get; } = new HashSet<SymbolInfoBase>();
        public List<string> MonthList { get; } = new List<string>();
        public List<string> StrikeList { get; } = new List<string>();
    }

    /// <summary>
    /// A symbol; stocks use this class itself, settlement contracts its subclasses.
    /// </summary>
    public class SymbolInfoBase
    {
        /// <summary>
        /// The service that symbols call back into.
        /// </summary>
        public static ISymbolInfoService SymbolInfoService { get; set; }

        public string Symbol { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string SymbolName { get; set; }
        public string TradeSymbol { get; set; }
        public SymbolType SymbolType { get; set; }
        public ExchangeInfo ExchangeInfo { get; set; }
        public ClassTypeInfo ClassTypeInfo { get; set; }

        /// <summary>
        /// Futures give a FutureSymbolInfo, options an OptionSymbolInfo, stocks a SymbolInfoBase;
        /// All gives null.
        /// </summary>
        public static SymbolInfoBase CreateSymbolInfo(SymbolType symbolType)
        {
            switch (symbolType)
            {
                case SymbolType.Futures:
                    return new FutureSymbolInfo { SymbolType = symbolType };
                case SymbolType.Option:
                    return new OptionSymbolInfo { SymbolType = symbolType };
                case SymbolType.Stock:
                    return new SymbolInfoBase { SymbolType = symbolType };
            }
            return null;
        }
    }

    public class SettlementSymbolInfo : SymbolInfoBase
    {
        public string Month { get; set; }

        /// <summary>
        /// The virtual contract (HOT, HOT1, HOT2) that stands for this one: its symbol has the
        /// month segment replaced by the keyword, e.g. TC.F.EX.AB.202501 gives TC.F.EX.AB.HOT.
        /// </summary>
        public VirtualSettlementSymbolInfo CreateVirtualSettlementSymbolInfo(string virtualString)
        {
            string[] segments = Symbol.Split('.');
            if (segments.Length > 4)
            {
                segments[4] = virtualString;
            }
            return new VirtualSettlementSymbolInfo
            {
                SymbolInfo = this,
                Symbol = segments.Length > 4 ? string.Join(".", segments) : Symbol + "." + virtualString,
                Name = Name,
                SymbolType = SymbolType
            };
        }
    }

    public class FutureSymbolInfo : SettlementSymbolInfo
    {
        public string ContractID { get; set; }
        public bool IsIndex { get; set; }
    }

    public class OptionSymbolInfo : FutureSymbolInfo
    {
        public string Strike { get; set; }
        public CallPutTypeEnum CallPutType { get; set; }
    }

    public class VirtualSettlementSymbolInfo : SymbolInfoBase
    {
        /// <summary>
        /// The real contract this virtual one currently stands for.
        /// </summary>
        public SettlementSymbolInfo SymbolInfo { get; set; }
    }

    public class SymbolLookupStruct
    {
        public int PageIndex { get; set; }
        public int TotalCount { get; set; }
        public List<SymbolInfoBase> SymbolList { get; } = new List<SymbolInfoBase>();
    }

    /// <summary>
    /// A quote. Prices are longs scaled by 10^10; long.MinValue marks an absent value.
    /// </summary>
    public class QuoteData
    {
        public QuoteData(string symbol, SymbolType symbolType)
        {
            Symbol = symbol;
            SymbolType = symbolType;
        }

        public SymbolType SymbolType { get; }
        public string Symbol { get; set; }
        public long Ask { get; set; }
        public long Bid { get; set; }
        public long TradingPrice { get; set; }
        public int FilledTime { get; set; }
        public int TradeQuantity { get; set; }
        public long TradeVolume { get; set; }
        public string TradingPriceString { get; set; }
        public int SecurityType { get; set; }
        public string Future { get; set; }
        public string Month { get; set; }
        public string TradeSymbol { get; set; }
        public long TickSize { get; set; }
        public string SetPRIADJ { get; set; }
        public string Underlying { get; set; }
        public long Ask1 { get; set; }
        public long Ask2 { get; set; }
        public long Ask3 { get; set; }
        public long Ask4 { get; set; }
        public long Ask5 { get; set; }
        public long Ask6 { get; set; }
        public long Ask7 { get; set; }
        public long Ask8 { get; set; }
        public long Ask9 { get; set; }
        public int AskVolume { get; set; }
        public int AskVolume1 { get; set; }
        public int AskVolume2 { get; set; }
        public int AskVolume3 { get; set; }
        public int AskVolume4 { get; set; }
        public int AskVolume5 { get; set; }
        public int AskVolume6 { get; set; }
        public int AskVolume7 { get; set; }
        public int AskVolume8 { get; set; }
        public int AskVolume9 { get; set; }
        public long Bid1 { get; set; }
        public long Bid2 { get; set; }
        public long Bid3 { get; set; }
        public long Bid4 { get; set; }
        public long Bid5 { get; set; }
        public long Bid6 { get; set; }
        public long Bid7 { get; set; }
        public long Bid8 { get; set; }
        public long Bid9 { get; set; }
        public int BidVolume { get; set; }
        public int BidVolume1 { get; set; }
        public int BidVolume2 { get; set; }
        public int BidVolume3 { get; set; }
        public int BidVolume4 { get; set; }
        public int BidVolume5 { get; set; }
        public int BidVolume6 { get; set; }
        public int BidVolume7 { get; set; }
        public int BidVolume8 { get; set; }
        public int BidVolume9 { get; set; }
        public long ClosingPrice { get; set; }
        public string Exchange { get; set; }
        public int FlagOfBuySell { get; set; }
        public long HighPrice { get; set; }
        public long LowerLimitPrice { get; set; }
        public long LowPrice { get; set; }
        public long OpeningPrice { get; set; }
        public long ReferencePrice { get; set; }
        public int TotalAskCount { get; set; }
        public int TotalAskVolume { get; set; }
        public int TotalBidCount { get; set; }
        public int TotalBidVolume { get; set; }
        public int TradeDate { get; set; }
        public int TradingDate { get; set; }
        public long UpperLimitPrice { get; set; }
        public long YClosedPrice { get; set; }
        public long YTradeVolume { get; set; }
        public string TradeVolumeString { get; set; }
        public string YTradeVolumeString { get; set; }
        public int BeginDate { get; set; }
        public long Deposit { get; set; }
        public int EndDate { get; set; }
        public int OpenInterest { get; set; }
        public long SettlementPrice { get; set; }
        public int YOpenInterest { get; set; }
        public string AskString { get; set; }
        public string Ask1String { get; set; }
        public string Ask2String { get; set; }
        public string Ask3String { get; set; }
        public string Ask4String { get; set; }
        public string Ask5String { get; set; }
        public string Ask6String { get; set; }
        public string Ask7String { get; set; }
        public string Ask8String { get; set; }
        public string Ask9String { get; set; }
        public string BidString { get; set; }
        public string Bid1String { get; set; }
        public string Bid2String { get; set; }
        public string Bid3String { get; set; }
        public string Bid4String { get; set; }
        public string Bid5String { get; set; }
        public string Bid6String { get; set; }
        public string Bid7String { get; set; }
        public string Bid8String { get; set; }
        public string Bid9String { get; set; }
        public string ChangeString { get; set; }
        public long Change { get; set; }
        public string ClosingPriceString { get; set; }
        public string HighPriceString { get; set; }
        public string LowerLimitPriceString { get; set; }
        public string LowPriceString { get; set; }
        public string OpeningPriceString { get; set; }
        public string ReferencePriceString { get; set; }
        public string UpperLimitPriceString { get; set; }
        public string YClosedPriceString { get; set; }
        public string BestAskString { get; set; }
        public long BestAsk { get; set; }
        public string BestBidString { get; set; }
        public long BestBid { get; set; }
        public string TickSizeString { get; set; }
        public string SettlementPriceString { get; set; }
        public long MidPrice { get; set; }
        public string MidPriceString { get; set; }
        public long Amount { get; set; }
        public string TradeDateString { get; set; }
        public string FilledTimeString { get; set; }
        public long Volume { get; set; }
        public long SimPrice { get; set; }
        public string SimPriceString { get; set; }
        public long SimVolume { get; set; }
        public string BreakRefPriceString { get; set; }
        public long BreakRefPrice { get; set; }
        public long TradeStatus { get; set; }
        public string TradeStatusString { get; set; }
        public int AskSize { get; set; }
        public int BidSize { get; set; }
        public int CloseTime { get; set; }
        public string ExchangeName { get; set; }
        public int OpenTime { get; set; }
        public int PreciseTime { get; set; }
        public string Security { get; set; }
        public string SecurityName { get; set; }
        public int BestAskVolume { get; set; }
        public int BestBidVolume { get; set; }
        public int BuyCount { get; set; }
        public int ExpiryDate { get; set; }
        public long FirstDerivedAsk { get; set; }
        public int FirstDerivedAskVolume { get; set; }
        public long FirstDerivedBid { get; set; }
        public int FirstDerivedBidVolume { get; set; }
        public int SellCount { get; set; }
        public int YTradeDate { get; set; }
        public string ChangePercentString { get; set; }
        public long SimChange { get; set; }
        public long Level2Ask { get; set; }
        public long Level2Ask1 { get; set; }
        public long Level2Ask2 { get; set; }
        public long Level2Ask3 { get; set; }
        public long Level2Ask4 { get; set; }
        public long Level2Ask5 { get; set; }
        public long Level2Ask6 { get; set; }
        public long Level2Ask7 { get; set; }
        public long Level2Ask8 { get; set; }
        public long Level2Ask9 { get; set; }
        public long Level2Bid { get; set; }
        public long Level2Bid1 { get; set; }
        public long Level2Bid2 { get; set; }
        public long Level2Bid3 { get; set; }
        public long Level2Bid4 { get; set; }
        public long Level2Bid5 { get; set; }
        public long Level2Bid6 { get; set; }
        public long Level2Bid7 { get; set; }
        public long Level2Bid8 { get; set; }
        public long Level2Bid9 { get; set; }
        public long SP_Delta { get; set; }
        public long SP_Gamma { get; set; }
        public long SP_Theta { get; set; }
        public long SP_Vega { get; set; }
        public long SP_Rho { get; set; }
        public long SP_Charm { get; set; }
        public long SP_Vanna { get; set; }
        public long SP_Vomma { get; set; }
        public long SP_Zomma { get; set; }
        public long SP_Speed { get; set; }
        public string SP_DeltaString { get; set; }
        public string SP_GammaString { get; set; }
        public string SP_ThetaString { get; set; }
        public string SP_VegaString { get; set; }
        public string SP_RhoString { get; set; }
        public string SP_CharmString { get; set; }
        public string SP_VannaString { get; set; }
        public string SP_VommaString { get; set; }
        public string SP_SpeedString { get; set; }
        public string SP_ZommaString { get; set; }
        public long SP_DDelta { get; set; }
        public long SP_DGamma { get; set; }
        public long SP_DTheta { get; set; }
        public long SP_DVega { get; set; }
        public long SP_DRho { get; set; }
        public long SP_DCharm { get; set; }
        public long SP_DVanna { get; set; }
        public long SP_DVomma { get; set; }
        public long SP_DSpeed { get; set; }
        public long SP_DZomma { get; set; }
        public string SP_DDeltaString { get; set; }
        public string SP_DGammaString { get; set; }
        public string SP_DThetaString { get; set; }
        public string SP_DVegaString { get; set; }
        public string SP_DRhoString { get; set; }
        public string SP_DCharmString { get; set; }
        public string SP_DVannaString { get; set; }
        public string SP_DVommaString { get; set; }
        public string SP_DSpeedString { get; set; }
        public string SP_DZommaString { get; set; }
        public long SP_1PctDDelta { get; set; }
        public long SP_1PctDGamma { get; set; }
        public string SP_1PctDDeltaString { get; set; }
        public string SP_1PctDGammaString { get; set; }
        public string CallPut { get; set; }
        public string OptionStyle { get; set; }
        public string HOT { get; set; }
    }

    /// <summary>
    /// Option analytics for one symbol and Greeks type. Values are longs scaled by 10^10.
    /// </summary>
    public class GreeksData
    {
        public GreeksData(string symbol)
        {
            Symbol = symbol;
        }

        public string Symbol { get; set; }
        public long Ask { get; set; }
        public long Bid { get; set; }
        public string GreeksType { get; set; }
        public int TradingDate { get; set; }
        public int EndDate { get; set; }
        public long PreciseTime { get; set; }
        public int CalendarDays { get; set; }
        public int OpenDate { get; set; }
        public long TDTime { get; set; }
        public string TDTimeString { get; set; }
        public long DTime { get; set; }
        public string DTimeString { get; set; }
        public long MIV { get; set; }
        public string MIVString { get; set; }
        public string MarginString { get; set; }
        public long CTR { get; set; }
        public string CTRString { get; set; }
        public long YCTR { get; set; }
        public string YCTRString { get; set; }
        public long PTR { get; set; }
        public string PTRString { get; set; }
        public long YPTR { get; set; }
        public string YPTRString { get; set; }
        public long RCTR { get; set; }
        public string RCTRString { get; set; }
        public long RPTR { get; set; }
        public string RPTRString { get; set; }
        public long YRCTR { get; set; }
        public string YRCTRString { get; set; }
        public long YRPTR { get; set; }
        public string YRPTRString { get; set; }
        public long BIV { get; set; }
        public string BIVString { get; set; }
        public long ATMCIV { get; set; }
        public string ATMCIVString { get; set; }
        public long ATMPIV { get; set; }
        public string ATMPIVString { get; set; }
        public long FCIV25 { get; set; }
        public string FCIV25String { get; set; }
        public long FPIV25 { get; set; }
        public string FPIV25String { get; set; }
        public long YFCIV25 { get; set; }
        public string YFCIV25String { get; set; }
        public long YFPIV25 { get; set; }
        public string YFPIV25String { get; set; }
        public long Delta { get; set; }
        public string DeltaString { get; set; }
        public long ExtVal { get; set; }
        public string ExtValString { get; set; }
        public long TV { get; set; }
        public string TVString { get; set; }
        public long ATV { get; set; }
        public string ATVString { get; set; }
        public long YTV { get; set; }
        public string YTVString { get; set; }
        public long YATV { get; set; }
        public string YATVString { get; set; }
        public long TDate { get; set; }
        public long Gamma { get; set; }
        public string GammaString { get; set; }
        public long HV_W13 { get; set; }
        public string HV_W13String { get; set; }
        public long HV_W26 { get; set; }
        public string HV_W26String { get; set; }
        public long HV_W4 { get; set; }
        public string HV_W4String { get; set; }
        public long HV_W52 { get; set; }
        public string HV_W52String { get; set; }
        public long HV_W8 { get; set; }
        public string HV_W8String { get; set; }
        public long ImpVol { get; set; }
        public string ImpVolString { get; set; }
        public long YCloseImpVol { get; set; }
        public string YCloseImpVolString { get; set; }
        public long PreImpVol { get; set; }
        public string PreImpVolString { get; set; }
        public long PreVolatility { get; set; }
        public string PreVolatilityString { get; set; }
        public long IntVal { get; set; }
        public string IntValString { get; set; }
        public long Last { get; set; }
        public long Margin { get; set; }
        public long OI { get; set; }
        public long TradingHours { get; set; }
        public long PreOI { get; set; }
        public long Rho { get; set; }
        public string RhoString { get; set; }
        public long SIV { get; set; }
        public string SIVString { get; set; }
        public long TheoVal { get; set; }
        public string TheoryString { get; set; }
        public long Theta { get; set; }
        public string ThetaString { get; set; }
        public long TradingDay { get; set; }
        public long PutD { get; set; }
        public string PutDString { get; set; }
        public long CallD { get; set; }
        public string CallDString { get; set; }
        public long YPutD { get; set; }
        public string YPutDString { get; set; }
        public long YCallD { get; set; }
        public string YCallDString { get; set; }
        public long FIV { get; set; }
        public string FIVString { get; set; }
        public long YFIV { get; set; }
        public string YFIVString { get; set; }
        public long Volatility { get; set; }
        public string VolatilityString { get; set; }
        public long Straddle { get; set; }
        public long YStraddle { get; set; }
        public long StraddleStrike { get; set; }
        public string StraddleStrikeString { get; set; }
        public long StraddleWeight { get; set; }
        public long CIV25D { get; set; }
        public string CIV25DString { get; set; }
        public long PIV25D { get; set; }
        public string PIV25DString { get; set; }
        public long CIV10D { get; set; }
        public string CIV10DString { get; set; }
        public long PIV10D { get; set; }
        public string PIV10DString { get; set; }
        public long YCIV25D { get; set; }
        public string YCIV25DString { get; set; }
        public long YPIV25D { get; set; }
        public string YPIV25DString { get; set; }
        public long YCIV10D { get; set; }
        public string YCIV10DString { get; set; }
        public long YPIV10D { get; set; }
        public string YPIV10DString { get; set; }
        public long UndOI { get; set; }
        public long UndVol { get; set; }
        public long Vega { get; set; }
        public string VegaString { get; set; }
        public long VIX { get; set; }
        public long Vol { get; set; }
        public long CPIV { get; set; }
        public string CPIVString { get; set; }
        public long CallOI { get; set; }
        public long YCallOI { get; set; }
        public long CallVol { get; set; }
        public long YCallVol { get; set; }
        public long PutOI { get; set; }
        public long YPutOI { get; set; }
        public long PutVol { get; set; }
        public long YPutVol { get; set; }
        public long VIX1 { get; set; }
        public long VIX2 { get; set; }
        public long KUpCnt { get; set; }
        public long KUpVol { get; set; }
        public long KDnCnt { get; set; }
        public long KDnVol { get; set; }
        public long CKUpCnt { get; set; }
        public long CKUpVol { get; set; }
        public long CKDnCnt { get; set; }
        public long CKDnVol { get; set; }
        public long PKUpCnt { get; set; }
        public long PKUpVol { get; set; }
        public long PKDnCnt { get; set; }
        public long PKDnVol { get; set; }
        public long LR { get; set; }
        public string LRString { get; set; }
        public long RealLR { get; set; }
        public string RealLRString { get; set; }
        public long OPR { get; set; }
        public string OPRString { get; set; }
        public long ROI { get; set; }
        public string ROIString { get; set; }
        public long BER { get; set; }
        public string BERString { get; set; }
        public long Charm { get; set; }
        public string CharmString { get; set; }
        public long Vanna { get; set; }
        public string VannaString { get; set; }
        public long Vomma { get; set; }
        public string VommaString { get; set; }
        public long Speed { get; set; }
        public string SpeedString { get; set; }
        public long Zomma { get; set; }
        public string ZommaString { get; set; }
        public long E0_ImpVol { get; set; }
        public string E0_ImpVolString { get; set; }
        public long E0_PreImpVol { get; set; }
        public string E0_PreImpVolString { get; set; }
        public long E0_Delta { get; set; }
        public string E0_DeltaString { get; set; }
        public long E0_Gamma { get; set; }
        public string E0_GammaString { get; set; }
        public long E0_Vega { get; set; }
        public string E0_VegaString { get; set; }
        public long E0_Theta { get; set; }
        public string E0_ThetaString { get; set; }
        public long E0_Rho { get; set; }
        public string E0_RhoString { get; set; }
        public long E0_Charm { get; set; }
        public string E0_CharmString { get; set; }
        public long E0_Vanna { get; set; }
        public string E0_VannaString { get; set; }
        public long E0_Vomma { get; set; }
        public string E0_VommaString { get; set; }
        public long E0_Speed { get; set; }
        public string E0_SpeedString { get; set; }
        public long E0_Zomma { get; set; }
        public string E0_ZommaString { get; set; }
        public string StraddleString { get; set; }
        public string YStraddleString { get; set; }
        public long StraddleChange { get; set; }
        public string StraddleChangeString { get; set; }
        public string StraddleChangePercentString { get; set; }
        public long CSkew { get; set; }
        public string CSkewString { get; set; }
        public long PSkew { get; set; }
        public string PSkewString { get; set; }
        public long YCSkew { get; set; }
        public string YCSkewString { get; set; }
        public long YPSkew { get; set; }
        public string YPSkewString { get; set; }
        public string VolatilityChangeString { get; set; }
        public string VolatilityChangePercentString { get; set; }
        public string ImpVolChangeString { get; set; }
        public string ImpVolChangePercentString { get; set; }
        public long BIV2 { get; set; }
        public long BIV3 { get; set; }
        public long BIV4 { get; set; }
        public long BIV5 { get; set; }
        public long SIV2 { get; set; }
        public long SIV3 { get; set; }
        public long SIV4 { get; set; }
        public long SIV5 { get; set; }
    }

    /// <summary>
    /// User-defined values: volatility series and prices, scaled by 10^10.
    /// </summary>
    public class UserDefineData
    {
        public UserDefineData(string symbol, string description)
        {
            Symbol = symbol;
            Description = description;
        }

        public string Symbol { get; }
        public string Description { get; }
        public long RTHV1 { get; set; }
        public long RTHV2 { get; set; }
        public long RTHV3 { get; set; }
        public long RTHV4 { get; set; }
        public long RTHV5 { get; set; }
        public long RTHV6 { get; set; }
        public long RTHV7 { get; set; }
        public long RTHV8 { get; set; }
        public long RTHV9 { get; set; }
        public long RTHV10 { get; set; }
        public string RTHV1String { get; set; }
        public string RTHV2String { get; set; }
        public string RTHV3String { get; set; }
        public string RTHV4String { get; set; }
        public string RTHV5String { get; set; }
        public string RTHV6String { get; set; }
        public string RTHV7String { get; set; }
        public string RTHV8String { get; set; }
        public string RTHV9String { get; set; }
        public string RTHV10String { get; set; }
        public long Price1 { get; set; }
        public long Price2 { get; set; }
        public long Price3 { get; set; }
        public long Price4 { get; set; }
        public long Price5 { get; set; }
        public long Price6 { get; set; }
        public long Price7 { get; set; }
        public long Price8 { get; set; }
        public long Price9 { get; set; }
        public long Price10 { get; set; }
        public string Price1String { get; set; }
        public string Price2String { get; set; }
        public string Price3String { get; set; }
        public string Price4String { get; set; }
        public string Price5String { get; set; }
        public string Price6String { get; set; }
        public string Price7String { get; set; }
        public string Price8String { get; set; }
        public string Price9String { get; set; }
        public string Price10String { get; set; }
        public long HV1 { get; set; }
        public long HV2 { get; set; }
        public long HV3 { get; set; }
        public long HV4 { get; set; }
        public long HV5 { get; set; }
        public long HV6 { get; set; }
        public long HV7 { get; set; }
        public long HV8 { get; set; }
        public long HV9 { get; set; }
        public long HV10 { get; set; }
        public string HV1String { get; set; }
        public string HV2String { get; set; }
        public string HV3String { get; set; }
        public string HV4String { get; set; }
        public string HV5String { get; set; }
        public string HV6String { get; set; }
        public string HV7String { get; set; }
        public string HV8String { get; set; }
        public string HV9String { get; set; }
        public string HV10String { get; set; }
        public long GVX1 { get; set; }
        public long GVX2 { get; set; }
        public long GVX3 { get; set; }
        public long GVX4 { get; set; }
        public long GVX5 { get; set; }
        public long GVX6 { get; set; }
        public long GVX7 { get; set; }
        public long GVX8 { get; set; }
        public long GVX9 { get; set; }
        public long GVX10 { get; set; }
        public string GVX1String { get; set; }
        public string GVX2String { get; set; }
        public string GVX3String { get; set; }
        public string GVX4String { get; set; }
        public string GVX5String { get; set; }
        public string GVX6String { get; set; }
        public string GVX7String { get; set; }
        public string GVX8String { get; set; }
        public string GVX9String { get; set; }
        public string GVX10String { get; set; }
        public long HV_YZ1 { get; set; }
        public long HV_YZ2 { get; set; }
        public long HV_YZ3 { get; set; }
        public long HV_YZ4 { get; set; }
        public long HV_YZ5 { get; set; }
        public long HV_YZ6 { get; set; }
        public long HV_YZ7 { get; set; }
        public long HV_YZ8 { get; set; }
        public long HV_YZ9 { get; set; }
        public long HV_YZ10 { get; set; }
        public string HV_YZ1String { get; set; }
        public string HV_YZ2String { get; set; }
        public string HV_YZ3String { get; set; }
        public string HV_YZ4String { get; set; }
        public string HV_YZ5String { get; set; }
        public string HV_YZ6String { get; set; }
        public string HV_YZ7String { get; set; }
        public string HV_YZ8String { get; set; }
        public string HV_YZ9String { get; set; }
        public string HV_YZ10String { get; set; }
    }

    /// <summary>
    /// The summary of one cached history batch: how many items it holds and its time range.
    /// </summary>
    public abstract class DataCountBase
    {
        public string Symbol { get; set; }
        public int Count { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
    }

    /// <summary>
    /// A batch that may be one piece of a request split in parts; PiecewiseKey names the piece.
    /// </summary>
    public abstract class PiecewiseDataCountBase : DataCountBase
    {
        public string PiecewiseKey { get; set; }
    }

    public class MatchListDataCount : DataCountBase
    {
    }

    public class PriceListDataCount : DataCountBase
    {
    }

    public class DayKDataCount : DataCountBase
    {
    }

    public class HistoryTickDataCount : DataCountBase
    {
    }

    public class SecDataCount : PiecewiseDataCountBase
    {
    }

    public class MinKDataCount : PiecewiseDataCountBase
    {
    }

    /// <summary>
    /// ExtendGreeks selects the series: 0 Greeks, 1 implied volatility, 2 put/call ratio.
    /// </summary>
    public class VolDataCount : PiecewiseDataCountBase
    {
        public int ExtendGreeks { get; set; }
    }

    public class DayVolDataCount : PiecewiseDataCountBase
    {
        public int ExtendGreeks { get; set; }
    }

    public class SecGreeksDataCount : PiecewiseDataCountBase
    {
        public int ExtendGreeks { get; set; }
    }

    /// <summary>
    /// One trade of a time-and-sales series.
    /// </summary>
    public abstract class TradeItemData
    {
        protected TradeItemData(string symbol, long ask, long bid, long tradingPrice, int date, int filledTime, int itemIndex,
            int tradeQuantity, long tradeVolume)
        {
            Symbol = symbol;
            Ask = ask;
            Bid = bid;
            TradingPrice = tradingPrice;
            Date = date;
            FilledTime = filledTime;
            ItemIndex = itemIndex;
            TradeQuantity = tradeQuantity;
            TradeVolume = tradeVolume;
        }

        public string Symbol { get; }
        public long Ask { get; }
        public long Bid { get; }
        public long TradingPrice { get; }
        public int Date { get; }
        public int FilledTime { get; }
        public int ItemIndex { get; }
        public int TradeQuantity { get; }
        public long TradeVolume { get; }
        public string TradingPriceString { get; set; }
    }

    public class SecData : TradeItemData
    {
        public SecData(string symbol, long ask, long bid, long tradingPrice, int date, int filledTime, int itemIndex,
            int tradeQuantity, long tradeVolume)
            : base(symbol, ask, bid, tradingPrice, date, filledTime, itemIndex, tradeQuantity, tradeVolume)
        {
        }
    }

    public class MatchListData : TradeItemData
    {
        public MatchListData(string symbol, long ask, long bid, long tradingPrice, int date, int filledTime, int itemIndex,
            int tradeQuantity, long tradeVolume)
            : base(symbol, ask, bid, tradingPrice, date, filledTime, itemIndex, tradeQuantity, tradeVolume)
        {
        }
    }

    /// <summary>
    /// A range of price levels of a price-by-volume batch: each price, its display text and the
    /// volume traded at it.
    /// </summary>
    public class PriceListData
    {
        public PriceListData(string symbol)
        {
            Symbol = symbol;
        }

        public string Symbol { get; }
        public List<long> Prices { get; } = new List<long>();
        public List<string> PriceStrings { get; } = new List<string>();
        public List<long> Volumes { get; } = new List<long>();
    }

    /// <summary>
    /// One bar of a K-line series.
    /// </summary>
    public abstract class KData
    {
        protected KData(string symbol, long close, int date, long downTick, long downVolume, long high, int itemIndex, long low,
            long open, int time, long unchVolume, long upTick, long upVolume, long volume)
        {
            Symbol = symbol;
            Close = close;
            Date = date;
            DownTick = downTick;
            DownVolume = downVolume;
            High = high;
            ItemIndex = itemIndex;
            Low = low;
            Open = open;
            Time = time;
            UnchVolume = unchVolume;
            UpTick = upTick;
            UpVolume = upVolume;
            Volume = volume;
        }

        public string Symbol { get; }
        public long Close { get; }
        public int Date { get; }
        public long DownTick { get; }
        public long DownVolume { get; }
        public long High { get; }
        public int ItemIndex { get; }
        public long Low { get; }
        public long Open { get; }
        public int Time { get; }
        public long UnchVolume { get; }
        public long UpTick { get; }
        public long UpVolume { get; }
        public long Volume { get; }
        public string CloseString { get; set; }
        public string HighString { get; set; }
        public string LowString { get; set; }
        public string OpenString { get; set; }
        public bool IsLast { get; set; }
    }

    public class MinKData : KData
    {
        public MinKData(string symbol, long close, int date, long downTick, long downVolume, long high, int itemIndex, long low,
            long open, int time, long unchVolume, long upTick, long upVolume, long volume)
            : base(symbol, close, date, downTick, downVolume, high, itemIndex, low, open, time, unchVolume, upTick, upVolume, volume)
        {
        }
    }

    public class DayKData : KData
    {
        public DayKData(string symbol, long close, int date, long downTick, long downVolume, long high, int itemIndex, long low,
            long open, int time, long unchVolume, long upTick, long upVolume, long volume)
            : base(symbol, close, date, downTick, downVolume, high, itemIndex, low, open, time, unchVolume, upTick, upVolume, volume)
        {
        }
    }

    /// <summary>
    /// One bar of a volatility series: IV, call/put D values and skews, or put/call ratios.
    /// </summary>
    public class VolData
    {
        public string Symbol { get; set; }
        public long Close { get; set; }
        public string CloseString { get; set; }
        public int Date { get; set; }
        public int Time { get; set; }
        public int ItemIndex { get; set; }
        public decimal IV { get; set; }
        public string IVString { get; set; }
        public decimal CallD { get; set; }
        public decimal PutD { get; set; }
        public string CallDString { get; set; }
        public string PutDString { get; set; }
        public long CSkew { get; set; }
        public string CSkewString { get; set; }
        public long PSkew { get; set; }
        public string PSkewString { get; set; }
        public long CallVol { get; set; }
        public long PutVol { get; set; }
        public long CallOI { get; set; }
        public long PutOI { get; set; }
        public decimal PCVolRatio { get; set; }
        public decimal PCOIRatio { get; set; }
        public bool IsLast { get; set; }
    }

    /// <summary>
    /// One record of a one-second Greeks or IV series.
    /// </summary>
    public class SecGreeksData
    {
        public string Symbol { get; set; }
        public int Date { get; set; }
        public int Time { get; set; }
        public long Volatility { get; set; }
        public string VolatilityString { get; set; }
        public long CallD { get; set; }
        public long PutD { get; set; }
        public string CallDString { get; set; }
        public string PutDString { get; set; }
        public long CSkew { get; set; }
        public string CSkewString { get; set; }
        public long PSkew { get; set; }
        public string PSkewString { get; set; }
        public bool IsLast { get; set; }
    }

    /// <summary>
    /// One record of a history tick series.
    /// </summary>
    public class HistoryTickData
    {
        public string Symbol { get; set; }
        public int Date { get; set; }
        public int Time { get; set; }
        public int ItemIndex { get; set; }
        public long TradingPrice { get; set; }
        public string TradingPriceString { get; set; }
        public long Volatility { get; set; }
        public string VolatilityString { get; set; }
        public long PreImpVol { get; set; }
        public string PreImpVolString { get; set; }
        public long CallD { get; set; }
        public long PutD { get; set; }
        public string CallDString { get; set; }
        public string PutDString { get; set; }
        public long CPIV { get; set; }
        public string CPIVString { get; set; }
        public long TV { get; set; }
        public long YTV { get; set; }
        public long ATV { get; set; }
        public long YATV { get; set; }
        public string TVString { get; set; }
        public string YTVString { get; set; }
        public string ATVString { get; set; }
        public string YATVString { get; set; }
        public bool IsLast { get; set; }
    }
}
