/*
 * There are two gauge kinds, Digital = 0 and Analog = 1, and IGauge.Type reports which one
 * applies.
 */
namespace Invent.Gauges
{
    public enum EGaugeType { Digital, Analog }
}
