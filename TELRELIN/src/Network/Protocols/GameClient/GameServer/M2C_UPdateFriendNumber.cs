/*
 * Message carrying one long friend number, 8 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_UPdateFriendNumber : ProtocolBase
	{
		public long lFriendNumber;
	}
}
