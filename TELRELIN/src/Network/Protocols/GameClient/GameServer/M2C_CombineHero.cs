/*
 * Message of a result byte, an optional nested hero, a long array of foods, then money.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_CombineHero : ProtocolBase
	{
		public byte result;
		public DB_HERO_DATA Hero;
		public long[] Foods;
		public long lMoney;
	}
}
