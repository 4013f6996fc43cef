/*
 * Message carrying one int nFriendLimit, 4 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_FriendExpand : ProtocolBase
	{
		public int nFriendLimit;
	}
}
