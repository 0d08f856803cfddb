using System.Windows;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The drop side of a drag-and-drop pair, attached with DragDropManager.DropTarget.
    /// </summary>
    public interface IDropTargetAdvisor
    {
        FrameworkElement TargetElement { get; set; }

        bool RespectOffsetPoint { get; }

        bool IsValidDataObject(IDataObject dataObject, DragDropEffects activeEffect);

        bool OnDropCompleted(IDataObject dataObject, Point dropPoint);

        FrameworkElement GetVisualFeedback(IDataObject dataObject);

        FrameworkElement GetTopContainer();

        DragDropEffects GetDragDropEffect(IDataObject dataObject, DragDropEffects suggestedEffect);
    }
}
