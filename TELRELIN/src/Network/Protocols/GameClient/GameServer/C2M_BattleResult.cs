/*
 * Message of a uint point then a bool win, 5 bytes after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class C2M_BattleResult : ProtocolBase
	{
		public uint point;
		public bool win;
	}
}
