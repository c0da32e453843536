/*
 * Copies option greeks from a quote object into a GreeksData record and rebuilds each field's
 * display string. It then recomputes the values that depend on several fields. UpdateGreeksQuote
 * gets its field names either from a fixed full list or from the update string that
 * GetModifiedNames parses, and sends each name through one switch that reads the quote and formats
 * the result. Cases that feed a derived figure only raise a flag. After the loop, the straddle,
 * skew, volatility-change and IV-change strings are rebuilt once from the values now stored on the
 * record, so fields left there by earlier calls also take part. A long.MinValue from the quote is
 * treated as "no value" throughout.
 */
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Utilities;
using System;
using System.Collections.Generic;
using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    public partial class TCoreQuoteService : ISymbolInfoService, IQuoteService
    {
        /// <summary>
        /// The field names of an incremental update.
        /// </summary>
        private static List<string> GetModifiedNames(string strModified)
        {
            // Splits the update string on ';' into entries and each entry on ':' into parts, and
            // keeps the second part of every entry whose first part is exactly "T". For
            // "T:Bid;T:Ask;X:Foo" the result is ["Bid", "Ask"]. An empty string gives one empty
            // entry, which has no "T" tag, so the result is an empty list.
            List<string> modifiedList = new List<string>();
            // A null strModified throws NullReferenceException here, so callers on the incremental
            // path must pass a string.
            foreach (string szFieldData in strModified.Split(';'))
            {
                // Every entry tagged "T" must carry a colon: a bare "T" has only one part, and
                // reading the second part then throws IndexOutOfRangeException.
                string[] fieldParts = szFieldData.Split(':');
                if (fieldParts[0] == "T")
                {
                    // Only the text between the first and second colon is kept, so "T:A:B" yields
                    // the name "A".
                    modifiedList.Add(fieldParts[1]);
                }
            }
            return modifiedList;
        }

        /// <summary>
        /// Writes the named fields from quote into gd and rebuilds their display strings. When
        /// bUpdAll is true, strModified is ignored and the fixed full list is walked; otherwise
        /// only the names that GetModifiedNames returns are walked. Fields are applied in list
        /// order, but every derived value is rebuilt after the loop. Its result therefore does not
        /// depend on which of its inputs came first in the list, or on whether they came in the
        /// same update at all.
        /// </summary>
        protected void UpdateGreeksQuote(OptionGreeks quote, GreeksData gd, string strModified, bool bUpdAll)
        {
            // Each flag marks a derived value whose input changed in this update. The cases only
            // set the flags, and the blocks after the loop do each recomputation once. Those
            // blocks read gd's stored fields, so an input that was not in this update still
            // contributes whatever an earlier call left on the record.
            bool recalcStraddle = false;
            bool recalcYStraddle = false;
            bool recalcCSkew = false;

            bool recalcVol = false;
            bool recalcIV = false;

            bool recalcPSkew = false;
            bool recalcYCSkew = false;
            bool recalcYPSkew = false;

            List<string> modifiedList = null;
            // A full refresh drives the same switch as an incremental update. Names in this list
            // that have no case, such as the numbered BIV and SIV variants, pass through the
            // switch with no effect. A new field needs both an entry here and a case below to be
            // set on a full refresh.
            if (bUpdAll == true)
            {
                modifiedList = new List<string>() {
                        "Ask", "Bid", "TDTime", "DTime", "MIV", "CTR", "YCTR", "PTR", "YPTR", "BIV", "BIV2", "BIV3", "BIV4", "BIV5",
                        "25FCIV", "25FPIV", "Delta", "ExtVal", "TV", "ATV", "YTV", "YATV", "TDate", "Gamma",
                        "HV-w13", "HV-w26", "HV-w4", "HV-w52", "HV-w8", "ImpVol", "YCloseImpVol", "PreImpVol",
                        "IntVal", "Last", "Margin", "OI", "TradingHours", "PreOI", "Rho", "SIV", "SIV2", "SIV3", "SIV4", "SIV5",
                        "TheoVal", "Theta", "TradingDay", "Putd", "Calld", "YPutd", "YCalld", "FIV",
                        "Volatility", "Straddle", "YStraddle", "StraddleStrike", "StraddleWeight", "25DCIV", "25DPIV", "10DCIV", "10DPIV", "UndOI", "UndVol",
                        "Vega", "VIX", "Vol", "CPIV", "CallOI", "YCallOI", "CallVol", "YCallVol", "PutOI", "YPutOI", "PutVol", "YPutVol",
                        "VIX1", "VIX2", "KUpCnt", "KUpVol", "KDnCnt", "KDnVol",
                        "CKUpCnt", "CKUpVol", "CKDnCnt", "CKDnVol", "PKUpCnt", "PKUpVol", "PKDnCnt", "PKDnVol",
                        "LR", "RealLR", "OPR", "ROI", "BER", "Charm", "Vanna", "Vomma", "Speed", "Zomma",
                        "EndDate", "CalendarDays", "RCTR", "RPTR", "YRCTR", "YRPTR",
                        "10DYdCIV", "10DYdPIV", "25DYdCIV", "25DYdPIV", "25FYdCIV", "25FYdPIV", "YFIV",

                        "E0_ImpVol", "E0_PreImpVol", "E0_Delta", "E0_Gamma", "E0_Vega", "E0_Theta", "E0_Rho", "E0_Charm", "E0_Vanna", "E0_Vomma", "E0_Speed", "E0_Zomma",
                        "TradingDate", "OpenDate", "ATMCIV", "ATMPIV"
                    };
            }
            else
            {
                // On the incremental path, only fields tagged "T" in strModified are applied, and
                // any name without a matching case is ignored.
                modifiedList = GetModifiedNames(strModified);
            }

            // Names are applied in list order, and a name that appears twice is simply processed
            // twice.
            for (int j = 0; j < modifiedList.Count; j++)
            {
                string modified = modifiedList[j];
                switch (modified)
                {
                    case "CalendarDays":
                        // CalendarDays is stored one less than the value the quote gives, so 30
                        // becomes 29. A long.MinValue from the quote becomes int.MinValue, which
                        // keeps the "no value" marker through the narrowing to int.
                        gd.CalendarDays =
                        quote.GetGreeksValue(modified) != long.MinValue ?
                            (int)quote.GetGreeksValue(modified) - 1 : int.MinValue;
                        break;

                    case "TradingDate":
                        // Uses the same marker mapping as CalendarDays, but without subtracting
                        // one. OpenDate and EndDate below follow this same pattern.
                        gd.TradingDate =
                            quote.GetGreeksValue(modified) != long.MinValue ?
                            (int)quote.GetGreeksValue(modified) : int.MinValue;
                        break;

                    case "OpenDate":
                        gd.OpenDate =
                        quote.GetGreeksValue(modified) != long.MinValue ?
                        (int)quote.GetGreeksValue(modified) : int.MinValue;
                        break;

                    case "EndDate":
                        gd.EndDate =
                        quote.GetGreeksValue(modified) != long.MinValue ?
                        (int)quote.GetGreeksValue(modified) : int.MinValue;
                        break;

                    case "Ask":
                        // Ask, Bid and the other fields read from typed quote properties without a
                        // display string, such as Last, Margin and OI, are only copied; no string
                        // is built for them in this method.
                        gd.Ask = quote.Ask;
                        break;

                    case "Bid":
                        gd.Bid = quote.Bid;
                        break;

                    case "TDTime":
                        // TDTime and DTime share display mode 6 and a fixed fraction of 4, instead
                        // of one of the frac_ fields.
                        gd.TDTime = quote.GetGreeksValue(modified);
                        gd.TDTimeString = GreeksConvertToDisplay(6, gd.TDTime, 4, 0);
                        break;

                    case "DTime":
                        gd.DTime = quote.GetGreeksValue(modified);
                        gd.DTimeString = GreeksConvertToDisplay(6, gd.DTime, 4, 0);
                        break;

                    case "MIV":
                        // MIV feeds two strings: its own string, and MarginString, which is built
                        // from MIV passed as the last argument. The Margin case below sets
                        // gd.Margin but leaves MarginString unchanged.
                        gd.MIV = quote.GetGreeksValue(modified);
                        gd.MIVString = GreeksConvertToDisplay(3, gd.MIV, frac_IV, 0);
                        gd.MarginString = GreeksConvertToDisplay(5, 0, 0, gd.MIV);
                        break;

                    case "CTR":
                        // CTR through YRPTR, the ATM fields and the 25F fields all use display
                        // mode 1 with frac_IV, and none of them sets a recalc flag.
                        gd.CTR = quote.GetGreeksValue(modified);
                        gd.CTRString = GreeksConvertToDisplay(1, gd.CTR, frac_IV, 0);
                        break;

                    case "YCTR":
                        gd.YCTR = quote.GetGreeksValue(modified);
                        gd.YCTRString = GreeksConvertToDisplay(1, gd.YCTR, frac_IV, 0);
                        break;

                    case "PTR":
                        gd.PTR = quote.GetGreeksValue(modified);
                        gd.PTRString = GreeksConvertToDisplay(1, gd.PTR, frac_IV, 0);
                        break;

                    case "YPTR":
                        gd.YPTR = quote.GetGreeksValue(modified);
                        gd.YPTRString = GreeksConvertToDisplay(1, gd.YPTR, frac_IV, 0);
                        break;

                    case "RCTR":
                        gd.RCTR = quote.GetGreeksValue(modified);
                        gd.RCTRString = GreeksConvertToDisplay(1, gd.RCTR, frac_IV, 0);
                        break;

                    case "RPTR":
                        gd.RPTR = quote.GetGreeksValue(modified);
                        gd.RPTRString = GreeksConvertToDisplay(1, gd.RPTR, frac_IV, 0);
                        break;

                    case "YRCTR":
                        gd.YRCTR = quote.GetGreeksValue(modified);
                        gd.YRCTRString = GreeksConvertToDisplay(1, gd.YRCTR, frac_IV, 0);
                        break;

                    case "YRPTR":
                        gd.YRPTR = quote.GetGreeksValue(modified);
                        gd.YRPTRString = GreeksConvertToDisplay(1, gd.YRPTR, frac_IV, 0);
                        break;

                    case "BIV":
                        // BIV comes from a typed property of the quote and is formatted with mode
                        // 3, like ImpVol and SIV; the fields read by name through GetGreeksValue
                        // mostly use mode 1.
                        gd.BIV = quote.BIV;
                        gd.BIVString = GreeksConvertToDisplay(3, gd.BIV, frac_IV, 0);
                        break;
                    case "ATMCIV":
                        gd.ATMCIV = quote.GetGreeksValue(modified);
                        gd.ATMCIVString = GreeksConvertToDisplay(1, gd.ATMCIV, frac_IV, 0);
                        break;

                    case "ATMPIV":
                        gd.ATMPIV = quote.GetGreeksValue(modified);
                        gd.ATMPIVString = GreeksConvertToDisplay(1, gd.ATMPIV, frac_IV, 0);
                        break;

                    case "25FCIV":
                        gd.FCIV25 = quote.GetGreeksValue(modified);
                        gd.FCIV25String = GreeksConvertToDisplay(1, gd.FCIV25, frac_IV, 0);
                        break;

                    case "25FPIV":
                        gd.FPIV25 = quote.GetGreeksValue(modified);
                        gd.FPIV25String = GreeksConvertToDisplay(1, gd.FPIV25, frac_IV, 0);
                        break;

                    case "25FYdCIV":
                        gd.YFCIV25 = quote.GetGreeksValue(modified);
                        gd.YFCIV25String = GreeksConvertToDisplay(1, gd.YFCIV25, frac_IV, 0);
                        break;

                    case "25FYdPIV":
                        gd.YFPIV25 = quote.GetGreeksValue(modified);
                        gd.YFPIV25String = GreeksConvertToDisplay(1, gd.YFPIV25, frac_IV, 0);
                        break;

                    case "Delta":
                        // Delta uses mode 2 with its own frac_Delta fraction; the other
                        // first-order greeks below use mode 3.
                        gd.Delta = quote.Delta;
                        gd.DeltaString = GreeksConvertToDisplay(2, gd.Delta, frac_Delta, 0);
                        break;

                    case "ExtVal":
                        // ExtVal, TV and ATV are formatted per symbol through
                        // TCoreConvertToDisplay, not through the greeks formatter, so their
                        // decimals follow the instrument.
                        gd.ExtVal = quote.ExtVal;
                        gd.ExtValString = TCoreConvertToDisplay(quote.Symbol, gd.ExtVal);
                        break;

                    case "TV":
                        gd.TV = quote.GetGreeksValue(modified);
                        gd.TVString = TCoreConvertToDisplay(quote.Symbol, gd.TV);
                        break;

                    case "ATV":
                        gd.ATV = quote.GetGreeksValue(modified);
                        gd.ATVString = TCoreConvertToDisplay(quote.Symbol, gd.ATV);
                        break;

                    case "YTV":
                        gd.YTV = quote.GetGreeksValue(modified);
                        // YTV and YATV call TCoreAPI.Util.ConvertToDisplay directly. The "no
                        // value" marker is first turned into an empty string, with the quote value
                        // compared after a cast to decimal.
                        gd.YTVString = (decimal)quote.GetGreeksValue(modified) == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quote.Symbol, quote.GetGreeksValue(modified));
                        break;

                    case "YATV":
                        gd.YATV = quote.GetGreeksValue(modified);
                        gd.YATVString = (decimal)quote.GetGreeksValue(modified) == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quote.Symbol, quote.GetGreeksValue(modified));
                        break;

                    case "TDate":
                        // TDate gets no display string. Like CalendarDays it is lowered by one,
                        // but it stays a long, and the "no value" marker is left untouched rather
                        // than decremented.
                        gd.TDate = quote.GetGreeksValue(modified);
                        if (gd.TDate != long.MinValue)
                            gd.TDate -= 1;
                        break;

                    case "Gamma":
                        gd.Gamma = quote.Gamma;
                        gd.GammaString = GreeksConvertToDisplay(3, gd.Gamma, frac_Gamma, 0);
                        break;

                    case "HV-w13":
                        gd.HV_W13 = quote.HV_W13;
                        gd.HV_W13String = GreeksConvertToDisplay(3, gd.HV_W13, frac_IV, 0);
                        break;

                    case "HV-w26":
                        gd.HV_W26 = quote.HV_W26;
                        gd.HV_W26String = GreeksConvertToDisplay(3, gd.HV_W26, frac_IV, 0);
                        break;

                    case "HV-w4":
                        gd.HV_W4 = quote.HV_W4;
                        gd.HV_W4String = GreeksConvertToDisplay(3, gd.HV_W4, frac_IV, 0);
                        break;

                    case "HV-w52":
                        gd.HV_W52 = quote.HV_W52;
                        gd.HV_W52String = GreeksConvertToDisplay(3, gd.HV_W52, frac_IV, 0);
                        break;

                    case "HV-w8":
                        gd.HV_W8 = quote.HV_W8;
                        gd.HV_W8String = GreeksConvertToDisplay(3, gd.HV_W8, frac_IV, 0);
                        break;

                    case "ImpVol":
                        // ImpVol flags only the IV change, because that change compares
                        // ImpVolString with PreImpVolString.
                        gd.ImpVol = quote.ImpVol;
                        gd.ImpVolString = GreeksConvertToDisplay(3, gd.ImpVol, frac_IV, 0);
                        recalcIV = true;
                        break;

                    case "YCloseImpVol":
                        gd.YCloseImpVol = quote.GetGreeksValue(modified);
                        gd.YCloseImpVolString = GreeksConvertToDisplay(3, gd.YCloseImpVol, frac_IV, 0);
                        break;

                    case "PreImpVol":
                        // PreImpVol is also copied into PreVolatility. That makes it the base of
                        // the volatility change, the base of the IV change and the reference for
                        // both previous-day skews, which is why it sets four flags.
                        gd.PreImpVol = quote.PreImpVol;
                        gd.PreImpVolString = GreeksConvertToDisplay(3, gd.PreImpVol, frac_IV, 0);
                        gd.PreVolatility = quote.PreImpVol;
                        gd.PreVolatilityString = GreeksConvertToDisplay(1, gd.PreVolatility, frac_IV, 0);
                        recalcYCSkew = true;
                        recalcYPSkew = true;
                        recalcVol = true;
                        recalcIV = true;
                        break;

                    case "IntVal":
                        gd.IntVal = quote.IntVal;
                        // IntVal follows the YTV pattern: the "no value" marker gives an empty
                        // string, and anything else is converted per symbol.
                        gd.IntValString = (decimal)quote.IntVal == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quote.Symbol, quote.IntVal);
                        break;

                    case "Last":
                        gd.Last = quote.Last;
                        break;

                    case "Margin":
                        gd.Margin = quote.Margin;
                        break;

                    case "OI":
                        gd.OI = quote.OI;
                        break;

                    case "TradingHours":
                        // PreciseTime has no case of its own, so it is refreshed only when
                        // TradingHours is in the update.
                        gd.PreciseTime = quote.PreciseTime;
                        gd.TradingHours = quote.TradingHours;
                        break;

                    case "PreOI":
                        gd.PreOI = quote.PreOI;
                        break;

                    case "Rho":
                        gd.Rho = quote.Rho;
                        gd.RhoString = GreeksConvertToDisplay(3, gd.Rho, frac_Rho, 0);
                        break;

                    case "SIV":
                        gd.SIV = quote.SIV;
                        gd.SIVString = GreeksConvertToDisplay(3, gd.SIV, frac_IV, 0);
                        break;

                    case "TheoVal":
                        gd.TheoVal = quote.TheoVal;
                        // TheoryString is first built with mode 4. When that result is not empty,
                        // it is then re-rounded to as many decimals as the symbol's tick size has.
                        gd.TheoryString = GreeksConvertToDisplay(4, 0, 0, gd.TheoVal);
                        if (gd.TheoryString != "")
                        {
                            // -1 means no precision was found. The value stays -1 only if looking
                            // up the instrument throws, and in that case the mode 4 string is kept
                            // unchanged.
                            int nTheoryPrecision = -1;
                            try
                            {
                                var oInstrumentInfo = TCoreAPI.Util.GetInstrumentInfo(quote.Symbol);

                                double dblTickSize = 0.0;
                                if (double.TryParse(oInstrumentInfo.TickSize, out dblTickSize))
                                {
                                    // Decimals are counted from the tick size's text. For a tick
                                    // of 0.05 the text is "0.05", the dot is at index 1 of a
                                    // 4-character string, and 4 - 1 - 1 gives 2. A whole tick such
                                    // as 1 has no dot and gives 0.
                                    var strTickSize = dblTickSize.ToString();
                                    if (strTickSize.IndexOf('.') > 0)
                                    {
                                        nTheoryPrecision = strTickSize.Length - strTickSize.IndexOf('.') - 1;
                                    }
                                    else
                                    {
                                        nTheoryPrecision = 0;
                                    }
                                }
                                else
                                {
                                    // A tick size that does not parse as a double falls back to
                                    // two decimals.
                                    nTheoryPrecision = 2;

                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while reading instrument info is logged rather than
                                // thrown, so the update of the other fields goes on.
                                _logManager.Error($"{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                            }



                            if (nTheoryPrecision >= 0)
                            {
                                decimal d = 0;
                                // If TheoryString does not parse as a decimal, d stays 0 and the
                                // result becomes zero at the chosen precision.
                                Decimal.TryParse(gd.TheoryString, out d);
                                // Rounds half away from zero before formatting, so 1.235 at two
                                // decimals gives 1.24. The F format pads with zeros, so 1.2 gives
                                // "1.20".
                                gd.TheoryString = string.Format("{0:F" + nTheoryPrecision.ToString() + "}", Math.Round(d, nTheoryPrecision, MidpointRounding.AwayFromZero));
                            }
                        }
                        break;

                    case "Theta":
                        gd.Theta = quote.Theta;
                        gd.ThetaString = GreeksConvertToDisplay(3, gd.Theta, frac_Theta, 0);
                        break;

                    case "TradingDay":
                        gd.TradingDay = quote.TradingDay;
                        break;

                    case "Putd":
                        // Putd and Calld are the inputs to today's skews; each flags only the skew
                        // on its own side, while Volatility below flags both.
                        gd.PutD = quote.GetGreeksValue(modified);
                        gd.PutDString = GreeksConvertToDisplay(1, gd.PutD, frac_IV, 0);
                        recalcPSkew = true;
                        break;

                    case "Calld":
                        gd.CallD = quote.GetGreeksValue(modified);
                        gd.CallDString = GreeksConvertToDisplay(1, gd.CallD, frac_IV, 0);
                        recalcCSkew = true;
                        break;

                    case "YPutd":
                        // YPutd and YCalld flag the previous-day skews, which PreImpVol also flags
                        // because it is their shared reference.
                        gd.YPutD = quote.GetGreeksValue(modified);
                        gd.YPutDString = GreeksConvertToDisplay(1, gd.YPutD, frac_IV, 0);
                        recalcYPSkew = true;
                        break;

                    case "YCalld":
                        gd.YCallD = quote.GetGreeksValue(modified);
                        gd.YCallDString = GreeksConvertToDisplay(1, gd.YCallD, frac_IV, 0);
                        recalcYCSkew = true;
                        break;

                    case "FIV":
                        gd.FIV = quote.GetGreeksValue(modified);
                        gd.FIVString = GreeksConvertToDisplay(1, gd.FIV, frac_IV, 0);
                        break;

                    case "YFIV":
                        gd.YFIV = quote.GetGreeksValue(modified);
                        gd.YFIVString = GreeksConvertToDisplay(1, gd.YFIV, frac_IV, 0);
                        break;

                    case "Volatility":
                        // Volatility is the reference for today's skews and the new side of the
                        // volatility change, so it sets three flags.
                        gd.Volatility = quote.GetGreeksValue(modified);
                        gd.VolatilityString = GreeksConvertToDisplay(1, gd.Volatility, frac_IV, 0);
                        recalcCSkew = true;
                        recalcPSkew = true;
                        recalcVol = true;
                        break;

                    case "Straddle":
                        // No display string is built for Straddle here; StraddleString is built
                        // after the loop from Straddle times StraddleWeight.
                        gd.Straddle = quote.GetGreeksValue(modified);
                        recalcStraddle = true;
                        break;

                    case "YStraddle":
                        gd.YStraddle = quote.GetGreeksValue(modified);
                        recalcYStraddle = true;
                        break;

                    case "StraddleStrike":
                        // StraddleStrike is formatted on its own with mode 4 and takes no part in
                        // the straddle product.
                        gd.StraddleStrike = quote.GetGreeksValue(modified);
                        gd.StraddleStrikeString = GreeksConvertToDisplay(4, 0, 0, gd.StraddleStrike);
                        break;

                    case "StraddleWeight":
                        // StraddleWeight scales both the current and the previous-day straddle, so
                        // it flags both of them.
                        gd.StraddleWeight = quote.GetGreeksValue(modified);
                        recalcStraddle = true;
                        recalcYStraddle = true;
                        break;

                    case "25DCIV":
                        gd.CIV25D = quote.GetGreeksValue(modified);
                        gd.CIV25DString = GreeksConvertToDisplay(1, gd.CIV25D, frac_IV, 0);
                        break;

                    case "25DPIV":
                        gd.PIV25D = quote.GetGreeksValue(modified);
                        gd.PIV25DString = GreeksConvertToDisplay(1, gd.PIV25D, frac_IV, 0);
                        break;

                    case "10DCIV":
                        gd.CIV10D = quote.GetGreeksValue(modified);
                        gd.CIV10DString = GreeksConvertToDisplay(1, gd.CIV10D, frac_IV, 0);
                        break;

                    case "10DPIV":
                        gd.PIV10D = quote.GetGreeksValue(modified);
                        gd.PIV10DString = GreeksConvertToDisplay(1, gd.PIV10D, frac_IV, 0);
                        break;

                    case "25DYdCIV":
                        gd.YCIV25D = quote.GetGreeksValue(modified);
                        gd.YCIV25DString = GreeksConvertToDisplay(1, gd.YCIV25D, frac_IV, 0);
                        break;

                    case "25DYdPIV":
                        gd.YPIV25D = quote.GetGreeksValue(modified);
                        gd.YPIV25DString = GreeksConvertToDisplay(1, gd.YPIV25D, frac_IV, 0);
                        break;

                    case "10DYdCIV":
                        gd.YCIV10D = quote.GetGreeksValue(modified);
                        gd.YCIV10DString = GreeksConvertToDisplay(1, gd.YCIV10D, frac_IV, 0);
                        break;

                    case "10DYdPIV":
                        gd.YPIV10D = quote.GetGreeksValue(modified);
                        gd.YPIV10DString = GreeksConvertToDisplay(1, gd.YPIV10D, frac_IV, 0);
                        break;

                    case "UndOI":
                        gd.UndOI = quote.UndOI;
                        break;

                    case "UndVol":
                        gd.UndVol = quote.UndVol;
                        break;

                    case "Vega":
                        gd.Vega = quote.Vega;
                        gd.VegaString = GreeksConvertToDisplay(3, gd.Vega, frac_Vega, 0);
                        break;

                    case "VIX":
                        gd.VIX = quote.VIX;
                        break;

                    case "Vol":
                        gd.Vol = quote.Vol;
                        break;

                    case "CPIV":
                        // CPIV is formatted like ImpVol, with mode 3.
                        gd.CPIV = quote.GetGreeksValue(modified);
                        gd.CPIVString = GreeksConvertToDisplay(3, gd.CPIV, frac_IV, 0);
                        break;

                    case "CallOI":
                        // The call and put open-interest and volume fields, VIX1, VIX2 and the up
                        // and down counters that follow are stored as read, with no display
                        // string.
                        gd.CallOI = quote.GetGreeksValue(modified);
                        break;

                    case "YCallOI":
                        gd.YCallOI = quote.GetGreeksValue(modified);
                        break;

                    case "CallVol":
                        gd.CallVol = quote.GetGreeksValue(modified);
                        break;

                    case "YCallVol":
                        gd.YCallVol = quote.GetGreeksValue(modified);
                        break;

                    case "PutOI":
                        gd.PutOI = quote.GetGreeksValue(modified);
                        break;

                    case "YPutOI":
                        gd.YPutOI = quote.GetGreeksValue(modified);
                        break;

                    case "PutVol":
                        gd.PutVol = quote.GetGreeksValue(modified);
                        break;

                    case "YPutVol":
                        gd.YPutVol = quote.GetGreeksValue(modified);
                        break;

                    case "VIX1":
                        gd.VIX1 = quote.GetGreeksValue(modified);
                        break;

                    case "VIX2":
                        gd.VIX2 = quote.GetGreeksValue(modified);
                        break;

                    case "KUpCnt":
                        gd.KUpCnt = quote.GetGreeksValue(modified);
                        break;

                    case "KUpVol":
                        gd.KUpVol = quote.GetGreeksValue(modified);
                        break;

                    case "KDnCnt":
                        gd.KDnCnt = quote.GetGreeksValue(modified);
                        break;

                    case "KDnVol":
                        gd.KDnVol = quote.GetGreeksValue(modified);
                        break;

                    case "CKUpCnt":
                        gd.CKUpCnt = quote.GetGreeksValue(modified);
                        break;

                    case "CKUpVol":
                        gd.CKUpVol = quote.GetGreeksValue(modified);
                        break;

                    case "CKDnCnt":
                        gd.CKDnCnt = quote.GetGreeksValue(modified);
                        break;

                    case "CKDnVol":
                        gd.CKDnVol = quote.GetGreeksValue(modified);
                        break;

                    case "PKUpCnt":
                        gd.PKUpCnt = quote.GetGreeksValue(modified);
                        break;

                    case "PKUpVol":
                        gd.PKUpVol = quote.GetGreeksValue(modified);
                        break;

                    case "PKDnCnt":
                        gd.PKDnCnt = quote.GetGreeksValue(modified);
                        break;

                    case "PKDnVol":
                        gd.PKDnVol = quote.GetGreeksValue(modified);
                        break;

                    //***************************************************
                    // 前一交易日選擇權 Greeks後端運算

                    case "LR":
                        // LR uses mode 3 and RealLR uses mode 2, both with frac_IV; OPR, ROI and
                        // BER below use mode 1.
                        gd.LR = quote.GetGreeksValue(modified);
                        gd.LRString = GreeksConvertToDisplay(3, gd.LR, frac_IV, 0);
                        break;

                    case "RealLR":
                        gd.RealLR = quote.GetGreeksValue(modified);
                        gd.RealLRString = GreeksConvertToDisplay(2, gd.RealLR, frac_IV, 0);
                        break;

                    case "OPR":
                        gd.OPR = quote.GetGreeksValue(modified);
                        gd.OPRString = GreeksConvertToDisplay(1, gd.OPR, frac_IV, 0);
                        break;

                    case "ROI":
                        gd.ROI = quote.GetGreeksValue(modified);
                        gd.ROIString = GreeksConvertToDisplay(1, gd.ROI, frac_IV, 0);
                        break;

                    case "BER":
                        gd.BER = quote.GetGreeksValue(modified);
                        gd.BERString = GreeksConvertToDisplay(1, gd.BER, frac_IV, 0);
                        break;

                    case "Charm":
                        // Charm through Zomma all format with mode 3 and the frac_Delta fraction,
                        // not a fraction of their own.
                        gd.Charm = quote.GetGreeksValue(modified);
                        gd.CharmString = GreeksConvertToDisplay(3, gd.Charm, frac_Delta, 0);
                        break;

                    case "Vanna":
                        gd.Vanna = quote.GetGreeksValue(modified);
                        gd.VannaString = GreeksConvertToDisplay(3, gd.Vanna, frac_Delta, 0);
                        break;

                    case "Vomma":
                        gd.Vomma = quote.GetGreeksValue(modified);
                        gd.VommaString = GreeksConvertToDisplay(3, gd.Vomma, frac_Delta, 0);
                        break;

                    case "Speed":
                        gd.Speed = quote.GetGreeksValue(modified);
                        gd.SpeedString = GreeksConvertToDisplay(3, gd.Speed, frac_Delta, 0);
                        break;

                    case "Zomma":
                        gd.Zomma = quote.GetGreeksValue(modified);
                        gd.ZommaString = GreeksConvertToDisplay(3, gd.Zomma, frac_Delta, 0);
                        break;

                    //***************************************************
                    // E0IV 後端運算

                    case "E0_ImpVol":
                        // Each E0_ field uses the same mode and fraction as its counterpart
                        // without the prefix; for example, E0_Delta uses mode 2 with frac_Delta,
                        // like Delta. None of the E0_ fields sets a recalc flag.
                        gd.E0_ImpVol = quote.GetGreeksValue(modified);
                        gd.E0_ImpVolString = GreeksConvertToDisplay(3, gd.E0_ImpVol, frac_IV, 0);
                        break;

                    case "E0_PreImpVol":
                        gd.E0_PreImpVol = quote.GetGreeksValue(modified);
                        gd.E0_PreImpVolString = GreeksConvertToDisplay(3, gd.E0_PreImpVol, frac_IV, 0);
                        break;

                    case "E0_Delta":
                        gd.E0_Delta = quote.GetGreeksValue(modified);
                        gd.E0_DeltaString = GreeksConvertToDisplay(2, gd.E0_Delta, frac_Delta, 0);
                        break;

                    case "E0_Gamma":
                        gd.E0_Gamma = quote.GetGreeksValue(modified);
                        gd.E0_GammaString = GreeksConvertToDisplay(3, gd.E0_Gamma, frac_Gamma, 0);
                        break;

                    case "E0_Vega":
                        gd.E0_Vega = quote.GetGreeksValue(modified);
                        gd.E0_VegaString = GreeksConvertToDisplay(3, gd.E0_Vega, frac_Vega, 0);
                        break;

                    case "E0_Theta":
                        gd.E0_Theta = quote.GetGreeksValue(modified);
                        gd.E0_ThetaString = GreeksConvertToDisplay(3, gd.E0_Theta, frac_Theta, 0);
                        break;

                    case "E0_Rho":
                        gd.E0_Rho = quote.GetGreeksValue(modified);
                        gd.E0_RhoString = GreeksConvertToDisplay(3, gd.E0_Rho, frac_Rho, 0);
                        break;

                    case "E0_Charm":
                        gd.E0_Charm = quote.GetGreeksValue(modified);
                        gd.E0_CharmString = GreeksConvertToDisplay(3, gd.E0_Charm, frac_Delta, 0);
                        break;

                    case "E0_Vanna":
                        gd.E0_Vanna = quote.GetGreeksValue(modified);
                        gd.E0_VannaString = GreeksConvertToDisplay(3, gd.E0_Vanna, frac_Delta, 0);
                        break;

                    case "E0_Vomma":
                        gd.E0_Vomma = quote.GetGreeksValue(modified);
                        gd.E0_VommaString = GreeksConvertToDisplay(3, gd.E0_Vomma, frac_Delta, 0);
                        break;

                    case "E0_Speed":
                        gd.E0_Speed = quote.GetGreeksValue(modified);
                        gd.E0_SpeedString = GreeksConvertToDisplay(3, gd.E0_Speed, frac_Delta, 0);
                        break;

                    case "E0_Zomma":
                        gd.E0_Zomma = quote.GetGreeksValue(modified);
                        gd.E0_ZommaString = GreeksConvertToDisplay(3, gd.E0_Zomma, frac_Delta, 0);
                        break;
                }
            }

            //******************************************

            if ((recalcStraddle == true) && (gd.StraddleWeight > 0) && (gd.Straddle != long.MinValue))
            {
                // The displayed straddle is the product of Straddle and StraddleWeight; for a
                // Straddle of 5 and a weight of 2, d is 10 before mode 7 formatting. It is rebuilt
                // only when the weight is positive and Straddle has a value; otherwise
                // StraddleString keeps whatever an earlier call left.
                decimal d = (decimal)gd.Straddle * (decimal)gd.StraddleWeight;
                gd.StraddleString = GreeksConvertToDisplay(7, 0, 0, d);
            }

            if ((recalcYStraddle == true) && (gd.StraddleWeight > 0) && (gd.YStraddle != long.MinValue))
            {
                // The previous-day straddle is built the same way, using the same weight.
                decimal d = (decimal)gd.YStraddle * (decimal)gd.StraddleWeight;
                gd.YStraddleString = GreeksConvertToDisplay(7, 0, 0, d);
            }

            if (recalcStraddle || recalcYStraddle)
            {
                // The change is reset to the "no value" marker and "-" first. It therefore reads
                // as missing unless both straddle strings are present and neither is "-".
                gd.StraddleChange = long.MinValue;
                gd.StraddleChangeString = "-";
                if (!Utility.IsNullOrEmpty(gd.StraddleString) && !Utility.IsNullOrEmpty(gd.YStraddleString) &&
                    gd.StraddleString != "-" && gd.YStraddleString != "-")
                {
                    // Compares the two display strings, not the raw fields, so the change is
                    // measured in displayed units; decimal.Parse throws if either string is
                    // neither "-" nor a number. For "12.5" and "10", d is 2.5, StraddleChange
                    // becomes 25000000000 and the string is "▲2.5". A zero difference leaves the
                    // string as "-".
                    decimal d = (decimal.Parse(gd.StraddleString) - decimal.Parse(gd.YStraddleString));
                    gd.StraddleChange = (long)(d * 10000000000);
                    if (d < 0)
                    {
                        gd.StraddleChangeString = string.Format("▼{0}", Math.Abs(d));
                    }
                    else if (d > 0)
                    {
                        gd.StraddleChangeString = string.Format("▲{0}", d);
                    }
                }
                // The percent string is reset to "-". It is filled only when a change was computed
                // and the weight is positive.
                gd.StraddleChangePercentString = "-";
                if (gd.StraddleChange != long.MinValue && gd.StraddleWeight > 0 )
                {
                    gd.StraddleChangePercentString = string.Format("{0:0.00}%", gd.StraddleChange / ((double)gd.Straddle * (double)gd.StraddleWeight) * 100);
                }
            }

            //******************************************

            string tmp = "-";
            long value = long.MinValue;

            // Today's call and put skews are measured against the current Volatility. The previous
            // day's skews are measured against PreImpVol. That is why a change to Volatility flags
            // today's skews, and one to PreImpVol flags both Y skews.
            if (recalcCSkew == true)
            {
                // CPIVToCPSkew returns both the display string and the value through out
                // parameters, so each skew's value and string are always written as a pair.
                CPIVToCPSkew(gd.CallD, gd.Volatility, out tmp, out value);
                gd.CSkew = value;
                gd.CSkewString = tmp;
            }
            if (recalcPSkew == true)
            {
                CPIVToCPSkew(gd.PutD, gd.Volatility, out tmp, out value);
                gd.PSkew = value;
                gd.PSkewString = tmp;
            }
            if (recalcYCSkew == true)
            {
                CPIVToCPSkew(gd.YCallD, gd.PreImpVol, out tmp, out value);
                gd.YCSkew = value;
                gd.YCSkewString = tmp;
            }
            if (recalcYPSkew == true)
            {
                CPIVToCPSkew(gd.YPutD, gd.PreImpVol, out tmp, out value);
                gd.YPSkew = value;
                gd.YPSkewString = tmp;
            }

            //********************************************

            if (recalcVol == true)
            {
                // Both sides start at 0 and are parsed from the display strings with "%" removed,
                // so a blank or unparsable string counts as 0.
                decimal decPreVol = 0;
                decimal decNewVol = 0;
                try
                {
                    if (!string.IsNullOrWhiteSpace(gd.PreVolatilityString))
                        decimal.TryParse(gd.PreVolatilityString.Replace("%", ""), out decPreVol);
                    if (!string.IsNullOrWhiteSpace(gd.VolatilityString))
                        decimal.TryParse(gd.VolatilityString.Replace("%", ""), out decNewVol);
                }
                catch (Exception ex)
                {
                    _logManager.Error($"{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                }

                decimal decTemp = decNewVol - decPreVol;
                // Any change that is not negative gets the up arrow. Going from 20.00 to 22.00
                // gives "▲2.00", and equal values give "▲0.00", because decimal subtraction keeps
                // the scale.
                if (decTemp < 0)
                {
                    gd.VolatilityChangeString = string.Format("▼{0}", Math.Abs(decTemp));

                }
                else
                {
                    gd.VolatilityChangeString = string.Format("▲{0}", decTemp);
                }

                decimal decTemp2 = decNewVol - decPreVol;
                string strPercent = "";
                // The percent is left empty when nothing changed or when the base is 0, which also
                // avoids dividing by zero. Going from 20.00 to 22.00 gives "(10.00%)", with
                // parentheses.
                if (decTemp2 != 0 && decPreVol != 0)
                {
                    strPercent = string.Format(
                       "({0:0.00}%)",
                       ((decTemp2 / decPreVol) * 100));
                }
                gd.VolatilityChangePercentString = strPercent;
            }

            if (recalcIV == true)
            {
                // Parses the two strings the same way as the volatility change, but compares
                // ImpVolString with PreImpVolString.
                decimal decPreIV = 0;
                decimal decNewIV = 0;
                try
                {
                    if (!string.IsNullOrWhiteSpace(gd.PreImpVolString))
                        decimal.TryParse(gd.PreImpVolString.Replace("%", ""), out decPreIV);
                    if (!string.IsNullOrWhiteSpace(gd.ImpVolString))
                        decimal.TryParse(gd.ImpVolString.Replace("%", ""), out decNewIV);
                }
                catch (Exception ex)
                {
                    _logManager.Error($"{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                }
                decimal decTemp = decNewIV - decPreIV;
                if (decTemp < 0)
                {
                    gd.ImpVolChangeString = string.Format("▼{0}", Math.Abs(decTemp));

                }
                else
                {
                    gd.ImpVolChangeString = string.Format("▲{0}", decTemp);

                }

                gd.ImpVolChangeString = (decNewIV - decPreIV).ToString();

                decimal decTemp2 = decNewIV - decPreIV;
                string strPercent = "";
                // Unlike the volatility percent, this one has no parentheses: going from 20.00 to
                // 22.00 gives "10.00%". It stays empty when nothing changed or the base is 0.
                if (decTemp2 != 0 && decPreIV != 0)
                {
                    strPercent = string.Format(
                       "{0:0.00}%",
                       ((decTemp2 / decPreIV) * 100));
                }
                gd.ImpVolChangePercentString = strPercent;

            }
        }
    }
}
