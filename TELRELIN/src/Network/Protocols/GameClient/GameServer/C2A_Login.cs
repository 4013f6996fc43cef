/*
 * Message carrying one account string, packed after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class C2A_Login : ProtocolBase
	{
		public string account;
	}
}
