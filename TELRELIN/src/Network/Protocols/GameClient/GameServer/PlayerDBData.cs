/*
 * Player state record sent nested in M2C_SelfData. Its nineteen fields go on the wire in the order
 * reflection lists them, so adding or moving one changes the format.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class PlayerDBData : ProtocolBase
	{
		public string name;
		public string inviteId;
		public byte level;
		public byte servant;
		public byte type;
		public uint flag;
		public long exp;
		public long expLower;
		public long expHigher;
		public long money;
		public int point;
		public int freePoint;
		public int reputation;
		public int energy;
		public long energyTime;
		public int energyLimit;
		public int resumeSeconds;
		public int heroLimit;
		public long friendNumber;
	}
}
