using Invent.Info;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Invent.Protocol
{
    /// <summary>
    /// What every protocol shares: the framing and request pairing over the data link, and the
    /// packet structs turned into bytes and back.
    /// </summary>
    public abstract class ProtocolBase : IDisposable
    {
        readonly PacketLink packetLink;
        readonly RequestLink requestLink;

        public IRequest Request => requestLink;
        public EProtocolId ProtocolId { get; init; }
        public byte ProtocolVersion { get; set; }
        public InfoContainer InfoContainer { get; set; }
        public FlagValues FlagValues { get; set; }

        protected ProtocolBase(EProtocolId protocolId, IDataLink link)
        {
            ProtocolId = protocolId;
            packetLink = new PacketLink(link);
            requestLink = new RequestLink(packetLink);
        }

        protected void DebugPrint(string text)
        {
            SysLog.WriteLine(text);
        }

        /// <summary>
        /// Fills the request's Length and Type, sends it, and returns the answer as TRes, or null
        /// when no answer came, the ECU answered with an error, or the answer is too short.
        /// </summary>
        protected async Task<TRes?> SendRequest<TPacketType, TReq, TRes>(TPacketType type, TReq req = default)
            where TPacketType : Enum where TReq : struct where TRes : struct
        {
            object boxed = req;
            int size = Marshal.SizeOf<TReq>();
            byte typeByte = Convert.ToByte(type);
            typeof(TReq).GetField("Length").SetValue(boxed, (byte)size);
            typeof(TReq).GetField("Type").SetValue(boxed, typeByte);

            var res = await Request.SendRequest(new PacketData { Version = ProtocolVersion, Type = typeByte, Data = ToBytes(boxed, size) });
            if (res is null || res.Data.Length < Marshal.SizeOf<TRes>())
                return null;
            return FromBytes<TRes>(res.Data);
        }

        static byte[] ToBytes(object value, int size)
        {
            var buf = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, ptr, false);
                Marshal.Copy(ptr, buf, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return buf;
        }

        static T FromBytes<T>(byte[] data) where T : struct
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Lets go of the link, so a protocol that is no longer used reads no bytes.
        /// </summary>
        public void Dispose()
        {
            requestLink.Dispose();
            packetLink.Dispose();
        }
    }
}
