/*
 * Holds timed effect steps, numbered per effect id the same way as dialog lines. All rows of one
 * id get consecutive keys in that id's 65536-key block, so Range returns an effect's steps in
 * table order. Load resets the counter and passes MakeKey to the shared loader. Each row's
 * constructor reads a start time, a step type and its parameters.
 */
namespace TELRELIN.GameData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class _EFFECTDATA_ : _GAMEDATA_<_EFFECTDATA_>
    {
        private static uint m_qLastKey;
        protected static _GAMEDATA_<uint, _EFFECTDATA_>.KeyFunc m_KeyFunc;
        private static _GAMEDATA_<uint, _EFFECTDATA_>.KeyFunc m_CachedKeyFunc;
        public int nStartTime;
        public _EFFECTDATA_.Type cType;
        public int[] nParam;

        static _EFFECTDATA_()
        {
            m_qLastKey = 0;
            if (m_CachedKeyFunc == null)
            {
                m_CachedKeyFunc = new _GAMEDATA_<uint, _EFFECTDATA_>.KeyFunc(_EFFECTDATA_.MakeKey);
            }
            m_KeyFunc = m_CachedKeyFunc;
        }

        public _EFFECTDATA_()
        {
            this.nStartTime = _GAMEDATA_<uint, _EFFECTDATA_>.GetInt("start_time");
            this.cType = (_EFFECTDATA_.Type) _GAMEDATA_<uint, _EFFECTDATA_>.GetByte("type");
            // Reads the param columns into one array, with 7 given as the count.
            this.nParam = _GAMEDATA_<uint, _EFFECTDATA_>.GetintToArray("param", 7);
        }

        /// <summary>
        /// Ids 7, 7, 8 give keys 0x70000, 0x70001 and 0x80000, and an id of 0 returns false. Rows
        /// of one id must be adjacent, or a second run of that id restarts at id * 0x10000.
        /// </summary>
        private static bool MakeKey(out uint key)
        {
            key = _GAMEDATA_<uint, _EFFECTDATA_>.GetUInt("id") * 0x10000;
            if (key == 0x00)
            {
                return false;
            }
            if (m_qLastKey / 0x10000 == key / 0x10000)
            {
                key = (m_qLastKey = m_qLastKey + 1);
            }
            else
            {
                m_qLastKey = key;
            }
            return true;
        }

        public static void Load(List<Hashtable> Data_list)
        {
            // Starts each load fresh, so a first row that shares the previous load's last id still
            // begins at id * 0x10000.
            m_qLastKey = 0;
            _GAMEDATA_<uint, _EFFECTDATA_>.Load(Data_list, m_KeyFunc);
        }

        public static List<_EFFECTDATA_> Range(uint id) =>
            _GAMEDATA_<uint, _EFFECTDATA_>.RangeData(id * 0x10000, (id * 0x10000) + 0xffff);

        public enum Type
        {
            AttackerJumpAttack = 1,
            AttackerAttack = 2,
            AttackerCast = 3,
            AttackerBlur = 4,
            DefenderScale = 5,
            DefenderMove = 6,
            DefenderReborn = 7,
            Hit = 8,
            CreateAttackerParticle = 9,
            CreateDefenderParticle = 10,
            CreateWorldParticle = 11,
            ParticleRemove = 12,
            ParticleFade = 13,
            ParticleScale = 14,
            ParticleMoveDir = 15,
            ParticleTraceLinear = 16,
            ParticleParabola = 17,
            ParticleDrag = 18,
            ParticleRotate = 19,
            PlaySound = 20,
            EarthQuake = 21
        }
    }
}
