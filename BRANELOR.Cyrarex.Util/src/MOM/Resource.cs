namespace BRANELOR.Cyrarex.Util.MOM
{
    /// <summary>
    /// Numbered messages. The message table is not part of this code: each message is its id.
    /// </summary>
    internal static class Resource
    {
        internal static string MSG_0007 { get { return "MSG_0007"; } }
    }
}
