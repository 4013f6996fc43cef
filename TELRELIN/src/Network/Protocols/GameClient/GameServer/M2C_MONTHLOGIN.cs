/*
 * Message holding one optional nested DB_AWARD_RECORD, preceded by its presence bool.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_MONTHLOGIN : ProtocolBase
	{
		public DB_AWARD_RECORD record;
	}
}
