// Stand-in for the quote API's helper library (TCoreAPI): instrument facts and price display
// read from the quote host's data file, and the connect and symbol lookup calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TCQuoteWrapperAPILib;

namespace TCoreAPI
{
    public static class Util
    {
        public struct InstrumentInfo
        {
            public string TickSize;
            public string PointValue;
            public string Numerator;
            public string Denominator;
            public string SetPRIADJ;
            public string Underlying;
            public string Underlying_F;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a symbol the host does not know.
        /// </summary>
        public static InstrumentInfo GetInstrumentInfo(string symbol)
        {
            JObject instrument = QuoteHost.Instrument(symbol) ?? throw new KeyNotFoundException("No instrument " + symbol);
            return new InstrumentInfo
            {
                TickSize = (string)instrument[nameof(InstrumentInfo.TickSize)],
                PointValue = (string)instrument[nameof(InstrumentInfo.PointValue)],
                Numerator = (string)instrument[nameof(InstrumentInfo.Numerator)],
                Denominator = (string)instrument[nameof(InstrumentInfo.Denominator)],
                SetPRIADJ = (string)instrument[nameof(InstrumentInfo.SetPRIADJ)],
                Underlying = (string)instrument[nameof(InstrumentInfo.Underlying)],
                Underlying_F = (string)instrument[nameof(InstrumentInfo.Underlying_F)]
            };
        }

        /// <summary>
        /// One field of an instrument record, e.g. "Instrument" for the trade symbol; empty when
        /// the symbol or the field is unknown.
        /// </summary>
        public static string GetSingleInstrumentInfo(string field, string symbol)
        {
            JObject instrument = QuoteHost.Instrument(symbol);
            return (string)instrument?[field] ?? "";
        }

        /// <summary>
        /// The short display name; empty for a code that is no instrument.
        /// </summary>
        public static string GetProductShowName3(string symbol)
        {
            return GetSingleInstrumentInfo("ShowName", symbol);
        }

        /// <summary>
        /// A price scaled by 10^10 as text: in the tick size's decimals (4 when unknown), or as a
        /// fraction for instruments quoted in fractions.
        /// </summary>
        public static string ConvertToDisplay(string symbol, long value)
        {
            JObject instrument = QuoteHost.Instrument(symbol);
            if (instrument != null && (Part(instrument, "Numerator") > 1 || Part(instrument, "Denominator") > 1))
            {
                return ConvertToDisplay2(symbol, value);
            }
            string tickSize = (string)instrument?["TickSize"] ?? "";
            int decimals = tickSize == "" ? 4 : tickSize.Contains(".") ? tickSize.Split('.')[1].Length : 0;
            return (value / 10000000000m).ToString("F" + decimals);
        }

        /// <summary>
        /// A price scaled by 10^10 as a whole number and a fraction of the denominator, e.g. 101.5
        /// with denominator 32 gives "101 16/32".
        /// </summary>
        public static string ConvertToDisplay2(string symbol, long value)
        {
            decimal price = Math.Abs(value / 10000000000m);
            decimal denominator = Math.Max(Part(QuoteHost.Instrument(symbol), "Denominator"), 1);
            decimal whole = Math.Truncate(price);
            decimal numerator = Math.Round((price - whole) * denominator);
            string text = numerator == 0 ? whole.ToString() : whole + " " + numerator + "/" + denominator;
            return value < 0 ? "-" + text : text;
        }

        private static decimal Part(JObject instrument, string name)
        {
            decimal.TryParse((string)instrument?[name], out decimal part);
            return part;
        }
    }

    public static class Quote
    {
        public static int Connect(TCQuoteAPIEx quoteApi, int connectType)
        {
            return quoteApi.Connect();
        }

        /// <summary>
        /// The lines of the API's lookup answer; none for an empty answer.
        /// </summary>
        public static List<string> SymbolLookup(TCQuoteAPIEx quoteApi, int type, string text)
        {
            return quoteApi.SymbolLookup(type, text).Split('\n').Where(line => line != "").ToList();
        }
    }
}
