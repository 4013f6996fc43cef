/*
 * Message with one count-prefixed list of nested DB_AWARD_RECORD entries.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_AwardReocrd : ProtocolBase
	{
		public List<DB_AWARD_RECORD> records;
	}
}
