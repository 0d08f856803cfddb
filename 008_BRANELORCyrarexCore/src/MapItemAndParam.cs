namespace BRANELOR.Cyrarex.Core
{   
    /// <summary>
    /// Pairs a map item with the parameter value and reversed flag it is used with.
    /// </summary>
    internal sealed class MapItemAndParam
    {
        internal MapItemBase Map;
        internal string ParamValue;
        internal bool Reversed;

        internal MapItemAndParam(MapItemBase map, string value, bool rev)
        {
            Map = map;
            ParamValue = value;
            Reversed = rev;
        }
    }
}
