/*
 * Names the protocol an IProtocol reports in ProtocolId: Ems = 0 or Jetronic = 1.
 */
namespace Invent.Protocol
{
    public enum EProtocolId
    {
        Ems,
        Jetronic
    }

}
