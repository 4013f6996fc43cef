/*
 * Message with one count-prefixed list of M2C_DB_AWARD_DATA records.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_GetAward : ProtocolBase
	{
		public List<M2C_DB_AWARD_DATA> awards;
	}
}
