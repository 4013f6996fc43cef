/*
 * Record whose fields take 13 bytes: byte AwardType, int Count, long UpdateTime.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class DB_AWARD_RECORD : ProtocolBase
	{
		public byte AwardType;
		public int Count;
		public long UpdateTime;
	}
}
