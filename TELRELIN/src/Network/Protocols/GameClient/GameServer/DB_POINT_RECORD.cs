/*
 * Record of a uint point and an int count, 8 bytes when packed.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class DB_POINT_RECORD : ProtocolBase
	{
		public uint point;
		public int count;
	}
}
