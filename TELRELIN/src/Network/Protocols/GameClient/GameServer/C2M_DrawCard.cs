/*
 * Message of two bytes after its ID: type, then count.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class C2M_DrawCard : ProtocolBase
	{
		public byte type;
		public byte count;
	}
}
