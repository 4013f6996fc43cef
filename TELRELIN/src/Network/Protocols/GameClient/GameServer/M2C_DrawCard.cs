/*
 * Message of a result byte, then a count-prefixed array of nested hero records.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_DrawCard : ProtocolBase
	{
		public byte result;
		public DB_HERO_DATA[] heros;
	}
}
