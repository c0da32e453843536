using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Domains.Services.Quote;
using System;
using System.Collections.Generic;

namespace TCoreQuoteService
{
    /// <summary>
    /// A work set entry keyed by symbol, written like DayKWorkSetDataContext: its Value keeps only
    /// a T, and a value of any other type is stored as null.
    /// </summary>
    public abstract class WorkSetDataContext<T> : EPDedicatedEventBase where T : class
    {
        private T _value;

        public override string Key { get; set; }

        public override object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value as T;
            }
        }

        /// <summary>
        /// 預留給工作集變更時需要安排那些調度/事件通知
        /// </summary>
        public override Action<string, object, Dictionary<string, object>, Dictionary<string, object>> DedicateTask { get; set; }
    }

    public class UserDefineWorkSetDataContext : WorkSetDataContext<UserDefineData>
    {
    }

    /// <summary>
    /// A snapshot quote with its yyyyMMdd date, keyed by leg symbol.
    /// </summary>
    public class SnapshotQuoteWorkSetDataContext : WorkSetDataContext<Tuple<string, QuoteData>>
    {
    }

    /// <summary>
    /// Snapshot Greeks with their yyyyMMdd date, keyed by leg symbol.
    /// </summary>
    public class SnapshotGreeksWorkSetDataContext : WorkSetDataContext<Tuple<string, GreeksData>>
    {
    }

    public class SecWorkSetDataContext : WorkSetDataContext<SecDataCount>
    {
    }

    public class MatchListWorkSetDataContext : WorkSetDataContext<MatchListDataCount>
    {
    }

    public class PriceListWorkSetDataContext : WorkSetDataContext<PriceListDataCount>
    {
    }

    public class MinKWorkSetDataContext : WorkSetDataContext<MinKDataCount>
    {
    }

    public class VolWorkSetDataContext : WorkSetDataContext<VolDataCount>
    {
    }

    public class VolTWorkSetDataContext : WorkSetDataContext<HistoryTickDataCount>
    {
    }

    public class DayVolWorkSetDataContext : WorkSetDataContext<DayVolDataCount>
    {
    }

    public class SecGreeksWorkSetDataContext : WorkSetDataContext<SecGreeksDataCount>
    {
    }
}
