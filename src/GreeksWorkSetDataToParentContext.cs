/*
 * Carries a value and target parent key up from a Greeks child context; the child it came from
 * goes to the base constructor.
 */
using Puzzle.Predefine.Domains.Infrastructure;

namespace TCoreQuoteService
{
    public class GreeksWorkSetDataToParentContext : EPHeirarchyChildToParentEventBase
    {
        public override string ParentKey { get; set; }

        public override object Value { get; set; }

        public GreeksWorkSetDataToParentContext(EPHeirarchySubEventBase subEvent)
         : base(subEvent)
        {
        }
    }

}
