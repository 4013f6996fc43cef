/*
 * Message of a bool myCard, then a count-prefixed list of DB_EXPLORE_DATA records.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_GetActivity : ProtocolBase
	{
		public bool myCard;
		public List<DB_EXPLORE_DATA> explores;
	}
}
