using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace BRANELOR.Cyrarex.Util
{
	/// <summary>
	/// Extends the <see cref="DataGrid"/>
	/// </summary>
	public class DataGridExtender : IWeakEventListener
	{
		private DataGrid _dataGrid;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridExtender"/> class.
		/// </summary>
		/// <param name="dataGrid">The data grid.</param>
		public DataGridExtender(DataGrid dataGrid)
		{
			_dataGrid = dataGrid;
			DataGridExtenderManager.AddListener(_dataGrid, this);
		}
		#endregion

		#region Dependency Properties
		/// <summary>
		/// Allows a special behavior when the data grid has auto scroll horizontally
		/// and vertically. This allows you to wheel up many lines when you hover
		/// over an area that is outside the data grid (ex: a group box)
		/// </summary>
		public static readonly DependencyProperty SuppressDataGridScrollingProperty =
			DependencyProperty.RegisterAttached("SuppressDataGridScrolling",
												typeof(Boolean),
												typeof(DataGridExtender),
												new FrameworkPropertyMetadata(false,
													SuppressDataGridScrollingProperty_Changed));

		/// <summary>
		/// Holds the <see cref="DataGridExtender"/> attached to a data grid.
		/// </summary>
		public static DependencyProperty DGExtenderProperty =
			DependencyProperty.RegisterAttached("DGExtenderProperty",
												typeof(DataGridExtender),
												typeof(DataGridExtender));

		/// <summary>
		/// Gets the <see cref="SuppressDataGridScrollingProperty"/> dependency property for a specified dependency object.
		/// </summary>
		/// <param name="obj">The dependency object to get the property value from.</param>
		/// <returns></returns>
		public static Boolean GetSuppressDataGridScrolling(DependencyObject obj)
		{
			return (Boolean)obj.GetValue(SuppressDataGridScrollingProperty);
		}

		/// <summary>
		/// Sets the <see cref="SuppressDataGridScrollingProperty"/> dependency property for a specified dependency object.
		/// </summary>
		/// <param name="obj">The dependency object to set the property value to.</param>
		/// <param name="value">The value to set to the property.</param>
		public static void SetSuppressDataGridScrolling(DependencyObject obj, Boolean value)
		{
			obj.SetValue(SuppressDataGridScrollingProperty, value);
		}

		/// <summary>
		/// Handles the SuppressDataGridScrolling property changed event.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/>
		/// instance containing the event data.</param>
		private static void SuppressDataGridScrollingProperty_Changed(
			DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			DataGrid dataGrid = obj as DataGrid;
			if (dataGrid != null)
			{
				if ((Boolean)e.NewValue == true)
				{
					DataGridExtender dataGridExtender =
						dataGrid.ReadLocalValue(DGExtenderProperty) as DataGridExtender;
					if (dataGridExtender == null)
					{
						dataGridExtender = new DataGridExtender(dataGrid);
						dataGrid.SetValue(DGExtenderProperty, dataGridExtender);
					}
				}
				else
				{
					// Unhooks before clearing so the manager releases the listener.
					if (dataGrid.ReadLocalValue(DGExtenderProperty) !=
						DependencyProperty.UnsetValue)
					{
						((DataGridExtender)dataGrid.ReadLocalValue(DGExtenderProperty)).Unhook();
						dataGrid.SetValue(DGExtenderProperty,
							DependencyProperty.UnsetValue);
					}
				}
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Handles the PreviewMouseWheel event of the DataGrid control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/>
		/// instance containing the event data.</param>
		/// <remarks>
		/// This is a special behavior when the data grid has auto scroll
		/// horizontally and vertically. This allows you to wheel up many lines
		/// when you hover over an area that is outside the data grid (ex: a 
		/// group box)
		/// </remarks>
		private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Get the SV of the control

			if ( ScrollViewer.GetCanContentScroll(_dataGrid) &&
				_dataGrid.IsKeyboardFocusWithin)
			{
				// Assumes the grid's template holds a ScrollViewer; the result is not
				// null-checked.
				ScrollViewer sv = _dataGrid.FindVisualChildOfType<ScrollViewer>();
				// A focused grid that can scroll itself keeps the wheel event.
				if (sv.ComputedVerticalScrollBarVisibility == Visibility.Visible)
				{
					e.Handled = false;
					return;
				}
			}

			ScrollViewer svParent = _dataGrid.FindVisualParentOfType<ScrollViewer>();
			if (svParent != null)
			{
				// Delta is usually 120 per notch. Subtracting it scrolls the parent up on a
				// forward wheel, for example an offset of 300 becomes 180.
				svParent.ScrollToVerticalOffset(
					svParent.VerticalOffset - e.Delta);

				// Marked handled so the grid does not scroll as well.
				e.Handled = true;
			}
		}
		#endregion

		#region IWeakEventListener Members
		/// <summary>
		/// Receives the weak event.
		/// </summary>
		/// <param name="managerType">Type of the manager.</param>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="System.EventArgs"/> 
		/// instance containing the event data.</param>
		/// <returns></returns>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs args)
		{
			if (managerType == typeof(DataGridExtenderManager))
			{
				PreviewMouseWheel(sender, args as MouseWheelEventArgs);
				return true;
			}

			return false;
		}
		#endregion

		#region Private

		/// <summary>
		/// Unhooks the specific DataGrid if it is set.
		/// </summary>
		private void Unhook()
		{
			if(_dataGrid != null)
			{
				DataGridExtenderManager.RemoveListener(_dataGrid, this);
				_dataGrid = null;
			}
		}
		#endregion

		/// <summary>
		/// Represents an <see cref="WeakEventManager"/> that is to 
		/// handle events that are received by a 
		/// <see cref="DataGridExtender"/>.
		/// </summary>
		public sealed class DataGridExtenderManager :
			WeakEventManagerBase<DataGridExtenderManager, DataGrid>
		{
			/// <summary>
			/// Starts listening to the specified source.
			/// </summary>
			/// <param name="source">The object to start listening to.</param>
			protected override void StartListening(DataGrid source)
			{
				if (source != null)
				{
					source.PreviewMouseWheel += DeliverEvent;
				}
			}

			/// <summary>
			/// Stops listening to the specified source.
			/// </summary>
			/// <param name="source">The object to stop listening to.</param>
			protected override void StopListening(DataGrid source)
			{
				if (source != null)
				{
					source.PreviewMouseWheel -= DeliverEvent;
				}
			}
		}
	}
}
