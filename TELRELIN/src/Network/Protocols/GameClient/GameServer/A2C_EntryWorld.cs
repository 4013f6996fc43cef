/*
 * Message carrying one account string, packed after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class A2C_EntryWorld : ProtocolBase
	{
		public string account;
	}
}
