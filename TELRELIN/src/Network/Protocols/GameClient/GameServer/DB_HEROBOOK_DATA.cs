/*
 * Record holding one uint heroID, which takes 4 bytes once packed.
 */
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class DB_HEROBOOK_DATA : ProtocolBase
	{
		public uint heroID;
	}
}
