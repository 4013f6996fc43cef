/*
 * Message carrying one long mail ID, 8 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_ReadMail : ProtocolBase
	{
		public long lMailID;
	}
}
