/*
 * Message carrying a single result byte after its ID.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_EnergyResume : ProtocolBase
	{
		public byte result;
	}
}
