using System.Windows;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The drag side of a drag-and-drop pair, attached with DragDropManager.DragSource.
    /// </summary>
    public interface IDragSourceAdvisor
    {
        FrameworkElement SourceElement { get; set; }

        DragDropEffects SupportedEffects { get; }

        DataObject GetDataObject(FrameworkElement draggedElement);

        void FinishDrag(FrameworkElement draggedElement, DataObject data, DragDropEffects finalEffects, bool isDropSuccessful = true);

        bool IsDraggable(FrameworkElement draggedElement);

        FrameworkElement GetTopContainer();

        FrameworkElement GetDraggedElement(FrameworkElement dragEventSource, FrameworkElement dragEventOriginalSource);
    }
}
