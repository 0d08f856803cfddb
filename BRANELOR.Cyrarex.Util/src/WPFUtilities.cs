using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.Extensions;
using static BRANELOR.Cyrarex.Util.Win32;

namespace BRANELOR.Cyrarex.Util
{
	#region Attached property managers
		#region IsCheckedFixer
		/// <summary>
		/// Allows MenuItems and ToggleButtons to have certain rendering behavior regradless of any custom template that may be applied.
		/// </summary>
		public class IsCheckedFixer
		{
			public static readonly DependencyProperty IsCheckedProperty =
				DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(IsCheckedFixer),
				new FrameworkPropertyMetadata(isCheckedChanged));

			/// <summary>
			/// Get the IsChecked attached property from an element.
			/// </summary>
			/// <param name="obj">The object to get the property from.</param>
			/// <returns>True if checked; otherwise false.</returns>
			public static bool GetIsChecked(DependencyObject obj)
			{
				return (bool)obj.GetValue(IsCheckedProperty);
			}

			/// <summary>
			/// Set the IsChecked attached property of an element.
			/// </summary>
			/// <param name="obj">The object to set the property from.</param>
			/// <param name="value">True if checked; otherwise false.</param>
			public static void SetIsChecked(DependencyObject obj, bool value)
			{
				obj.SetValue(IsCheckedProperty, value);
			}

			/// <summary>
			/// Handles property changed on <see cref="IsCheckedProperty"/>.
			/// </summary>
			private static void isCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				// ToggleButton takes a nullable value while MenuItem is updated only when it is
				// checkable.
				if (d is ToggleButton)
				{
					(d as ToggleButton).IsChecked = (bool?)e.NewValue;
				}
				else if (d is MenuItem && (d as MenuItem).IsCheckable)
				{
					(d as MenuItem).IsChecked = (bool)e.NewValue;
				}
			}
		}
		#endregion
				
		#region KeyboardFocusBinder
		/// <summary>
		/// Binds the IsKeyboardFocusWithin state of an element to an attached <see cref="DependencyProperty"/> of another element regardless their logical grids.
		/// </summary>
		public class KeyboardFocusBinder
		{
			/// <summary>
			/// Defines the target dependency object to bind the IsKeyboardFocused property.
			/// </summary>
			public static DependencyProperty BindFocusToProperty =
				DependencyProperty.RegisterAttached("BindFocusTo", typeof(DependencyObject), typeof(KeyboardFocusBinder), new PropertyMetadata(bindFocusToChanged));

			/// <summary>
			/// Written by a one-way binding from the source element, so a value set directly on the
			/// target is replaced by the binding.
			/// </summary>
			public static readonly DependencyProperty IsKeyboardFocusWithinProperty =
				DependencyProperty.RegisterAttached("IsKeyboardFocusWithin", typeof(bool), typeof(KeyboardFocusBinder), new PropertyMetadata(false));

			/// <summary>
			/// Holds the binder instance on the element so only one binder exists per element and
			/// it can be released later.
			/// </summary>
			public static DependencyProperty FocusBinderProperty =
				DependencyProperty.RegisterAttached("FocusBinder", typeof(KeyboardFocusBinder), typeof(KeyboardFocusBinder));

			public static DependencyObject GetBindFocusTo(DependencyObject sender)
			{
				return (DependencyObject)sender.GetValue(BindFocusToProperty);
			}

			public static void SetBindFocusTo(DependencyObject sender, DependencyObject value)
			{
				sender.SetValue(BindFocusToProperty, value);
			}
 
			/// <summary>
			/// <see cref="KeyboardFocusBinder"/> constructor.
			/// </summary>
			/// <param name="element">The element with focus source.</param>
			public KeyboardFocusBinder(FrameworkElement element)
			{
				// Unloading the source releases the binder and clears the binding on the target.
				_focusSource = element;
				_focusSource.Unloaded += focusSource_Unloaded;
 
				// The binding is made once, from the target present at construction; a later
				// change to a different non-null target is not rebound.
				DependencyObject target = GetBindFocusTo(_focusSource);
				if (target != null)
				{
					Binding binding = new Binding("IsKeyboardFocusWithin");
					binding.Source = _focusSource;
					binding.Mode = BindingMode.OneWay;
 
					BindingOperations.SetBinding(target, IsKeyboardFocusWithinProperty, binding);
				}
			}

			private static void bindFocusToChanged(DependencyObject d, DependencyPropertyChangedEventArgs es)
			{
				FrameworkElement element = d as FrameworkElement;
				if (element != null)
				{
					if (es.NewValue != null)
					{
						// A binder is created only when none exists yet, so setting a new target
						// does not add a second Unloaded handler.
						if (element.ReadLocalValue(FocusBinderProperty) == DependencyProperty.UnsetValue)
						{
							var binder = new KeyboardFocusBinder(element);
							element.SetValue(FocusBinderProperty, binder);
						}
					}
					else
					{
						if (element.ReadLocalValue(FocusBinderProperty) != DependencyProperty.UnsetValue)
						{
							((KeyboardFocusBinder)element.ReadLocalValue(FocusBinderProperty)).ReleaseEventSource();
							// Setting UnsetValue clears the local value, so a later non-null
							// target creates a fresh binder.
							element.SetValue(FocusBinderProperty, DependencyProperty.UnsetValue);
						}
					}
				}
			}

			public static bool GetIsKeyboardFocusWithin(DependencyObject obj)
			{
				return (bool)obj.GetValue(IsKeyboardFocusWithinProperty);
			}
 
			public static void SetIsKeyboardFocusWithin(DependencyObject obj, bool value)
			{
				obj.SetValue(IsKeyboardFocusWithinProperty, value);
			}
 
			/// <summary>
			/// Removes event handler bindings in the original <see cref="FrameworkElement"/>.
			/// </summary>
			private void ReleaseEventSource()
			{
				if (_focusSource != null)
				{
					_focusSource.Unloaded -= focusSource_Unloaded;
 
					DependencyObject target = GetBindFocusTo(_focusSource);
					if (target != null)
					{
						BindingOperations.ClearBinding(target, IsKeyboardFocusWithinProperty);
					}
					_focusSource = null;
				}
			}
 
			private void focusSource_Unloaded(object sender, RoutedEventArgs e)
			{
				FrameworkElement element = _focusSource;
				ReleaseEventSource();
				if (element != null)
				{
					// The released binder is removed from the element and a new one is made
					// when the element is loaded again.
					element.ClearValue(FocusBinderProperty);
					element.Loaded += focusSource_Loaded;
				}
			}

			private static void focusSource_Loaded(object sender, RoutedEventArgs e)
			{
				FrameworkElement element = (FrameworkElement)sender;
				element.Loaded -= focusSource_Loaded;
				if (GetBindFocusTo(element) != null && element.ReadLocalValue(FocusBinderProperty) == DependencyProperty.UnsetValue)
				{
					element.SetValue(FocusBinderProperty, new KeyboardFocusBinder(element));
				}
			}
 
			private FrameworkElement _focusSource;
		}
		#endregion
		
		#region KeyMapper
		public static class KeyMapper
        {
            [DllImport("user32.dll", EntryPoint = "ToUnicode")]
            public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

            [DllImport("user32.dll", EntryPoint = "GetKeyboardState")]
            public static extern bool GetKeyboardState(byte[] lpKeyState);

            [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
            public static extern uint MapVirtualKey(uint uCode, WIN32_MapType uMapType);

            public static char GetCharFromKey(Key key)
            {
                char ch = ' ';

                int virtualKey = KeyInterop.VirtualKeyFromKey(key);
                // Windows keyboard state uses 256 entries, one per virtual key, and includes
                // modifier keys such as Shift.
                byte[] keyboardState = new byte[256];
                GetKeyboardState(keyboardState);

                uint scanCode = MapVirtualKey((uint)virtualKey, WIN32_MapType.MAPVK_VK_TO_VSC);
                StringBuilder stringBuilder = new StringBuilder(2);

                // A negative result means a dead key, zero means no character; both return a
                // space. Any positive count returns only the first character.
                int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
                switch (result)
                {
                    case -1:
                        break;
                    case 0:
                        break;
                    case 1:
                        {
                            ch = stringBuilder[0];
                            break;
                        }
                    default:
                        {
                            ch = stringBuilder[0];
                            break;
                        }
                }
                return ch;
            }

            /// <summary>
            /// Returns true if the key is a button that edits text. Useful to check if a key is used to write something in a textbox or not.
            /// </summary>
            /// <param name="key">Key to verify if is a text editing key or not.</param>
            /// <returns>True if the key is used to edit text; otherwise false.</returns>
            public static bool IsTextEditingKey(Key key)
            {
                // Only keys that insert or delete characters return true; navigation, function and
                // modifier keys return false.
                switch (key)
                {
                    case Key.Back:
                    case Key.Space:
                    case Key.Delete:
                    case Key.D0:
                    case Key.D1:
                    case Key.D2:
                    case Key.D3:
                    case Key.D4:
                    case Key.D5:
                    case Key.D6:
                    case Key.D7:
                    case Key.D8:
                    case Key.D9:
                    case Key.A:
                    case Key.B:
                    case Key.C:
                    case Key.D:
                    case Key.E:
                    case Key.F:
                    case Key.G:
                    case Key.H:
                    case Key.I:
                    case Key.J:
                    case Key.K:
                    case Key.L:
                    case Key.M:
                    case Key.N:
                    case Key.O:
                    case Key.P:
                    case Key.Q:
                    case Key.R:				
                    case Key.S:
                    case Key.T:
                    case Key.U:
                    case Key.V:
                    case Key.W:
                    case Key.X:
                    case Key.Y:
                    case Key.Z:
                    case Key.NumPad0:
                    case Key.NumPad1:
                    case Key.NumPad2:
                    case Key.NumPad3:
                    case Key.NumPad4:
                    case Key.NumPad5:
                    case Key.NumPad6:
                    case Key.NumPad7:
                    case Key.NumPad8:
                    case Key.NumPad9:
                    case Key.Multiply:
                    case Key.Add:
                    case Key.Subtract:
                    case Key.Decimal:
                    case Key.Divide:
                    case Key.Oem1:
                    case Key.OemPlus:
                    case Key.OemComma:
                    case Key.OemMinus:
                    case Key.OemPeriod:
                    case Key.Oem2:
                    case Key.Oem3:
                    case Key.Oem4:
                    case Key.Oem5:
                    case Key.Oem6:
                    case Key.Oem7:
                    case Key.Oem8:
                    case Key.Oem102:
                        return true;
                }

                return false;
            }
        }
		#endregion
	#endregion

	#region Weak event listeners
		#region ListBoxExtender
		/// <summary>
		/// Extends the listbox by adding attached dependency properties.
		/// </summary>
		/// <example>
		/// ListBoxExtender.ScrollToSelectedItem="True" - will automatically scroll the listbox to show the selected item if selection is changed.
		/// </example>
		public class ListBoxExtender : IWeakEventListener
		{   
			#region Public methods
			/// <summary>
			/// Defines if the listbox should scroll to the selected item when the selected item is changed.
			/// </summary>
			public static DependencyProperty ScrollToSelectedItemProperty =
				DependencyProperty.RegisterAttached("ScrollToSelectedItem", typeof(bool), typeof(ListBoxExtender), new PropertyMetadata(false, scrollToSelectedItemPropertyChanged));

			/// <summary>
			/// Internal listbox extension property.
			/// </summary>
			public static DependencyProperty LBExtenderProperty =
				DependencyProperty.RegisterAttached("LBExtender", typeof(ListBoxExtender), typeof(ListBoxExtender));

			/// <summary>
			/// Gets the ScrollToSelectedItem attached dependency property.
			/// </summary>
			/// <param name="sender">Reference to the ListBox.</param>
			/// <returns>True if the listbox scrolls to the selected item when selection is changed; otherwise false.</returns>
			public static bool GetScrollToSelectedItem(DependencyObject sender)
			{
				return (bool)sender.GetValue(ScrollToSelectedItemProperty);
			}

			/// <summary>
			/// Sets the ScrollToSelectedItem attached dependency property.
			/// </summary>
			/// <param name="sender">Reference to the ListBox.</param>
			/// <param name="value">True if should be automatically scrolled when selection is changed; otherwise false.</param>
			public static void SetScrollToSelectedItem(DependencyObject sender, bool value)
			{
				sender.SetValue(ScrollToSelectedItemProperty, value);
			}

			/// <summary>
			/// Handles changes to the ScrollToSelectedItem attached dependency property.
			/// </summary>
			/// <param name="d">Source dependency object (ListBox).</param>
			/// <param name="e">Event change arguments.</param>
			private static void scrollToSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				ListBox lb = d as ListBox;
				if (lb != null)
				{
					if ((bool)e.NewValue == true)
					{
						// One extender is kept per list box and reused, so repeated true settings
						// do not register more listeners.
						ListBoxExtender extender = lb.ReadLocalValue(LBExtenderProperty) as ListBoxExtender;
						if (extender == null)
						{
							extender = new ListBoxExtender(lb);
							lb.SetValue(LBExtenderProperty, extender);
						}

						// Scrolls immediately so the current selection is shown as soon as the
						// property is turned on.
						extender.scrollToSelectedItem();
					}
					else
					{
						if (lb.ReadLocalValue(LBExtenderProperty) != DependencyProperty.UnsetValue)
						{
							((ListBoxExtender)lb.ReadLocalValue(LBExtenderProperty)).releaseEventSource();
							lb.SetValue(LBExtenderProperty, DependencyProperty.UnsetValue);
						}
					}
				}
			}
			#endregion
		   
			#region Construction
			/// <summary>
			/// Constructs an ListBoxExtender instance for a specific list box.
			/// </summary>
			/// <param name="lb">The list box to be extended.</param>
			public ListBoxExtender(ListBox lb)
			{
				m_listBox = lb;
				// The weak event manager holds the listener weakly, so the list box does not keep
				// this extender alive through its event.
				ListBoxSelectionManager.AddListener(m_listBox, this);
			}
			
			/// <summary>
			/// Release the list box instance.
			/// </summary>
			private void releaseEventSource()
			{
				if (m_listBox != null)
				{
					ListBoxSelectionManager.RemoveListener(m_listBox, this);
					m_listBox = null;
				}
			}

			/// <summary>
			/// Scrolls the list box so that its selected item is visible.
			/// </summary>
			private void scrollToSelectedItem()
			{
				if (m_listBox.SelectedItem != null)
					m_listBox.ScrollIntoView(m_listBox.SelectedItem);
			}
			#endregion
			
			#region Weak event listener
			/// <summary>
			/// Handles the SelectionChanged events from all ListBox instances. E.g. is a weak event handler.
			/// </summary>
			/// <param name="sender">Event source</param>
			/// <param name="e">SelectionChangedEventArgs</param>
			private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
			{
				// Checked again on each event so the scroll stops as soon as the property is
				// switched off.
				if (GetScrollToSelectedItem(m_listBox))
					scrollToSelectedItem();
			}

			/// <summary>
			/// Receives events from the centralized event manager.
			/// </summary>
			/// <param name="managerType">The type of the WeakEventManager calling this method.</param>
			/// <param name="sender">Object that originated the event.</param>
			/// <param name="e">Event data.</param>
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				// Only events from this manager are handled; returning false for others tells WPF
				// the event was not handled.
				if (managerType == typeof(ListBoxSelectionManager))
				{
					OnSelectionChanged(sender, e as SelectionChangedEventArgs);
					return (true);
				}
				else
				{
					return (false);
				}
			}

			/// <summary>
			/// Handles the SelectionChanged dependency property.
			/// </summary>
			private sealed class ListBoxSelectionManager : WeakEventManagerBase<ListBoxSelectionManager, ListBox>
			{
				protected override void StartListening(ListBox source)
				{
					if (source != null)
					{
						source.SelectionChanged += DeliverEvent;
					}
				}

				protected override void StopListening(ListBox source)
				{
					if (source != null)
					{
						source.SelectionChanged -= DeliverEvent;
					}
				}
			}
			#endregion
		   
			#region Properties
			ListBox m_listBox;
			#endregion
		}
		#endregion
	#endregion
}
