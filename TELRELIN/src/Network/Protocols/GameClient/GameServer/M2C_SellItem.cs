/*
 * Message of a result byte, then a long UniqID and a long money value.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_SellItem : ProtocolBase
	{
		public byte result;
		public long UniqID;
		public long lMoney;
	}
}
