/*
 * Drop-target-only advisor base. It accepts data stored under its type-derived format name,
 * rebuilds the dragged element from XAML into a translucent preview, and gives landing positions
 * to the abstract OnDropCompleted. Unlike the combined base class, it keeps the source's grab
 * offset by default.
 */
using System;
using System.Windows.Markup;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;

namespace BRANELOR.Cyrarex.Util
{
    public abstract class DropAdvisorBase : IDropTargetAdvisor
    {
        public abstract bool OnDropCompleted(IDataObject dataObject, Point dropPoint);

        public DropAdvisorBase()
        {
            this.FrameworkElementFormat = this.GetType().ToString() + "#FrameworkElementFormat";
            // With RespectOffsetPoint set to true, CreateAdorner uses the "DragOffsetPoint" sent
            // by the source instead of centring the preview.
            this.RespectOffsetPoint = true;
        }

        #region Properties

        string elementFormat;
        public virtual string FrameworkElementFormat
        {
            get { return this.elementFormat; }
            set { this.elementFormat = value; }
        }

        public virtual FrameworkElement DeserializeFrameworkElement(object draggedElementData)
        {
            // Data in any other form gives null instead of an element. The reader is disposed once
            // loading finishes.
            string xaml = draggedElementData as String;
            if (xaml != null)
            {
                using(XmlReader xmlReader = XmlReader.Create(new StringReader(xaml)))
                {
                    return XamlReader.Load(xmlReader) as FrameworkElement;
                }
            }
            else
            {
                return null;
            }
        }

        FrameworkElement targetElement;
        public virtual FrameworkElement TargetElement
        {
            get { return this.targetElement; }
            set { this.targetElement = value; }
        }

        bool respectOffsetPoint;
        public virtual bool RespectOffsetPoint
        {
            get { return this.respectOffsetPoint; }
            protected set { this.respectOffsetPoint = value; }
        }

        public virtual bool IsValidDataObject(IDataObject dataObject, DragDropEffects activeEffect)
        {
            return dataObject.GetDataPresent(FrameworkElementFormat);
        }

        public virtual FrameworkElement GetVisualFeedback(IDataObject dataObject)
        {
            // Without this advisor's format there is nothing to preview, and CreateAdorner then
            // builds an adorner with no content.
            if (!dataObject.GetDataPresent(FrameworkElementFormat))
            {
                return null;
            }
            FrameworkElement element = DeserializeFrameworkElement(dataObject.GetData(FrameworkElementFormat));

            var elementType = element.GetType();

            // Width and Height come from the rebuilt element by reflection and may be NaN.
            // CreateAdorner falls back to DesiredSize in that case, but only when it centres the
            // preview.
            return new Rectangle()
            {
                Width = (double)elementType.GetProperty("Width").GetValue(element, null),
                Height = (double)elementType.GetProperty("Height").GetValue(element, null),
                Fill = new VisualBrush(element),
                Opacity = 0.5,
                IsHitTestVisible = false
            };
        }

        /// <summary>
        /// This must return the same element at creation and removal, because the preview is added
        /// to and taken from its adorner layer.
        /// </summary>
        public virtual FrameworkElement GetTopContainer()
        {
            return Application.Current.MainWindow.Content as FrameworkElement;
        }

        public virtual DragDropEffects GetDragDropEffect(IDataObject dataObject, DragDropEffects suggestedEffect)
        {
            return suggestedEffect;
        }
        #endregion
    }
}
