/*
 * This is the contract for a gauge: a kind, an underlying object, a settable value id, options and
 * value source, and an Update call.
 */
using Invent.Info;

namespace Invent.Gauges
{
    public interface IGauge
    {
        EGaugeType Type { get; }
        object Instance { get; }

        void Update();
        EInfoValueId ValueId { get; set; }
        GaugeOptions Options { get; set; }

        InfoValues ValuesSource { get; set; }

        
    }
}
