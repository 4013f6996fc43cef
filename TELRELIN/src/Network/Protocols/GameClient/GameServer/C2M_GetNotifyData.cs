/*
 * Message with no fields; packed, it is only its 4-byte ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class C2M_GetNotifyData : ProtocolBase
	{
	}
}
