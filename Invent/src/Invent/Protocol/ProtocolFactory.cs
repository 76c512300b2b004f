/*
 * Builds the protocol class for an id over the given data link; an id other than Ems or Jetronic
 * throws ArgumentOutOfRangeException.
 */
using System;

namespace Invent.Protocol
{
    public static class ProtocolFactory
    {
        public static IProtocol Create(EProtocolId protocolId, IDataLink link)
        {
            switch (protocolId)
            {
                case EProtocolId.Ems: return new ProtocolEms(link);
                case EProtocolId.Jetronic: return new ProtocolJetronic(link);
                default: throw new ArgumentOutOfRangeException(nameof(protocolId));
            }
        }
    }
}
