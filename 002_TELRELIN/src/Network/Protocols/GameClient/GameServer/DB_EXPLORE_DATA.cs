namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class DB_EXPLORE_DATA : ProtocolBase
	{
		public long uniqID;
		public long endTime;
	}
}
