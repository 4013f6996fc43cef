/*
 * Message with one count-prefixed list of DB_POINT_RECORD entries.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_PointRecord : ProtocolBase
	{
		public List<DB_POINT_RECORD> records;
	}
}
