// Example: the material slot and the library's table queries that no screen of the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using TELRELIN;
using TELRELIN.Data;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace Example
{
    /// <summary>
    /// Console entry point with two modes chosen by the first argument. Each mode loads the XML
    /// tables from a folder before any query, since every call below reads them.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "tables")
            {
                // The folder defaults to Game/Resources/setting, relative to the working
                // directory.
                Tables(args.Length > 1 ? args[1] : Path.Combine("Game", "Resources", "setting"));
            }
            else if (args.Length > 0 && args[0] == "material")
            {
                // Arguments before "--" are owned things and those after it are slots. Example:
                // material item:5 hero:12:4 -- 12:1 gives owned [item:5, hero:12:4] and slots
                // [12:1]. With no "--", every argument is owned and there are no slots.
                Material(args.Skip(1).TakeWhile(a => a != "--").ToList(), args.SkipWhile(a => a != "--").Skip(1).ToList());
            }
            else
            {
                Console.WriteLine("Example tables [folder] | material <item:ID|hero:ID[:FLAG]...> -- <ID:TYPE...>");
            }
        }

        private static void Load(string pFolder)
        {
            // Maps a table name to a reader on <folder>/<name>.xml, and gives null when that file
            // is absent.
            Func<string, XmlTextReader> Reader = name => File.Exists(Path.Combine(pFolder, name + ".xml")) ? new XmlTextReader(Path.Combine(pFolder, name + ".xml")) : null;
            _GAMEDATA_.LoadDataFromXML1(Reader);
            _GAMEDATA_.LoadDataFromXML2(Reader);
        }

        /// <summary>
        /// Joins a story list into "id name" pairs in key order; for example, two stories give "1
        /// A, 2 B".
        /// </summary>
        private static string Stories(SortedList<uint, _STORYDATA_> pList) =>
            string.Join(", ", pList.Values.Select(s => s.id + " " + s.pName));

        private static void Tables(string pFolder)
        {
            Load(pFolder);
            Console.WriteLine("_VESTIGESDATA_.MaxGroup " + _VESTIGESDATA_.MaxGroup);
            Console.WriteLine("_VESTIGESDATA_.MaxID " + _VESTIGESDATA_.MaxID);
            // Prints one line per distinct dialog group, in the order the groups first appear
            // among the loaded rows.
            foreach (uint uGroup in _GAMEDATA_<uint, _SDIALOGDATA_>.m_datas.Values.Select(d => d.uGroup).Distinct())
            {
                Console.WriteLine("_SDIALOGDATA_.GetDialog(" + uGroup + ") " + string.Join(" | ", _SDIALOGDATA_.GetDialog(uGroup).Select(d => d.pCaller + ": " + d.pContent)));
            }
            Console.WriteLine("_STORYDATA_.GetMainStory(0) " + Stories(_STORYDATA_.GetMainStory(0)));
            Console.WriteLine("_STORYDATA_.GetMainStory(1) " + Stories(_STORYDATA_.GetMainStory(1)));
            Console.WriteLine("_STORYDATA_.GetAdventurerStory " + Stories(_STORYDATA_.GetAdventurerStory()));
            Console.WriteLine("_STORYDATA_.GetConnectStory " + Stories(_STORYDATA_.GetConnectStory()));
            // Feeds GetOpenRelation the hero list of the first relation row, so the input is a set
            // that row itself names. The block is skipped when the relation table is empty.
            if (_GAMEDATA_<uint, _RELATIONDATA_>.m_datas.Count > 0)
            {
                List<uint> pHeros = _GAMEDATA_<uint, _RELATIONDATA_>.m_datas.Values[0].Heros.ToList();
                Console.WriteLine("_RELATIONDATA_.GetOpenRelation(" + string.Join(",", pHeros) + ") " + string.Join(", ", _RELATIONDATA_.GetOpenRelation(pHeros).Select(r => r.id)));
            }
            // Effect keys are grouped by their upper 16 bits: keys 0x10001 and 0x10002 both give
            // 1, so Range(1) is printed once.
            foreach (uint uID in _GAMEDATA_<uint, _EFFECTDATA_>.m_datas.Keys.Select(k => k / 0x10000).Distinct())
            {
                Console.WriteLine("_EFFECTDATA_.Range(" + uID + ") " + string.Join(" | ", _EFFECTDATA_.Range(uID).Select(e => e.nStartTime + " " + e.cType + " " + string.Join(",", e.nParam))));
            }
            // A null result from either hero call prints "none" below.
            DB_HERO_DATA pOneIAB = _PRICEDATA_.GetOneIABHero(1), pFirstIAB = _PRICEDATA_.GetFirstIABHero(1);
            Console.WriteLine("_PRICEDATA_.GetReborn " + _PRICEDATA_.GetReborn());
            Console.WriteLine("_PRICEDATA_.GetAddExplore " + _PRICEDATA_.GetAddExplore());
            Console.WriteLine("_PRICEDATA_.OpenDrawTenGift " + _PRICEDATA_.OpenDrawTenGift());
            Console.WriteLine("_PRICEDATA_.OpenOneIABGift " + _PRICEDATA_.OpenOneIABGift() + ", OneIABPoint " + _PRICEDATA_.OneIABPoint());
            Console.WriteLine("_PRICEDATA_.GetOneIABHero " + (pOneIAB == null ? "none" : "hero " + pOneIAB.heroID + " level " + pOneIAB.level));
            Console.WriteLine("_PRICEDATA_.OpenFirstIAB " + _PRICEDATA_.OpenFirstIAB() + ", reputation " + _PRICEDATA_.GetFirstIABReputation() + ", money " + _PRICEDATA_.GetFirstIABMoney());
            Console.WriteLine("_PRICEDATA_.GetFirstIABHero " + (pFirstIAB == null ? "none" : "hero " + pFirstIAB.heroID + " level " + pFirstIAB.level));
            Console.WriteLine("_PRICEDATA_.IsActive " + _PRICEDATA_.IsActive() + ", GetActiveRate " + _PRICEDATA_.GetActiveRate());
            Console.WriteLine("_PRICEDATA_.GetWorldBossPrice " + _PRICEDATA_.GetWorldBossPrice());
        }

        private static void Material(List<string> pOwned, List<string> pSlots)
        {
            // Tables come from <base>/Resources/setting beside the executable, not from the tables
            // mode's default folder.
            Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            Load(Path.Combine(Engine.ResourcesPath, "setting"));
            // The global GData objects are set before any slot is made; owned items and heroes are
            // added to GData.PlayerParams below.
            GData.dataLoadManager = new GameObject("GameMainObject").AddComponent<DataLoadManager>();
            GData.PlayerParams = new PlayerParams();
            // Each owned entry is split on ':'. item:ID adds an item, and any other first word is
            // treated as hero:ID[:FLAG].
            foreach (string[] pOwn in pOwned.Select(o => o.Split(':')))
            {
                if (pOwn[0] == "item")
                {
                    // Item unique IDs run 1, 2, 3 by insertion count, and each item has count 1.
                    DB_ITEM_DATA pItem = new DB_ITEM_DATA { UniqID = GData.PlayerParams.m_Items.Count + 1, ItemID = uint.Parse(pOwn[1]), Count = 1 };
                    GData.PlayerParams.m_Items.Add(pItem.UniqID, pItem);
                    continue;
                }
                // Heroes are made at level 1 with login ID 1, so the first hero of a run gets (1
                // << 24) + 1 = 16777217.
                DB_HERO_DATA pHero = DB_HERO_DATA.CreateHero(uint.Parse(pOwn[1]), 1, 1);
                if (pHero == null)
                {
                    Console.WriteLine("no hero " + pOwn[1] + " in the hero table");
                    continue;
                }
                // An optional third part sets flag bits, so hero:12:4 sets FLAG_LOCK; byte.Parse
                // throws on values above 255.
                pHero.flag = pOwn.Length > 2 ? byte.Parse(pOwn[2]) : (byte)0;
                GData.PlayerParams.m_Heros.Add(pHero.uniqID, pHero);
                Console.WriteLine("hero " + pHero.heroID + " flag " + pHero.flag + " is " + pHero.uniqID);
            }

            // Holds the unique IDs that earlier slots returned; each slot's SetData receives this
            // list.
            List<long> pUsed = new List<long>();
            List<MaterialSet> pSets = new List<MaterialSet>();
            foreach (string pSlot in pSlots)
            {
                // Each slot is a MaterialSet on its own GameObject, with an Icon sprite and a Mark
                // child built by hand, because the output below reads m_Icon and m_Mark.
                MaterialSet pSet = new GameObject("Material" + pSets.Count).AddComponent<MaterialSet>();
                pSet.m_Icon = new GameObject("Icon").AddComponent<UISprite>();
                pSet.m_Icon.transform.parent = pSet.transform;
                pSet.m_Mark = new GameObject("Mark");
                pSet.m_Mark.transform.parent = pSet.transform;
                string[] pWords = pSlot.Split(':');
                // A slot is ID:TYPE, both parsed as numbers; a returned 0 is not added to pUsed.
                long lUniqID = pSet.SetData(uint.Parse(pWords[0]), byte.Parse(pWords[1]), pUsed);
                if (lUniqID != 0)
                {
                    pUsed.Add(lUniqID);
                }
                // Prints only "slot hidden" when SetData leaves the slot's GameObject inactive;
                // otherwise it prints the icon sprite name and whether Mark is active.
                Console.WriteLine("slot " + pSlot + ": SetData " + lUniqID + (pSet.gameObject.activeSelf ? ", icon " + pSet.m_Icon.spriteName + ", mark " + (pSet.m_Mark.activeSelf ? "shown" : "hidden") : ", slot hidden"));
                pSets.Add(pSet);
            }
            if (pSets.Count > 0)
            {
                string pTold = "nothing";
                // Only the first slot is tapped. Its callback records the ID and type it is given,
                // and SendMessage calls IconClick on the slot's components; if nothing calls the
                // callback, "nothing" is printed.
                pSets[0].m_ClickFunc = (uID, cType) => pTold = uID + ":" + cType;
                pSets[0].gameObject.SendMessage("IconClick");
                Console.WriteLine("tap on slot " + pSlots[0] + ": click function told " + pTold);
            }
        }
    }
}
