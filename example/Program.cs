// Does the host's part: registers the host stand-ins, creates the service, waits until its
// symbol tables are loaded, prints them, and shows the symbol information and a few seconds of
// live quotes for each symbol given as an argument.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Puzzle.Host;
using Puzzle.Predefine.Domains.Services.Quote;
using QuoteService = TCoreQuoteService.TCoreQuoteService;

HostServiceLocator.Start(TextWriter.Null);
QuoteService service = new QuoteService();
using ManualResetEventSlim ready = new ManualResetEventSlim();
service.ServiceReady += ready.Set;
if (!ready.Wait(TimeSpan.FromSeconds(10)))
{
    Console.WriteLine("The quote host did not answer.");
    return 1;
}

var classes = service.GetAllExchangeInfos().SelectMany(e => e.ClassTypeInfoHashSet).ToList();
Console.WriteLine($"{service.GetAllExchangeInfos().Count} exchanges, {classes.Distinct().Count()} classes, "
    + $"{classes.SelectMany(c => c.SymbolInfoHashSet).Distinct().Count()} symbols");

service.OnQuoteData += (symbol, quote) =>
    Console.WriteLine($"quote {symbol} {quote.TradingPriceString} {quote.FilledTimeString}");
foreach (string symbol in args)
{
    SymbolInfoBase info = service.GetSymbolInfo(symbol);
    Console.WriteLine(info == null ? $"{symbol}: unknown"
        : $"{info.Symbol}: {info.Name}, {info.SymbolType}, exchange {info.ExchangeInfo?.Code}, class {info.ClassTypeInfo?.Code}"
        + (info is SettlementSymbolInfo contract ? $", month {contract.Month}" : "")
        + (info is OptionSymbolInfo option ? $", {option.CallPutType} {option.Strike}" : ""));
    service.SubSymbol(symbol);
}
Thread.Sleep(TimeSpan.FromSeconds(3));
return 0;
