/*
 * Message with one count-prefixed list of DB_HERO_DATA records.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_Heros : ProtocolBase
	{
		public List<DB_HERO_DATA> heros;
	}
}
