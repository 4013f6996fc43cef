/*
 * Message carrying a single result byte after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_CreateBattle : ProtocolBase
	{
		public byte result;
	}
}
