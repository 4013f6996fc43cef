/*
 * Holds one owned hero as a wire record and derives its game values from the table rows its
 * numbers point to. HeroData fetches the _HERODATA_ row for heroID. The level cap, combine cost,
 * combine exp and stats come from that row plus the hero's own level, rank and element, and each
 * falls back to a plain value when the row is missing. CreateHero builds a new hero from a table
 * row, with an ID made from the login ID and a shared counter.
 */
using TELRELIN.GameData;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public class DB_HERO_DATA : ProtocolBase
	{
		public const byte FLAG_ORGANIZE = 1;
		public const byte FLAG_EXPLORE = 2;
		public const byte FLAG_LOCK = 4;
		// ランク1つで上がるレベル上限
		public const int RANK_LEVEL = 5;
		/// <summary>
		/// Shared by all CreateHero calls and bumped atomically; only its low 24 bits go into an
		/// ID.
		/// </summary>
		private static long g_lSerial;

		public long uniqID;
		public uint heroID;
		/// <summary>
		/// A bit set of the FLAG_ constants; for example, 5 sets FLAG_ORGANIZE and FLAG_LOCK.
		/// </summary>
		public byte flag;
		public byte level;
		public byte rank;
		public byte type;
		public byte element;
		public long exp;
		public uint skill;

		public _HERODATA_ HeroData
		{
			get { return _GAMEDATA_<uint, _HERODATA_>.GetData(heroID); }
		}

		public _ATTRIBDATA_ Attr
		{
			get { return GetAttr(HeroData, level, rank, element); }
		}

		public _MAGICDATA_ MagicData
		{
			get { return _GAMEDATA_<uint, _MAGICDATA_>.GetData(skill); }
		}

		public bool IsOrganize()
		{
			return (flag & FLAG_ORGANIZE) != 0;
		}

		public bool IsExplore()
		{
			return (flag & FLAG_EXPLORE) != 0;
		}

		public bool IsLock()
		{
			return (flag & FLAG_LOCK) != 0;
		}

		// 初期ランクの上限から、ランクが上がるごとにRANK_LEVELずつ
		public byte GetLevelLimit()
		{
			_HERODATA_ data = HeroData;
			if (data == null)
				return level;
			// Example: cMaxLevel 30 at table rank 2, with a rank-4 hero, gives 30 + 2 * 5 = 40.
			return (byte)(data.cMaxLevel + (rank - data.cRank) * RANK_LEVEL);
		}

		// 素材1体ごとに (食べる側のレベル x 単価)
		public long GetNeedMoney(int foods)
		{
			_HERODATA_ data = HeroData;
			if (data == null)
				return 0;
			// Example: nMoney 100, level 10 and 3 foods give 3000.
			return (long)data.nMoney * level * foods;
		}

		// 素材として与える経験値: 基本値 x レベル、食べる側と同じ属性なら1.5倍
		public long GetCombineExp(byte eaterElement)
		{
			_HERODATA_ data = HeroData;
			if (data == null)
				return 0;
			long lExp = (long)data.nExp * level;
			// Example: nExp 50 at level 3 gives 150, or 225 when the elements match.
			if (eaterElement == element)
				lExp = lExp * 3 / 2;
			return lExp;
		}

		// uniqIDは上位にloginID、下位24bitに通し番号
		public static DB_HERO_DATA CreateHero(uint heroID, byte cLevel, long loginID)
		{
			_HERODATA_ data = _GAMEDATA_<uint, _HERODATA_>.GetData(heroID);
			if (data == null)
				return null;
			DB_HERO_DATA hero = new DB_HERO_DATA();
			// Example: loginID 7 and counter 3 give (7 << 24) + 3 = 117440515.
			hero.uniqID = (loginID << 24) + (System.Threading.Interlocked.Increment(ref g_lSerial) & 0xffffff);
			hero.heroID = heroID;
			// Level 0 becomes 1.
			hero.level = cLevel < 1 ? (byte)1 : cLevel;
			hero.rank = data.cRank;
			hero.type = data.cType;
			hero.element = data.cElement;
			hero.exp = _EXPDATA_.g_HeroExp.GetExp(hero.level);
			hero.skill = data.uSkill;
			return hero;
		}

		// (基本値 + 成長値 x (レベル-1)) x 率%、率はランクと属性の行 (rank*10+element)、無ければ100%
		public static _ATTRIBDATA_ GetAttr(_HERODATA_ hero, byte cLevel, byte cRank, byte cElement)
		{
			_ATTRIBDATA_ attr = new _ATTRIBDATA_();
			if (hero == null)
				return attr;
			// Example: rank 3 and element 2 read rate row 32.
			_ATTRIBDATA_ rate = _GAMEDATA_<uint, _ATTRIBDATA_>.GetData((uint)(cRank * 10 + cElement));
			int nLevel = cLevel > 0 ? cLevel - 1 : 0;
			// Example: nHP 100, nHPUp 20, level 6 and rate 120 give (100 + 20 * 5) * 120 / 100 =
			// 240; the division truncates.
			attr.nMaxHP = (hero.nHP + hero.nHPUp * nLevel) * (rate != null ? rate.nMaxHP : 100) / 100;
			attr.nATK = (hero.nATK + hero.nATKUp * nLevel) * (rate != null ? rate.nATK : 100) / 100;
			attr.nResume = (hero.nResume + hero.nResumeUp * nLevel) * (rate != null ? rate.nResume : 100) / 100;
			return attr;
		}
	}
}
