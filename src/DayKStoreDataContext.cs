/*
 * Holds one DayKDataCount under a string key as a dedicated event, with a DedicateTask delegate
 * that this class only stores and never calls.
 */
using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Domains.Services.Quote;
using System;
using System.Collections.Generic;

namespace TCoreQuoteService
{
    public class DayKStoreDataContext : EPDedicatedEventBase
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
                // The as cast keeps only DayKDataCount values; any other object, or null, is
                // stored as null without throwing.
                _value = value as DayKDataCount;
            }
        }

        /// <summary>
        /// 預留給工作集變更時需要安排那些調度/事件通知
        /// </summary>
        public override Action<string, object, Dictionary<string, object>, Dictionary<string, object>> DedicateTask { get; set; }
    }
}
