/*
 * Holds the first wizard page's choices: delimited or fixed-width columns, the starting row,
 * whether to stop at the first blank line, and which comment markers drop a line. Changing the row
 * or comment options recomputes PreviewText through TextImportWizard.TextTransform, so the page
 * shows which lines survive, with their original line numbers. The two radio flags decide both the
 * page's validity and NextPageIndex. SaveEntries copies every option into the shared
 * TextImportWizardData that ShowWizard passes to TextTransform when the dialog is accepted.
 */
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The first page of the Text wizard.
    /// 
    /// The first page asks the user whether the columns are split by delimiters or
    /// have fixed widths, at which row to start and which comment lines to skip.
    /// </summary>
    internal class TextImportWizardPage0 : WizardPage
    {
        /// <summary>
        /// Fields are set directly so they raise no notifications or previews. StartAtRow is set
        /// last through its property: the field starts at 0, so the change to 1 runs the first
        /// preview with every other option already in place.
        /// </summary>
        public TextImportWizardPage0( IEnumerable<string> lines )
        {
            _lines = lines;
            _radio1Checked = true;
            _radio2Checked = false;
            _stopAtFirstBlankLine = false;
            _useCommentC = false;
            _useCommentAsterisk = false;
            _useCommentDollar = false;
            _useCommentForwardSlashes = false;
            _useCommentCustom = false;
            _customCommentString = string.Empty;
            _allowWhiteSpaceBeforeComment = true;
            StartAtRow = 1;
        }

        #region Properties

        /// <summary>
        /// The full input, kept unchanged; both the previews and TotalLines read it.
        /// </summary>
        private IEnumerable<string> _lines;

        public bool Radio1Checked
        {
            get { return _radio1Checked; }
            set
            {
                if( _radio1Checked == value )
                    return;

                _radio1Checked = value;
                // The next page follows the radio choice at once, so the wizard's route is current
                // before SaveEntries runs.
                SetNextPage();

                SendPropertyChanged( "Radio1Checked" );
                // The two flags are set one at a time, so validity is recomputed after each
                // change. The page becomes valid only once exactly one flag is true.
                UpdateValidity();
            }
        }
        private bool _radio1Checked;

        public bool Radio2Checked
        {
            get { return _radio2Checked; }
            set
            {
                if( _radio2Checked == value )
                    return;

                _radio2Checked = value;
                SetNextPage();

                SendPropertyChanged( "Radio2Checked" );
                UpdateValidity();
            }
        }
        private bool _radio2Checked;

        public int StartAtRow
        {
            get { return _startAtRow; }
            set
            {
                // The equality check stops a rebind of the same value from recomputing the
                // preview.
                if( value == _startAtRow )
                    return;

                _startAtRow = value;
                SendPropertyChanged( "StartAtRow" );
                // Any value is accepted here. TextTransform ignores a start row below 1 or past
                // the last line and keeps every line.
                UpdatePreviewText();
            }
        }
        private int _startAtRow;

        public bool StopAtFirstBlankLine
        {
            get { return _stopAtFirstBlankLine; }
            set
            {
                if( value == _stopAtFirstBlankLine )
                    return;

                _stopAtFirstBlankLine = value;
                SendPropertyChanged( "StopAtFirstBlankLine" );
                // Stopping at a blank line changes which rows survive, so the preview is rebuilt.
                UpdatePreviewText();
            }
        }
        private bool _stopAtFirstBlankLine;

        public bool UseCommentC
        {
            get { return _useCommentC; }
            set
            {
                if( _useCommentC == value )
                    return;
                _useCommentC = value;
                SendPropertyChanged( "UseCommentC" );
                // Each comment option rebuilds the preview, so dropped lines disappear from it at
                // once.
                UpdatePreviewText();
            }
        }
        private bool _useCommentC;

        public bool UseCommentAsterisk
        {
            get { return _useCommentAsterisk; }
            set
            {
                if( _useCommentAsterisk == value )
                    return;
                _useCommentAsterisk = value;
                SendPropertyChanged( "UseCommentAsterisk" );
                UpdatePreviewText();
            }
        }
        private bool _useCommentAsterisk;

        public bool UseCommentDollar
        {
            get { return _useCommentDollar; }
            set
            {
                if( _useCommentDollar == value )
                    return;
                _useCommentDollar = value;
                SendPropertyChanged( "UseCommentDollar" );
                UpdatePreviewText();
            }
        }
        private bool _useCommentDollar;

        public bool UseCommentForwardSlashes
        {
            get { return _useCommentForwardSlashes; }
            set
            {
                if( _useCommentForwardSlashes == value )
                    return;
                _useCommentForwardSlashes = value;
                SendPropertyChanged( "UseCommentForwardSlashes" );
                UpdatePreviewText();
            }
        }
        private bool _useCommentForwardSlashes;

        public bool UseCommentCustom
        {
            get { return _useCommentCustom; }
            set
            {
                if( _useCommentCustom == value )
                    return;
                _useCommentCustom = value;
                SendPropertyChanged( "UseCommentCustom" );
                UpdatePreviewText();
            }
        }
        private bool _useCommentCustom;

        public string CustomCommentString
        {
            get { return _customCommentString; }
            set
            {
                if( _customCommentString == value )
                    return;
                _customCommentString = value;
                SendPropertyChanged( "CustomCommentString" );
                // A whitespace-only custom marker is ignored by RemoveComments, so typing only
                // spaces leaves the preview unchanged.
                UpdatePreviewText();
            }
        }
        private string _customCommentString;

        public bool AllowWhiteSpaceBeforeComment
        {
            get { return _allowWhiteSpaceBeforeComment; }
            set
            {
                if( _allowWhiteSpaceBeforeComment == value )
                    return;

                _allowWhiteSpaceBeforeComment = value;
                SendPropertyChanged( "AllowWhiteSpaceBeforeComment" );
                UpdatePreviewText();
            }
        }
        private bool _allowWhiteSpaceBeforeComment;

        public bool RespectDoubleQuotes
        {
            get { return _respectDoubleQuotes; }
            set
            {
                if( value == _respectDoubleQuotes )
                    return;

                _respectDoubleQuotes = value;
                // The quote options leave the preview alone, because it splits no columns and
                // passes false for them. They take effect only through SaveEntries.
                SendPropertyChanged( "RespectDoubleQuotes" );
            }
        }
        private bool _respectDoubleQuotes;

        public bool RespectSingleQuotes
        {
            get { return _respectSingleQuotes; }
            set
            {
                if( value == _respectSingleQuotes )
                    return;

                _respectSingleQuotes = value;
                SendPropertyChanged( "RespectSingleQuotes" );
            }
        }
        private bool _respectSingleQuotes;

        public bool StripQuotes
        {
            get { return _stripQuotes; }
            set
            {
                if( value == _stripQuotes )
                    return;
                _stripQuotes = value;
                SendPropertyChanged( "StripQuotes" );
            }
        }
        private bool _stripQuotes;

        public string[][] PreviewText
        {
            get { return _previewText; }
            set
            {
                // There is no equality check, so every assignment notifies, since each preview is
                // a new array.
                _previewText = value;
                SendPropertyChanged( "PreviewText" );
            }
        }
        private string[][] _previewText;

        public int TotalLines
        {
            get
            {
                // Counts the sequence on each read; a null input counts as 0 lines.
                if( _lines != null )
                    return _lines.Count();
                else
                    return 0;
            }
        }

        #endregion // Properties

        #region WizardPage Implementation

        public override void OnActivate( WizardData wizardData )
        {
            // SetNextPage does nothing while WizardData is null, so the radio choice is applied
            // again on activation, after the base call.
            base.OnActivate( wizardData );
            SetNextPage();
        }

        public override void SaveEntries()
        {
            // Nothing is saved when the shared data is not a TextImportWizardData.
            var wizData = WizardData as TextImportWizardData;
            if( wizData == null )
                return;

            // Radio1 maps to delimited and Radio2 to fixed width. With neither checked,
            // ColumnDelims keeps its earlier value.
            if( Radio1Checked )
                wizData.ColumnDelims = TextImportWizardData.ColumnDelimiters.Delimited;
            else if( Radio2Checked )
                wizData.ColumnDelims = TextImportWizardData.ColumnDelimiters.FixedWidth;

            wizData.StartAtRow = StartAtRow;
            wizData.StopAtFirstBlankLine = StopAtFirstBlankLine;
            wizData.UseCommentC = UseCommentC;
            wizData.UseCommentAsterisk = UseCommentAsterisk;
            wizData.UseCommentDollar = UseCommentDollar;
            wizData.UseCommentForwardSlashes = UseCommentForwardSlashes;
            wizData.UseCommentCustom = UseCommentCustom;
            wizData.CustomCommentString = CustomCommentString;
            wizData.AllowWhiteSpaceBeforeComment = AllowWhiteSpaceBeforeComment;
            wizData.RespectDoubleQuotes = RespectDoubleQuotes;
            wizData.RespectSingleQuotes = RespectSingleQuotes;
            wizData.StripQuotes = StripQuotes;
        }

        public override void UpdateValidity()
        {
            // XOR makes the page valid only when exactly one radio flag is true, rejecting both
            // and neither.
            Valid = Radio1Checked ^ Radio2Checked;
        }

        #endregion // WizardPage Implementation

        private void UpdatePreviewText()
        {
            // The preview passes maxCols 1 and forms 7 (bits 1, 2 and 4), so start-row and comment
            // filtering run but no splitting. Each row is the "Line N" label plus the untouched
            // line, and the quote and delimiter arguments go unused without bit 8.
            PreviewText = TextImportWizard.TextTransform( _lines, 1, TextImportWizardData.ColumnDelimiters.Delimited,
                                                          StartAtRow, StopAtFirstBlankLine, UseCommentC, UseCommentAsterisk, UseCommentDollar,
                                                          UseCommentForwardSlashes, UseCommentCustom, CustomCommentString, AllowWhiteSpaceBeforeComment, false, false,
                                                          false, false, false, false, false, false, null, false, 8, 7 );
        }

        private void SetNextPage()
        {
            if( WizardData == null )
                return;

            // Index 1 is the second page ShowWizard builds and 2 the third. With neither radio
            // checked, the index is left as it was.
            if( Radio1Checked )
                WizardData.NextPageIndex = 1;
            else if( Radio2Checked )
                WizardData.NextPageIndex = 2;
        }
    }
}
