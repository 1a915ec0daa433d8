/*
 * A ThreadSafeList of NanoleafClient entries that hands its logger to the base list and reports
 * the fixed name "NanoleafClientList".
 */
using Common.Internal;
using NanoleafLib.Hub;

namespace NanoleafLib.Hub
{
    public class NanoleafClientList : ThreadSafeList<NanoleafClient>
    {
        public NanoleafClientList(ITextLogger logger) : base(logger) { }

        protected override string Name
        {
            get { return "NanoleafClientList"; }
        }
    }
}
