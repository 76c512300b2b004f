/*
 * Disposable async ECU protocol: it reads ECU info, checks the connection, and reads or writes
 * parameters by id and table blocks by block id as raw byte arrays. Writes return a bool, and
 * ProtocolId is init-only.
 */
using Invent.Info;
using System;
using System.Threading.Tasks;

namespace Invent.Protocol
{
    public interface IProtocol : IDisposable
    {
        EProtocolId ProtocolId { get; init; }
        byte ProtocolVersion { get; set; }

        InfoContainer InfoContainer { get; set; }
        FlagValues FlagValues { get; set; }

        Task<EcuInfo> ReadEcuInfo();

        Task<bool> IsEcuConnected();

        Task<byte[]> ReadParam(int ParamId);
        Task<bool> WriteParam(int ParamId, byte[] data);

        Task<byte[]> ReadTableBlock(int BlockId);
        Task<bool> WriteTableBlock(int BlockId, byte[] Data);

    }
}
