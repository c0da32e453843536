// Stand-in for the host framework's event bases (Puzzle.Predefine.Domains.Infrastructure): the
// contexts that work sets, stores and hierarchies pass around.
using System;
using System.Collections.Generic;

namespace Puzzle.Predefine.Domains.Infrastructure
{
    /// <summary>
    /// An entry fed to a work set: its Key and Value reach the task of the store bound to it.
    /// </summary>
    public abstract class EPDedicatedEventBase
    {
        public abstract string Key { get; set; }

        public abstract object Value { get; set; }

        public abstract Action<string, object, Dictionary<string, object>, Dictionary<string, object>> DedicateTask { get; set; }
    }

    /// <summary>
    /// A child in an event hierarchy; it builds the events it sends up to a parent.
    /// </summary>
    public abstract class EPHeirarchySubEventBase
    {
        public abstract string ParentKey { get; set; }

        public abstract object Value { get; set; }

        public abstract Func<EPHeirarchySubEventBase, Dictionary<string, object>, Dictionary<string, object>, List<EPHeirarchyChildToParentEventBase>>
            HeirarchySubTask { get; set; }

        public abstract string SubGroupName { get; set; }

        public abstract EPHeirarchyChildToParentEventBase GenChildToParentEvent(object value, string parentKey = "");
    }

    /// <summary>
    /// The event a child sends to its parent; it remembers the child it came from.
    /// </summary>
    public abstract class EPHeirarchyChildToParentEventBase
    {
        protected EPHeirarchyChildToParentEventBase(EPHeirarchySubEventBase subEvent)
        {
            SubEvent = subEvent;
        }

        public EPHeirarchySubEventBase SubEvent { get; }

        public abstract string ParentKey { get; set; }

        public abstract object Value { get; set; }
    }
}
