/*
 * Message of three count-prefixed lists, in order friends, checkFriends, mails; null lists arrive
 * empty.
 */
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_GetNotifyData : ProtocolBase
	{
		public List<M2C_DB_FRIEND_DATA> friends;
		public List<M2C_DB_FRIEND_DATA> checkFriends;
		public List<M2C_DB_MAIL_DATA> mails;
	}
}
