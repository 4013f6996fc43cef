/*
 * Message of an optional nested PlayerDBData record, then a long serverTime.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_SelfData : ProtocolBase
	{
		public PlayerDBData data;
		public long serverTime;
	}
}
