/*
 * Loads story entries and sorts each into one of four lists as it is constructed: two main-story
 * lists split by id, plus adventurer stories and connect stories. Each entry carries four
 * finish-condition slots, each made of a type, a term list and a value, plus crystal, reputation
 * and point amounts. Load empties the lists before the shared loader runs, so a reload does not
 * add keys twice. The getters hand out the lists themselves.
 */
namespace TELRELIN.GameData
{
    using System.Collections;
    using System.Collections.Generic;

    public class _STORYDATA_ : _GAMEDATA_<_STORYDATA_>
    {
        /// <summary>
        /// Load clears these lists before a new table.
        /// </summary>
        protected static SortedList<uint, _STORYDATA_> MaidMainStory = new SortedList<uint, _STORYDATA_>();
        protected static SortedList<uint, _STORYDATA_> WitchMainStory = new SortedList<uint, _STORYDATA_>();
        protected static SortedList<uint, _STORYDATA_> AdventurerStory = new SortedList<uint, _STORYDATA_>();
        protected static SortedList<uint, _STORYDATA_> ConnectStory = new SortedList<uint, _STORYDATA_>();
        public string pName;
        public string pTitle;
        public _GAMEDATA_.StoryType cType;
        public uint uDialog;
        public _GAMEDATA_.Fintype cFintype1;
        public uint[] uFinterm1;
        public int nFinval1;
        public _GAMEDATA_.Fintype cFintype2;
        public uint[] uFinterm2;
        public int nFinval2;
        public _GAMEDATA_.Fintype cFintype3;
        public uint[] uFinterm3;
        public int nFinval3;
        public _GAMEDATA_.Fintype cFintype4;
        public uint[] uFinterm4;
        public int nFinval4;
        public uint uCrystal;
        public uint uReputation;
        public uint uPoint;

        public _STORYDATA_()
        {
            this.pName = _GAMEDATA_<uint, _STORYDATA_>.GetString("name");
            this.pTitle = _GAMEDATA_<uint, _STORYDATA_>.GetString("title");
            this.cType = (_GAMEDATA_.StoryType) _GAMEDATA_<uint, _STORYDATA_>.GetByte("type");
            this.uDialog = _GAMEDATA_<uint, _STORYDATA_>.GetUInt("dialog");
            // The four finish-condition slots use the same three columns per slot, numbered 1 to
            // 4.
            this.cFintype1 = (_GAMEDATA_.Fintype) _GAMEDATA_<uint, _STORYDATA_>.GetByte("fintype1");
            this.uFinterm1 = _GAMEDATA_<uint, _STORYDATA_>.GetUIntArray("finterm1");
            this.nFinval1 = _GAMEDATA_<uint, _STORYDATA_>.GetInt("finval1");
            this.cFintype2 = (_GAMEDATA_.Fintype) _GAMEDATA_<uint, _STORYDATA_>.GetByte("fintype2");
            this.uFinterm2 = _GAMEDATA_<uint, _STORYDATA_>.GetUIntArray("finterm2");
            this.nFinval2 = _GAMEDATA_<uint, _STORYDATA_>.GetInt("finval2");
            this.cFintype3 = (_GAMEDATA_.Fintype) _GAMEDATA_<uint, _STORYDATA_>.GetByte("fintype3");
            this.uFinterm3 = _GAMEDATA_<uint, _STORYDATA_>.GetUIntArray("finterm3");
            this.nFinval3 = _GAMEDATA_<uint, _STORYDATA_>.GetInt("finval3");
            this.cFintype4 = (_GAMEDATA_.Fintype) _GAMEDATA_<uint, _STORYDATA_>.GetByte("fintype4");
            this.uFinterm4 = _GAMEDATA_<uint, _STORYDATA_>.GetUIntArray("finterm4");
            this.nFinval4 = _GAMEDATA_<uint, _STORYDATA_>.GetInt("finval4");
            this.uCrystal = _GAMEDATA_<uint, _STORYDATA_>.GetUInt("crystal");
            this.uReputation = _GAMEDATA_<uint, _STORYDATA_>.GetUInt("reputation");
            this.uPoint = _GAMEDATA_<uint, _STORYDATA_>.GetUInt("point");
            // Only these three types are indexed; an entry of any other type is built but placed
            // in no list. A repeated id within one list throws from SortedList.Add.
            switch (this.cType)
            {
                case _GAMEDATA_.StoryType.MAIN_STORY:
                    // Id 5001 goes to the witch list and id 5000 to the maid list.
                    if (base.id > 5000)
                    {
                        WitchMainStory.Add(base.id, this);
                    }
                    else
                    {
                        MaidMainStory.Add(base.id, this);
                    }
                    break;

                case _GAMEDATA_.StoryType.ADVENTURER_STORY:
                    AdventurerStory.Add(base.id, this);
                    break;

                case _GAMEDATA_.StoryType.CONNECT_STORY:
                    ConnectStory.Add(base.id, this);
                    break;
            }
        }

        public static void Load(List<Hashtable> Data_list)
        {
            // A null table keeps the previous lists.
            if (Data_list != null)
            {
                MaidMainStory.Clear();
                WitchMainStory.Clear();
                AdventurerStory.Clear();
                ConnectStory.Clear();
            }
            _GAMEDATA_<_STORYDATA_>.Load(Data_list);
        }

        /// <summary>
        /// These return the shared lists themselves, so a caller that changes one changes it for
        /// every user until the next Load.
        /// </summary>
        public static SortedList<uint, _STORYDATA_> GetAdventurerStory() =>
            AdventurerStory;

        public static SortedList<uint, _STORYDATA_> GetConnectStory() =>
            ConnectStory;

        /// <summary>
        /// Servant 1 selects the witch list; every other value, 0 included, selects the maid list.
        /// </summary>
        public static SortedList<uint, _STORYDATA_> GetMainStory(byte cServant) =>
            ((cServant != 1) ? MaidMainStory : WitchMainStory);
    }
}
