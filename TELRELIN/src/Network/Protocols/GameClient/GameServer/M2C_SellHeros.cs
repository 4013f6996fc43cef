/*
 * Message of a count-prefixed long array Heros, then a long money value.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_SellHeros : ProtocolBase
	{
		public long[] Heros;
		public long lMoney;
	}
}
