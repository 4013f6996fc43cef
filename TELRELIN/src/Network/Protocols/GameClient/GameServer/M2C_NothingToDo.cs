/*
 * Message carrying one long serverTime, 8 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_NothingToDo : ProtocolBase
	{
		public long serverTime;
	}
}
