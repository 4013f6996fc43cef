/*
 * One text-table row holding a single string, read from its text column.
 */
namespace TELRELIN.GameData
{
    public class _STRINGDATA_ : _GAMEDATA_<_STRINGDATA_>
    {
        public string pString;

        public _STRINGDATA_()
        {
            this.pString = _GAMEDATA_<uint, _STRINGDATA_>.GetString("text");
        }
    }
}
