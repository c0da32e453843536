/*
 * Holds one GreeksData under a string key as a dedicated work-set event, shaped like the DayK
 * work-set context but typed for Greeks data; the DedicateTask delegate is only stored here.
 */
using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Domains.Services.Quote;
using System;
using System.Collections.Generic;

namespace TCoreQuoteService
{
    #region GreeksWorkSetDataContext

    public class GreeksWorkSetDataContext : EPDedicatedEventBase
    {
        private GreeksData _value;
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
                // Values other than GreeksData become null through the as cast, so readers must
                // expect null.
                _value = value as GreeksData;
            }
        }

        /// <summary>
        /// 預留給工作集變更時需要安排那些調度/事件通知
        /// </summary>
        public override Action<string, object, Dictionary<string, object>, Dictionary<string, object>> DedicateTask { get; set; }
    }

    #endregion
}
