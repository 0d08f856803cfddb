using System.Runtime.CompilerServices;

// Accessors of strings that the product fetches by number or by code name. They hold no table:
// each returns its id as text (the number, or the code name), so results that rest on one of
// these strings show the id.

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>Hidden strings of the line definitions, fetched by number.</summary>
    internal static class LocalizeString
    {
        internal static string Localize(int id)
        {
            return id.ToString();
        }
    }
}

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>Hidden strings of the soil models (unit and column names), fetched by number.</summary>
    internal static class HiddenStrings
    {
        internal static string Lookup(int id)
        {
            return id.ToString();
        }
    }
}

namespace BRANELOR.Cyrarex.RKSolver.Seabed
{
    /// <summary>Hidden strings of the seabed files, fetched by code name.</summary>
    internal static class SF
    {
        internal static class R
        {
            private static string Id([CallerMemberName] string name = null)
            {
                return name;
            }

            internal static string SWFSR8 { get { return Id(); } }
            internal static string SWFSR9 { get { return Id(); } }
            internal static string SWFSRA { get { return Id(); } }
            internal static string SWFSW0 { get { return Id(); } }
            internal static string SWFSWZ { get { return Id(); } }
            internal static string SWFSX0 { get { return Id(); } }
            internal static string SWFSX1 { get { return Id(); } }
            internal static string SWFSX2 { get { return Id(); } }
            internal static string SWFSX3 { get { return Id(); } }
            internal static string SWFSX4 { get { return Id(); } }
            internal static string SWFSX5 { get { return Id(); } }
            internal static string SWFSXA { get { return Id(); } }
            internal static string SWFSXB { get { return Id(); } }
            internal static string SWFSXC { get { return Id(); } }
            internal static string SWFSXD { get { return Id(); } }
            internal static string SWFSXE { get { return Id(); } }
            internal static string SWFSXF { get { return Id(); } }
            internal static string SWFSXG { get { return Id(); } }
            internal static string SWFSXH { get { return Id(); } }
            internal static string SWFSXJ { get { return Id(); } }
            internal static string SWFSXK { get { return Id(); } }
            internal static string SWFSXL { get { return Id(); } }
            internal static string SWFRS3_0 { get { return Id(); } }
            internal static string SWFRS3_2 { get { return Id(); } }
            internal static string SWFRS3_3 { get { return Id(); } }
            internal static string SWFRS3_4 { get { return Id(); } }
            internal static string SWFRS3_5 { get { return Id(); } }
            internal static string SWFSWQ_ { get { return Id(); } }
            internal static string SWFSWR_ { get { return Id(); } }
            internal static string SWFSWP { get { return Id(); } }
            internal static string SWFSWS { get { return Id(); } }
            internal static string SWFSWS_0 { get { return Id(); } }
            internal static string SWFSWS_1 { get { return Id(); } }
            internal static string SWFRRRF { get { return Id(); } }
            internal static string SWFSYS { get { return Id(); } }
            internal static string SWFSWW_ { get { return Id(); } }
            internal static string SWFSWX_ { get { return Id(); } }
            internal static string SWFRRO { get { return Id(); } }
        }
    }
}

namespace BRANELOR.Cyrarex.Units
{
    /// <summary>Hidden names of the defined-item types, fetched by number.</summary>
    internal static class LKSetEx
    {
        internal static string Get(int id)
        {
            return id.ToString();
        }
    }
}
