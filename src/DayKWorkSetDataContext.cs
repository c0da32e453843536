/*
 * Holds one DayKDataCount under a string key as a dedicated work-set event; DequeueSubUnsub builds
 * one per DayK subscription for login type 9, keyed by symbol, and feeds it to the history work
 * set.
 */
using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Domains.Services.Quote;
using System;
using System.Collections.Generic;

namespace TCoreQuoteService
{

    #region DayKWorkSetDataContext

    public class DayKWorkSetDataContext : EPDedicatedEventBase
    {
        private DayKDataCount _value;
        private string _key;

        public override string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        public override object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Values that are not DayKDataCount are stored as null by the as cast.
                _value = value as DayKDataCount;
            }
        }

        ///// <summary>
        ///// 預留給工作集變更時需要安排那些調度/事件通知
        ///// </summary>
        public override Action<string, object, Dictionary<string, object>, Dictionary<string, object>> DedicateTask { get; set; }
    }

    #endregion

}
