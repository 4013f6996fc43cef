/*
 * Reads costs and switches from a price table whose rows are looked up by fixed ids. The instance
 * methods read one row's params. Each static accessor fetches a known row and either returns its
 * Point, Money or Reputation, reads a switch by comparing param 0 with 1, or builds a reward hero
 * from params 0 and 1.
 */
namespace TELRELIN.GameData
{
    using TELRELIN.Network.Protocols.GameClient.GameServer;

    public class _PRICEDATA_ : _GAMEDATA_<_PRICEDATA_>
    {
        public const uint ExploreStart = 101;
        public const uint ExploreTimeStart = 201;
        public int Point;
        public int Money;
        public int Reputation;
        public int[] nParam;

        public _PRICEDATA_()
        {
            this.Point = _GAMEDATA_<uint, _PRICEDATA_>.GetInt("point");
            this.Money = _GAMEDATA_<uint, _PRICEDATA_>.GetInt("money");
            this.Reputation = _GAMEDATA_<uint, _PRICEDATA_>.GetInt("reputation");
            this.nParam = _GAMEDATA_<uint, _PRICEDATA_>.GetintToArray("param", 2);
        }

        /// <summary>
        /// Both instance methods read the row's param array, which is filled from the param columns
        /// with 2 as the count.
        /// </summary>
        public int GetCostAP()
        {
            return this.nParam[0];
        }

        public int GetFeelingIncrease()
        {
            return this.nParam[1];
        }

        /// <summary>
        /// The value grows linearly with time using row 6: with Point 10 and param 0 of 5, time 3
        /// gives 10 + 3 * 5 = 25. Time is cast to int first, so values above int.MaxValue become
        /// negative.
        /// </summary>
        public static int GetEnergyResume(uint time)
        {
            _PRICEDATA_ data = _GAMEDATA_<uint, _PRICEDATA_>.GetData(6);
            return (data.Point + (((int) time) * data.nParam[0]));
        }

        public static int GetFenceExpand() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(7).Point;

        public static int GetItemExpand() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(8).Point;

        public static int GetFriendExpand() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(9).Point;

        public static int GetReborn() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(10).Point;

        public static int GetAddExplore() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(14).Point;

        /// <summary>
        /// Each switch is on only when param 0 of its row is exactly 1; any other value reads as
        /// off.
        /// </summary>
        public static bool OpenDrawTenGift() =>
            (_GAMEDATA_<uint, _PRICEDATA_>.GetData(500).nParam[0] == 1);

        public static bool OpenOneIABGift() =>
            (_GAMEDATA_<uint, _PRICEDATA_>.GetData(501).nParam[0] == 1);

        public static int OneIABPoint() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(501).nParam[1];

        /// <summary>
        /// Param 0 of row 502 is passed as the hero id and param 1, narrowed to a byte, as the
        /// second argument, together with the login id.
        /// </summary>
        public static DB_HERO_DATA GetOneIABHero(long LoginID) =>
            DB_HERO_DATA.CreateHero((uint) _GAMEDATA_<uint, _PRICEDATA_>.GetData(502).nParam[0], (byte) _GAMEDATA_<uint, _PRICEDATA_>.GetData(502).nParam[1], LoginID);

        public static bool OpenFirstIAB() =>
            (_GAMEDATA_<uint, _PRICEDATA_>.GetData(503).nParam[0] == 1);

        public static int GetFirstIABReputation() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(504).Reputation;

        public static int GetFirstIABMoney() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(504).Money;

        public static DB_HERO_DATA GetFirstIABHero(long LoginID) =>
            DB_HERO_DATA.CreateHero((uint) _GAMEDATA_<uint, _PRICEDATA_>.GetData(504).nParam[0], (byte) _GAMEDATA_<uint, _PRICEDATA_>.GetData(504).nParam[1], LoginID);

        public static bool IsActive() =>
            (_GAMEDATA_<uint, _PRICEDATA_>.GetData(505).nParam[0] == 1);

        public static int GetActiveRate() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(505).nParam[1];

        /// <summary>
        /// Point is an int, widened here to long.
        /// </summary>
        public static long GetWorldBossPrice() =>
            _GAMEDATA_<uint, _PRICEDATA_>.GetData(401).Point;
    }
}
