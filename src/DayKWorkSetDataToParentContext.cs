/*
 * Carries a value and parent key up from a DayK child context, which passes itself to the base
 * constructor.
 */
using Puzzle.Predefine.Domains.Infrastructure;

namespace TCoreQuoteService
{
    public class DayKWorkSetDataToParentContext : EPHeirarchyChildToParentEventBase
    {
        public override string ParentKey { get; set; }

        public override object Value { get; set; }

        public DayKWorkSetDataToParentContext(EPHeirarchySubEventBase subEvent)
         : base(subEvent)
        {
        }
    }
}
