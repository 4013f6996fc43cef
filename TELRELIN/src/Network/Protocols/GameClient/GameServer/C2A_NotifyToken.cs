/*
 * Message with one token string; Parse strips angle brackets and spaces, and turns null into
 * empty.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class C2A_NotifyToken : ProtocolBase
	{
		public string token;

		// 端末のトークン表記 "<0a1b 2c3d>" から区切りを除く
		public void Parse(string pToken)
		{
			token = (pToken ?? string.Empty).Replace("<", "").Replace(">", "").Replace(" ", "");
		}
	}
}
