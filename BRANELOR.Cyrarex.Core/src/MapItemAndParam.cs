/*
 * Holds a map item together with a parameter name and an expected evaluation flag, all set by the
 * constructor.
 */
namespace BRANELOR.Cyrarex.Core
{   
    internal sealed class MapItemAndParam
    {
        internal MapItemBase MapItem;
        internal string MapParamName;
        internal bool EvalResExpected;

        internal MapItemAndParam(MapItemBase map, string value, bool rev)
        {
            MapItem = map;
            MapParamName = value;
            EvalResExpected = rev;
        }
    }
}
