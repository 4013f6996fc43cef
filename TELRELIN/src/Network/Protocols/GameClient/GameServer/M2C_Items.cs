/*
 * Message with one count-prefixed list of DB_ITEM_DATA records.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_Items : ProtocolBase
	{
		public List<DB_ITEM_DATA> items;
	}
}
