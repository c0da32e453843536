/*
 * Holds one OptionGreeks object from the quote wrapper library under a string key as a dedicated
 * event, with a DedicateTask delegate that the class only stores.
 */
using Puzzle.Predefine.Domains.Infrastructure;
using System;
using System.Collections.Generic;
using TCQuoteWrapperAPILib;

namespace TCoreQuoteService
{
    #region GreeksRawDataContext

    public class GreeksRawDataContext : EPDedicatedEventBase
    {
        private OptionGreeks _value;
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
                // Anything that is not an OptionGreeks, including null, is kept as null; the
                // setter never throws on a wrong type.
                _value = value as OptionGreeks;
            }
        }

        /// <summary>
        /// 預留給工作集變更時需要安排那些調度/事件通知
        /// </summary>
        public override Action<string, object, Dictionary<string, object>, Dictionary<string, object>> DedicateTask { get; set; }
    }
    #endregion
}
