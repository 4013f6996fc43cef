/*
 * Record of two longs, a length-prefixed name string, then a level byte.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_DB_FRIEND_DATA : ProtocolBase
	{
		public long lUniqueID;
		public long lLoginID;
		public string pName;
		public byte cLevel;
	}
}
