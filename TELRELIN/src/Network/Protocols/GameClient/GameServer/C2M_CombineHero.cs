/*
 * Message of one long Eater, then a count-prefixed long array Foods.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class C2M_CombineHero : ProtocolBase
	{
		public long Eater;
		public long[] Foods;
	}
}
