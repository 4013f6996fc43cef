/*
 * Message carrying one int nItemLimit, 4 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_ItemExpand : ProtocolBase
	{
		public int nItemLimit;
	}
}
