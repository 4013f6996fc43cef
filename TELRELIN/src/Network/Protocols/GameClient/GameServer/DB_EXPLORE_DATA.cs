/*
 * Record holding one long endTime; nested, it is a presence bool plus 8 bytes.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class DB_EXPLORE_DATA : ProtocolBase
	{
		public long endTime;
	}
}
