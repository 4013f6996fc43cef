/*
 * Message of point ID, win flag, exp and money, then an optional nested point record.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_BattleResult : ProtocolBase
	{
		public uint uPointID;
		public bool bWin;
		public int nExp;
		public int nMoney;
		public DB_POINT_RECORD PointRecord;
	}
}
