using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// This class wraps a TextBox and monitors the preview key and text input events.
    /// Entered text is checked against a regular expression, and if it doesn't match
    /// the pattern the event is cancelled, otherwise it goes through as normal.
    /// This can be used to restrict textbox input, for example, a textbox that is
    /// only supposed to have digits in it could have the expression '^[0-9]*$',
    /// which means only inputs with characters 0 through 9 will be accepted.
    /// 
    /// To use the wrapper, assign the regular expression to the RegExpProperty on your textbox
    /// via the style setter, local value, etc. For example:
    /// 
    /// <TextBox Text="{Binding Path=StringProperty}"
    ///          Width="200" Height="25" BorderBrush="LightBlue" BorderThickness="3" Margin="3">
    ///     <control:TextBoxRegexer.RegExp>
    ///         <sys:String>^[0-9]*$</sys:String>
    ///     </control:TextBoxRegexer.RegExp>
    /// </TextBox>
    /// 
    /// </summary>
    public class TextBoxRegexer : IWeakEventListener
    {
        private TextBox m_textBox;
        private Regex m_regExp;

        #region Constructors

        /// <summary>
        /// Instantiates a new text box regexer and assigns it to the given
        /// text box.
        /// </summary>
        public TextBoxRegexer( TextBox textBox )
        {
            m_textBox = textBox;
            // Weak managers let the text box be collected even while this listener still holds a
            // reference through its own field.
            WeakEvents.TextInputEventManager.AddListener( m_textBox, this );
            WeakEvents.KeyDownEventManager.AddListener( m_textBox, this );
        }

        #endregion // Constructors

        #region RegExp Dependency Property

        /// <summary>
        /// This ridiculously simple dependency property allows a textbox's regular expression entry
        /// to be stored in XAML instead of code (a.k.a. "optimal XAML reading experience") and that entry
        /// becomes automatically attached to the textbox text input chain.
        /// <Example>
        /// <TextBox behaviors:TextBoxRegexer.RegExp = "^[0-9]*(\.[0-9]*)?$" />
        /// </Example>
        /// </summary>
        public static DependencyProperty RegExpProperty = DependencyProperty.RegisterAttached(
            "RegExp",
            typeof( string ),
            typeof( TextBoxRegexer ),
            new PropertyMetadata( string.Empty, OnRegExpPropertyChanged ) );

        /// <summary>
        /// Holds the one instance made for each text box, so setting the expression again reuses it
        /// rather than hooking the events twice.
        /// </summary>
        public static DependencyProperty FormatterProperty = DependencyProperty.RegisterAttached(
            "Formatter",
            typeof( TextBoxRegexer ),
            typeof( TextBoxRegexer ) );

        /// <summary>
        /// Convenience method to get the attached regular expression for a given object.
        /// </summary>
        public static string GetRegExp( DependencyObject sender )
        {
            return (string)sender.GetValue( RegExpProperty );
        }

        /// <summary>
        /// Convenience method to set the attached regular expression for a given object.
        /// </summary>
        public static void SetRegExp( DependencyObject sender, string regExp )
        {
            sender.SetValue( RegExpProperty, regExp );
        }

        /// <summary>
        /// When the regular expression is set, attach or remove it to/from the given object.
        /// </summary>
        private static void OnRegExpPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var textBox = d as TextBox;
            if( textBox != null )
            {
                // If the value was removed (set to null).
                if( e.NewValue == null )
                {
                    // and if an instance of this class was attached, then dttach it.
                    if( textBox.ReadLocalValue( FormatterProperty ) != DependencyProperty.UnsetValue )
                    {
                        ( (TextBoxRegexer)textBox.ReadLocalValue( FormatterProperty ) ).Dispose();
                        // Setting UnsetValue through SetValue clears the local value, so a later
                        // expression creates a new instance.
                        textBox.SetValue( FormatterProperty, DependencyProperty.UnsetValue );
                    }
                    return;
                }

                // Otherwise, an expression was set, so get the instance of this class already
                // attached to the textbox or create one if it's not there.
                var formatter = textBox.ReadLocalValue( FormatterProperty ) as TextBoxRegexer;
                if( formatter == null )
                {
                    // make new formatter
                    formatter = new TextBoxRegexer( textBox );
                    textBox.SetValue( FormatterProperty, formatter );
                }

                // Finally, create the expression using the new value.
                try
                {
                    // Compiled trades a slower first build for faster matching on every key press.
                    formatter.m_regExp = new Regex( e.NewValue as String, RegexOptions.Compiled );
                }
                catch( System.Exception )
                {
                    // ignore invalid regular expressions
                }
            } // if( d is textbox )
        }

        #endregion // RegExp Dependency Property

        #region IWeakEventListener Implementation

        /// <summary>
        /// Receives the weak events and dispatches them to the correct event handlers.
        /// </summary>
        public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
        {
            if( managerType == typeof( WeakEvents.TextInputEventManager ) )
            {
                OnPreviewTextInput( sender, e as TextCompositionEventArgs );
                return true;
            }
            if( managerType == typeof( WeakEvents.KeyDownEventManager ) )
            {
                OnPreviewKeyDown( sender, e as KeyEventArgs );
                return true;
            }
            return false;
        }

        #endregion // IWeakEventListener Implementation

        #region Event Handlers

        /// <summary>
        /// Called when the textbox has text input.  If the new text doesn't match the regular
        /// expression, cancel the event, otherwise let it go through.
        /// </summary>
        private void OnPreviewTextInput( object sender, TextCompositionEventArgs e )
        {
            // figure out how the text box will look after this input is accepted
            string textAfter = m_textBox.Text.Substring( 0, m_textBox.CaretIndex )
                             + e.Text;

            // With a selection, the text after the selection is kept, so the selected text counts
            // as replaced.
            if( m_textBox.SelectionLength > 0 )
                textAfter += m_textBox.Text.Substring( m_textBox.SelectionStart + m_textBox.SelectionLength );
            else
                textAfter += m_textBox.Text.Substring( m_textBox.CaretIndex );

            // With no expression every input passes; otherwise a result that does not match is
            // blocked by marking the event handled.
            e.Handled = m_regExp != null && !m_regExp.IsMatch( textAfter );
        }

        /// <summary>
        /// Called when the textbox receives key presses.  If the key is backspace or delete,
        /// determine if the resulting string matches the regular expression or not and cancel
        /// the event if not.  Otherwise let it go through.
        /// </summary>
        private void OnPreviewKeyDown( object sender, KeyEventArgs e )
        {
            // Deletions do not raise PreviewTextInput, so they are checked here against the text
            // that would remain. For example, Back with the caret at 3 in "12.5" leaves "125".
            if( e.Key == Key.Back || e.Key == Key.Delete )
            {
                string strAfter = m_textBox.Text;

                // check for a selection first
                if( m_textBox.SelectionLength > 0 )
                {
                    // a selection would be removed by the key press
                    strAfter = strAfter.Remove( m_textBox.SelectionStart, m_textBox.SelectionLength );
                }
                else if( e.Key == Key.Delete && m_textBox.CaretIndex < strAfter.Length )
                {
                    // nothing selected, this deletes one char after cursor
                    strAfter = strAfter.Remove( m_textBox.CaretIndex, 1 );
                }
                else if( e.Key == Key.Back && m_textBox.CaretIndex > 0 )
                {
                    // nothing selected, this deletes one char before cursor
                    strAfter = strAfter.Remove( m_textBox.CaretIndex - 1, 1 );
                }
                else
                {
                    // backspace at the home position or delete at the end
                    // doesn't do anything, so we're done
                    return;
                }

                e.Handled = m_regExp != null && !m_regExp.IsMatch( strAfter );
            }
        }

        #endregion // Event Handlers

        #region Private Helpers

        /// <summary>
        /// Disposes of this instance by removing it from the textbox event chains and allowing
        /// the textbox and regex instances to be garbage collected.
        /// </summary>
        private void Dispose()
        {
            if( m_textBox != null )
            {
                // The listeners are removed before the field is cleared, because RemoveListener
                // needs the same source it was added with.
                WeakEvents.TextInputEventManager.RemoveListener( m_textBox, this );
                WeakEvents.KeyDownEventManager.RemoveListener( m_textBox, this );
                m_textBox = null;
            }
        }

        #endregion // Private Helpers

        #region Weak Event Managers

        internal sealed class WeakEvents
        {
            /// <summary>
            /// Efficient hookup to TextBox's PreviewTextInput event using the weak event manager class.
            /// </summary>
            public sealed class TextInputEventManager : WeakEventManagerBase<TextInputEventManager, TextBox>
            {
                protected override void StartListening( TextBox source )
                {
                    if( source != null )
                        source.PreviewTextInput += DeliverEvent;
                }

                protected override void StopListening( TextBox source )
                {
                    if( source != null )
                        source.PreviewTextInput -= DeliverEvent;
                }
            }

            /// <summary>
            /// Efficient hookup to TextBox's PreviewKeyDown event using the weak event manager class.
            /// </summary>
            public sealed class KeyDownEventManager : WeakEventManagerBase<KeyDownEventManager, TextBox>
            {
                protected override void StartListening( TextBox source )
                {
                    if( source != null )
                        source.PreviewKeyDown += DeliverEvent;
                }

                protected override void StopListening( TextBox source )
                {
                    if( source != null )
                        source.PreviewKeyDown -= DeliverEvent;
                }
            }
        }

        #endregion // Weak Event Managers
    }
}
