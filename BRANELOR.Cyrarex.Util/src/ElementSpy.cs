/*
 * A Freezable placed in a resource or property that finds the element it belongs to through
 * Freezable's non-public Parent property. Through the NameScopeSource attached property it copies
 * that element's NameScope onto another object, so names can be resolved against the spied
 * element.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using System.Windows.Markup;

namespace BRANELOR.Cyrarex.Util
{
    public class ElementSpy : Freezable
    {
        private DependencyObject _Element;

        public ElementSpy()
        {
        }

        public DependencyObject Element
        {
            get
            {
                // The lookup repeats on every read until a parent is found. After that the element
                // is cached and the spy is frozen.
                if (this._Element == null)
                {
                    // The reflection target is a non-public instance property named "Parent"
                    // declared on Freezable.
                    PropertyInfo p = typeof(Freezable).GetProperty("Parent", BindingFlags.NonPublic | BindingFlags.Instance);
                    this._Element = p.GetValue(this, null) as DependencyObject;
    
                    if (this._Element != null)
                    {
                        this.Freeze();
                    }
                }
                return this._Element;
            }
        }

        public static readonly DependencyProperty NameScopeSourceProperty =
            DependencyProperty.RegisterAttached("NameScopeSource", typeof(ElementSpy), typeof(ElementSpy),
                                                new UIPropertyMetadata(null, OnNameScopeSourceChanged));

        public static ElementSpy GetNameScopeSource(DependencyObject obj)
        {
            return (ElementSpy)obj.GetValue(NameScopeSourceProperty);
        }
        
        public static void SetNameScopeSource(DependencyObject obj, ElementSpy value)
        {
            obj.SetValue(NameScopeSourceProperty, value);
        }

        static void OnNameScopeSourceChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            DependencyObject origin = target;
            ElementSpy parent = e.NewValue as ElementSpy;

            // If the spy has no parent element yet when the property is set, nothing happens and
            // nothing retries later.
            if (parent == null || parent.Element == null)
            {
                return;
            }
            
            // This reads only the NameScope attached directly to the spied element. Ancestors are
            // not searched.
            var scope = NameScope.GetNameScope(parent.Element);

            if (scope == null)
            {
                //Cannot connect with parent scope, the spied element does not have a name scope
                return;
            }
            // Deferred through the target's dispatcher, so the scope is assigned after the current
            // property-change processing, not during it.
            origin.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                (Action)(() => NameScope.SetNameScope(origin, scope))
            );
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning goes through CreateInstanceCore, so Clone or CloneCurrentValue on
            // an ElementSpy throws.
            throw new NotSupportedException();
        }
    }
}
