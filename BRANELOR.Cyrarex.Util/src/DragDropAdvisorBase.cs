/*
 * Combines the drag-source and drop-target advisor roles in one base class. Both sides use one
 * type-derived format name, so an instance of the same class accepts what it or its siblings
 * serialized. The dragged element travels as XAML, is read back for a translucent preview, and the
 * landing is reported through OnDropCompleted.
 */
using System;
using System.Windows.Markup;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Windows.Shapes;

namespace BRANELOR.Cyrarex.Util
{
    public abstract class DragDropAdvisorBase : IDragSourceAdvisor, IDropTargetAdvisor
    {
        #region Abstract methods

        /// <summary>
        /// This is called on a valid drop with the adorner's top-left point in target coordinates.
        /// Its return value reaches FinishDrag as the success flag.
        /// </summary>
        public abstract bool OnDropCompleted(IDataObject dataObject, Point dropPoint);

        #endregion
        #region Constructor

        public DragDropAdvisorBase()
        {
            // Source and target share this format, so with the same concrete type on both ends
            // IsValidDataObject accepts the data written by GetDataObject.
            this.FrameworkElementFormat = this.GetType().ToString() + "#FrameworkElementFormat";
        }

        #endregion
        #region Common Advisor Properties & Methods

        string elementFormat;
        public virtual string FrameworkElementFormat
        {
            get { return this.elementFormat; }
            set { this.elementFormat = value; }
        }

        public virtual object SerializeFrameworkElement(FrameworkElement draggedElement)
        {
            return XamlWriter.Save(draggedElement);
        }

        public virtual FrameworkElement DeserializeFrameworkElement(object draggedElementData)
        {
            // This expects the XAML string written by SerializeFrameworkElement and builds a new,
            // separate element from it.
            return XamlReader.Load(XmlReader.Create(new StringReader(draggedElementData as String))) as FrameworkElement;
        }

        #endregion

        #region IDragSourceAdvisor implementation
        FrameworkElement sourceElement;
        public virtual FrameworkElement SourceElement
        {
            get { return this.sourceElement; }
            set { this.sourceElement = value; }
        }

        public virtual DragDropEffects SupportedEffects
        {
            get { return DragDropEffects.Move | DragDropEffects.Copy; }
        }

        /// <summary>
        /// The XAML goes in first and the user formats are copied over it. A user format named like
        /// FrameworkElementFormat replaces the XAML.
        /// </summary>
        public DataObject GetDataObject(FrameworkElement draggedElement)
        {
            DataObject result = new DataObject();
            result.SetData(FrameworkElementFormat, SerializeFrameworkElement(draggedElement));

            IDataObject userData = this.GetUserData(draggedElement);
            if (userData != null)
            {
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
            // Dragging stays off until a subclass overrides this.
            return false;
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

        #region IDropTargetAdvisor implementation

        #region Drop properties

        FrameworkElement targetElement;
        public virtual FrameworkElement TargetElement
        {
            get { return this.targetElement; }
            set { this.targetElement = value; }
        }

        /// <summary>
        /// Defaults to false here. CreateAdorner then centres the preview on the cursor instead of
        /// keeping the point where the source was grabbed.
        /// </summary>
        bool respectOffsetPoint;
        public virtual bool RespectOffsetPoint
        {
            get { return this.respectOffsetPoint; }
            protected set { this.respectOffsetPoint = value; }
        }

        public virtual bool IsValidDataObject(IDataObject dataObject, DragDropEffects activeEffect)
        {
            // Only the presence of this advisor's format matters. The requested effect is ignored.
            return dataObject.GetDataPresent(FrameworkElementFormat);
        }

        public virtual FrameworkElement GetVisualFeedback(IDataObject dataObject)
        {
            // The preview is a fresh copy of the dragged element built from its XAML, not the live
            // source element.
            FrameworkElement element = DeserializeFrameworkElement(dataObject.GetData(FrameworkElementFormat));

            var elementType = element.GetType();

            // Width and Height are read by reflection. If they were never set they are NaN, and
            // CreateAdorner falls back to the measured DesiredSize when centring. The rectangle is
            // half transparent and ignores hit testing so drag events pass through it.
            return new Rectangle()
            {
                Width = (double)elementType.GetProperty("Width").GetValue(element, null),
                Height = (double)elementType.GetProperty("Height").GetValue(element, null),
                Fill = new VisualBrush(element),
                Opacity = 0.5,
                IsHitTestVisible = false
            };
        }

        public virtual DragDropEffects GetDragDropEffect(IDataObject dataObject, DragDropEffects suggestedEffect)
        {
            // The effect chosen by DetermineDropEffect from Ctrl and the allowed effects is kept
            // as it is.
            return suggestedEffect;
        }

        public virtual FrameworkElement GetTopContainer()
        {
            // The preview adorner is added to and removed from this element's adorner layer, so
            // both calls must find the same element.
            return Application.Current.MainWindow.Content as FrameworkElement;
        }
        #endregion


        #endregion
    }
}
