/*
 * Message carrying one long leader value, 8 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_SelfMember : ProtocolBase
	{
		public long leader;
	}
}
