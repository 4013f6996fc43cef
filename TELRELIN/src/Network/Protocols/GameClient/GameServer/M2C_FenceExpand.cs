/*
 * Message carrying one int nFenceLimit, 4 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_FenceExpand : ProtocolBase
	{
		public int nFenceLimit;
	}
}
