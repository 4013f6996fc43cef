/*
 * Message carrying one uint flag value, 4 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_ModifyFlag : ProtocolBase
	{
		public uint uFlag;
	}
}
