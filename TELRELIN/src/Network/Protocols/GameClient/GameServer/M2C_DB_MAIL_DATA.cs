/*
 * Mail record; IsRead is true for any nonzero cRead, not only 1.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_DB_MAIL_DATA : ProtocolBase
	{
		public long lMailID;
		public string pTitle;
		public string pContent;
		public byte cRead;

		public bool IsRead()
		{
			return cRead != 0;
		}
	}
}
