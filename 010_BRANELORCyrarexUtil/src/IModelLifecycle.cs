namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// A model that is activated and deactivated by its users (counted) and then disposed.
    /// </summary>
    public interface IModelLifecycle
    {
        void Activate();

        void Deactivate();

        bool IsActive { get; }
    }
}
