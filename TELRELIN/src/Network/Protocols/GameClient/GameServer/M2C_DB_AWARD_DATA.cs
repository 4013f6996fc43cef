/*
 * Record with no fields; nested, it packs as its presence bool alone.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class M2C_DB_AWARD_DATA : ProtocolBase
	{
	}
}
