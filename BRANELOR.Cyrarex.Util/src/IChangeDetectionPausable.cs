namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// A model tree whose change detection can be paused and resumed, children included.
    /// </summary>
    public interface IChangeDetectionPausable
    {
        void PauseChangeDetectionRecursive();

        void ResumeChangeDetectionRecursive();
    }
}
