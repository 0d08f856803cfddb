using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace BRANELOR.Cyrarex.Util
{
	/// <summary>
	/// Extends the <see cref="ContextMenu"/> to have special options
	/// </summary>
	public class ContextMenuExtender : IWeakEventListener
	{
		ContextMenu _contextMenu;

		#region Constructors
		private ContextMenuExtender(ContextMenu contextMenu)
		{
			_contextMenu = contextMenu;
			// Hooked through a weak event manager, so the menu does not keep this extender alive.
			ContextMenuExtenderManager.AddListener(_contextMenu, this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// When set to <c>true</c> this <see cref="ContextMenu"/> will not open when it is empty.
		/// </summary>
		public static readonly DependencyProperty DoNotOpenIfEmptyProperty =
			DependencyProperty.RegisterAttached("DoNotOpenIfEmpty",
												typeof(Boolean),
												typeof(ContextMenuExtender),
												new FrameworkPropertyMetadata(DoNotOpenIfEmptyChanged));

		/// <summary>
		/// Private storage for the extender attached to each menu; it keeps the extender from being
		/// collected while the menu lives.
		/// </summary>
		private static readonly DependencyProperty ContextMenuExtenderProperty =
			DependencyProperty.RegisterAttached("ContextMenuExtender",
												typeof(ContextMenuExtender),
												typeof(ContextMenuExtender));
		#endregion

		#region DP Getters/Setters

		/// <summary>
		/// Gets the <see cref="DoNotOpenIfEmptyProperty"/> dependency property for a specific dependency object.
		/// </summary>
		/// <param name="obj">The dependency object to get the property value from.</param>
		/// <returns></returns>
		public static Boolean GetDoNotOpenIfEmpty(DependencyObject obj)
		{
			return (Boolean)obj.GetValue(DoNotOpenIfEmptyProperty);
		}

		/// <summary>
		/// Sets the <see cref="DoNotOpenIfEmptyProperty"/> dependency property for a specific dependency object.
		/// </summary>
		/// <param name="obj">The dependency object to set the property for.</param>
		/// <param name="value">The value of the property.</param>
		public static void SetDoNotOpenIfEmpty(DependencyObject obj, Boolean value)
		{
			obj.SetValue(DoNotOpenIfEmptyProperty, value);
		}
		#endregion

		#region Private Members
		/// <summary>
		/// Called when [do not open if empty changed].
		/// </summary>
		/// <param name="obj">The dependency object.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> 
		/// instance containing the event data.</param>
		private static void DoNotOpenIfEmptyChanged(
			DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			ContextMenu contextMenu = obj as ContextMenu;
			// Only affects ContextMenu instances; on any other element the property is ignored.
			if (contextMenu != null)
			{
				if ((Boolean)e.NewValue == true)
				{
					ContextMenuExtender contextMenuExtender =
						contextMenu.ReadLocalValue(ContextMenuExtenderProperty) 
						as ContextMenuExtender;
					// Setting the property to true a second time reuses the existing extender
					// instead of subscribing twice.
					if (contextMenuExtender == null)
					{
						contextMenuExtender = new ContextMenuExtender(contextMenu);
						contextMenu.SetValue(ContextMenuExtenderProperty, contextMenuExtender);
					}
				}
				else
				{
					if (contextMenu.ReadLocalValue(ContextMenuExtenderProperty) != 
						DependencyProperty.UnsetValue)
					{
						((contextMenu.ReadLocalValue(ContextMenuExtenderProperty) as 
							ContextMenuExtender))?.Unhook();
						contextMenu.SetValue(ContextMenuExtenderProperty, 
							DependencyProperty.UnsetValue);
					}
				}
			}
		}

		/// <summary>
		/// Handles the context menu opened.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/>
		/// instance containing the event data.</param>
		private void HandleContextMenuOpened(
			Object sender, RoutedEventArgs e)
		{
			// Runs after the menu has opened: a menu with no items is closed again at once.
			_contextMenu.IsOpen = _contextMenu.HasItems;
		}

		/// <summary>
		/// Unhooks this instance from the menu
		/// </summary>
		private void Unhook()
		{
			ContextMenuExtenderManager.RemoveListener(_contextMenu, this);
			// After unhooking, this instance has no menu and must not receive further events.
			_contextMenu = null;
		}

		#region IWeakEventListener Members
		/// <summary>
		/// Receives the weak event.
		/// </summary>
		/// <param name="managerType">Type of the manager.</param>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> 
		/// instance containing the event data.</param>
		/// <returns></returns>
		public Boolean ReceiveWeakEvent(
			Type managerType, Object sender, EventArgs e)
		{
			if (managerType == typeof(ContextMenuExtenderManager))
			{
				HandleContextMenuOpened(sender, e as RoutedEventArgs);
				return true;
			}

			return false;
		}
		#endregion

		/// <summary>
		/// Represents an <see cref="WeakEventManager"/> that is to 
		/// handle events that are received by a 
		/// <see cref="ContextMenuExtender"/>.
		/// </summary>
		public sealed class ContextMenuExtenderManager : 
			WeakEventManagerBase<ContextMenuExtenderManager, ContextMenu>
		{
			/// <summary>
			/// Starts listening to the specified source.
			/// </summary>
			/// <param name="source">he object to start listening to.</param>
			protected override void StartListening(ContextMenu source)
			{
				if (source != null)
				{
					source.Opened += DeliverEvent;
				}
			}

			/// <summary>
			/// Stops listening to the specified source.
			/// </summary>
			/// <param name="source">The object to stop listening to.</param>
			protected override void StopListening(ContextMenu source)
			{
				if (source != null)
				{
					source.Opened -= DeliverEvent;
				}
			}
		}
		#endregion
	}
}
