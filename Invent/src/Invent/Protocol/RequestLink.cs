/*
 * Sends one request at a time over an IPacket and waits for its answer. SendRequest holds busy for
 * all its tries, and the idle loop holds it for a whole round of idle requests, so the two never
 * interleave. pending and pendingType tell OnReceivePacket which answer is awaited.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Invent.Protocol
{
    /// <summary>
    /// Pairs requests with answers: an answer's type is the request's type + 1, and RES_ERROR
    /// (0xFF) is an error answer. Each request gets a timeout and a few tries. While no request is
    /// in flight, the idle requests are sent every IdleDelayMs; their answers and every packet
    /// nobody waits for go to ReceiveBroadcast.
    /// </summary>
    public class RequestLink : IRequest, IDisposable
    {
        public const byte ResError = 0xFF;
        public const int TimeoutMs = 300;
        /// <summary>
        /// With TimeoutMs 300, a request that never gets an answer takes about 900 ms before
        /// SendRequest returns null.
        /// </summary>
        public const int Tries = 3;

        readonly IPacket packet;
        readonly SemaphoreSlim busy = new SemaphoreSlim(1, 1);
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        /// <summary>
        /// Non-null only while SendOnce waits.
        /// </summary>
        TaskCompletionSource<PacketData> pending;
        byte pendingType;

        public List<IdleRequest> IdleRequests { get; set; } = new List<IdleRequest>();
        public int IdleDelayMs { get; set; } = 100;
        public Action<PacketData> ReceiveBroadcast { get; set; }

        public RequestLink(IPacket packetLink)
        {
            packet = packetLink;
            packet.ReceivePacket = OnReceivePacket;
            Task.Run(IdleLoop);
        }

        void OnReceivePacket(PacketData pkt)
        {
            var waiting = pending;
            // The byte cast wraps, so a request of type 0xFF would expect 0x00.
            if (waiting != null && (pkt.Type == (byte)(pendingType + 1) || pkt.Type == ResError))
            {
                pending = null;
                waiting.TrySetResult(pkt);
                return;
            }
            ReceiveBroadcast?.Invoke(pkt);
        }

        async Task<PacketData> SendOnce(PacketData request)
        {
            // Continuations run asynchronously, so the awaiting code does not run on the receive
            // thread inside OnReceivePacket.
            var answer = new TaskCompletionSource<PacketData>(TaskCreationOptions.RunContinuationsAsynchronously);
            pendingType = request.Type;
            pending = answer;
            packet.SendPacket(request);
            var done = await Task.WhenAny(answer.Task, Task.Delay(TimeoutMs));
            pending = null;
            return done == answer.Task ? answer.Task.Result : null;
        }

        public async Task<PacketData> SendRequest(PacketData request)
        {
            await busy.WaitAsync();
            try
            {
                for (int i = 0; i < Tries && !stop.IsCancellationRequested; i++)
                {
                    var res = await SendOnce(request);
                    if (res != null)
                        return res.Type == ResError ? null : res;
                }
                return null;
            }
            finally
            {
                busy.Release();
            }
        }

        async Task IdleLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(IdleDelayMs, stop.Token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
                // Wait(0) skips this round instead of waiting while a request holds the link.
                if (IdleRequests.Count == 0 || !busy.Wait(0))
                    continue;
                try
                {
                    // A copy, so the list can change while the round is being sent.
                    foreach (var idle in IdleRequests.ToArray())
                    {
                        var res = await SendOnce(idle.Packet);
                        if (res != null && res.Type != ResError)
                            ReceiveBroadcast?.Invoke(res);
                    }
                }
                finally
                {
                    busy.Release();
                }
            }
        }

        public void Dispose()
        {
            // Ends the idle loop's delay; a SendRequest in progress stops after its current try.
            stop.Cancel();
            packet.ReceivePacket = null;
        }
    }
}
