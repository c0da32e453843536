/*
 * A child event in a DayK work-set hierarchy that carries a DayKDataCount, its parent's key, a
 * subgroup name and a sub-task delegate, and builds DayKWorkSetDataToParentContext events that
 * pass a value up to a parent.
 */
using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Domains.Services.Quote;
using System;
using System.Collections.Generic;

namespace TCoreQuoteService
{
    public class DayKWorkSetChildDataContext : EPHeirarchySubEventBase
    {
        private DayKDataCount _value;
        private string _parentKey;
        /// <summary>
        /// Delegate slot taking a sub event and two dictionaries and returning the child-to-parent
        /// events; this class stores it but never calls it.
        /// </summary>
        private Func<EPHeirarchySubEventBase, Dictionary<string, object>, Dictionary<string, object>, List<EPHeirarchyChildToParentEventBase>>
            _heirarchySubTask;
        private string _subGroupName;

        public override string ParentKey { get { return _parentKey; } set { _parentKey = value; } }

        public override object Value { get { return _value; } set { _value = value as DayKDataCount; } }

        public override Func<EPHeirarchySubEventBase, Dictionary<string, object>, Dictionary<string, object>, List<EPHeirarchyChildToParentEventBase>>
            HeirarchySubTask { get { return _heirarchySubTask; } set { _heirarchySubTask = value; } }

        public override string SubGroupName { get { return _subGroupName; } set { _subGroupName = value; } }
        #region Functions

        public override EPHeirarchyChildToParentEventBase GenChildToParentEvent(object value, string parentKey = "")
        {
            // A null or empty parentKey falls back to this child's own ParentKey: with ParentKey
            // "A", no argument yields "A" and passing "B" yields "B". The result's Value is a
            // plain object, so value is kept as given.
            if (String.IsNullOrEmpty(parentKey))
            {
                DayKWorkSetDataToParentContext result = new DayKWorkSetDataToParentContext(this);
                result.ParentKey = ParentKey;
                result.Value = value;
                return result;
            }
            else
            {
                DayKWorkSetDataToParentContext result = new DayKWorkSetDataToParentContext(this);
                result.ParentKey = parentKey;
                result.Value = value;
                return result;
            }
        }

        #endregion
    }
}
