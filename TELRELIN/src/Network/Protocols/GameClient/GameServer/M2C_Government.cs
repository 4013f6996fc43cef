/*
 * Message with one count-prefixed list of M2C_DB_GOVERNMENT_DATA records.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_Government : ProtocolBase
	{
		public List<M2C_DB_GOVERNMENT_DATA> list;
	}
}
