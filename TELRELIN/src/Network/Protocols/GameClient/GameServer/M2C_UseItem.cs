/*
 * Message of a result byte and a long UniqID, then an optional nested hero record.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_UseItem : ProtocolBase
	{
		public byte result;
		public long UniqID;
		public DB_HERO_DATA Hero;
	}
}
