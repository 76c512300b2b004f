/*
 * SendRequest returns a PacketData asynchronously; the contract also holds idle requests, an idle
 * delay and a broadcast callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Invent.Protocol
{
    public interface IRequest
    {
        Task<PacketData> SendRequest(PacketData request);

        List<IdleRequest> IdleRequests { get; set; }
        int IdleDelayMs { get; set; }
        
        
        public Action<PacketData> ReceiveBroadcast { get; set; }
    }
}
