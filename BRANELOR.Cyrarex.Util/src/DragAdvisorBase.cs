/*
 * Base for drag-source advisors. It packages a dragged element as XAML under a format name unique
 * to the concrete advisor type, adds any extra formats from GetUserData, and supplies default
 * answers for the drag manager's questions. Dragging is off until IsDraggable is overridden.
 */
using System.Windows;
using System.Windows.Markup;

namespace BRANELOR.Cyrarex.Util
{
    public abstract class DragAdvisorBase : IDragSourceAdvisor
    {
        #region Properties

        string elementFormat;
        public virtual string FrameworkElementFormat
        {
            get { return elementFormat; }
            set { elementFormat = value; }
        }

        public virtual object SerializeFrameworkElement(FrameworkElement draggedElement)
        {
            // XamlWriter.Save returns the element's XAML as a string. A drop target must read it
            // back from this same format.
            return XamlWriter.Save(draggedElement);
        }

        FrameworkElement sourceElement;
        public virtual FrameworkElement SourceElement
        {
            get { return sourceElement; }
            set { sourceElement = value; }
        }

        public virtual DragDropEffects SupportedEffects
        {
            get { return DragDropEffects.Move | DragDropEffects.Copy; }
        }

        // CONSTRUCTORS -----------------------------------

        public DragAdvisorBase()
        {
            // The format is the full type name plus a suffix, for example
            // "Namespace.MyAdvisor#FrameworkElementFormat". A drop target whose format is built
            // the same way accepts this data only if it has the same concrete type or sets
            // FrameworkElementFormat to match.
            this.FrameworkElementFormat = this.GetType().ToString() + "#FrameworkElementFormat";
        }

        #endregion

        #region Public Methods

        public DataObject GetDataObject(FrameworkElement draggedElement)
        {
            DataObject result = new DataObject();
            result.SetData(FrameworkElementFormat, SerializeFrameworkElement(draggedElement));

            IDataObject userData = this.GetUserData(draggedElement);
            if (userData != null)
            {
                // User formats are copied after the serialized element, so a user format with the
                // same name as FrameworkElementFormat replaces the XAML.
                foreach (string format in userData.GetFormats())
                {
                    result.SetData(format, userData.GetData(format));
                }
            }

            return result;
        }

        public virtual void FinishDrag(FrameworkElement draggedElement, DataObject data, DragDropEffects finalEffects, bool isDropSuccessful = true)
        {}

        public virtual bool IsDraggable(FrameworkElement draggedElement)
        {
            // Returning false stops every drag at mouse-down, so subclasses must override this to
            // allow dragging.
            return false;
        }

        public virtual FrameworkElement GetTopContainer()
        {
            // The drag manager measures the drag threshold in this element's coordinates.
            return Application.Current.MainWindow.Content as FrameworkElement;
        }

        public virtual FrameworkElement GetDraggedElement(FrameworkElement dragEventSource, FrameworkElement dragEventOriginalSource)
        {
            return dragEventSource;
        }

        public virtual IDataObject GetUserData(FrameworkElement draggedElement)
        {
            return null;
        }

        #endregion
    }
}
