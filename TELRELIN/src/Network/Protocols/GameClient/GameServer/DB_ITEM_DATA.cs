/*
 * Owned item record with unique ID, table ID and count; ItemData fetches the _ITEMDATA_ row for
 * ItemID.
 */
using TELRELIN.GameData;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class DB_ITEM_DATA : ProtocolBase
	{
		public long UniqID;
		public uint ItemID;
		public int Count;

		public _ITEMDATA_ ItemData
		{
			get { return _GAMEDATA_<uint, _ITEMDATA_>.GetData(ItemID); }
		}
	}
}
