/*
 * Message carrying one long friend number, 8 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class C2M_UpdateFriendNumber : ProtocolBase
	{
		public long lFriendNumber;
	}
}
