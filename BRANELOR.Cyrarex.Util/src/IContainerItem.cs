using System.Collections;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// A tree item that holds sub-items; the multi-select tree walks into it while it is expanded.
    /// </summary>
    public interface IContainerItem
    {
        bool IsExpanded { get; }

        IEnumerable SubItems { get; }
    }
}
