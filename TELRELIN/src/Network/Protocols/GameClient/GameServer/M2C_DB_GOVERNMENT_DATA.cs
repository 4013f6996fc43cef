/*
 * Record of a uint ID, a length-prefixed content string, then a uint uPic.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_DB_GOVERNMENT_DATA : ProtocolBase
	{
		public uint uID;
		public string content;
		public uint uPic;
	}
}
