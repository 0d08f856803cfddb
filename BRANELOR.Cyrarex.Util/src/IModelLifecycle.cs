namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// A model that is activated and deactivated by its users (counted) and then disposed
    /// (DataModelBase). Nothing calls through the interface, so it names no member.
    /// </summary>
    public interface IModelLifecycle
    {
    }
}
