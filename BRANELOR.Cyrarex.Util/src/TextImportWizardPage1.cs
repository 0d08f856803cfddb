/*
 * Holds the delimiter choices for one text import wizard page and shows a live preview of how the
 * source lines split under them. Each setter that changes a value passes the property name to
 * SendPropertyChanged and then rebuilds PreviewText. The preview is built by
 * TextImportWizard.GetPreviewText from this page's choices plus earlier settings (start row,
 * comments, quoting) read from WizardData cast to TextImportWizardData. OnActivate builds the
 * first preview, and SaveEntries copies the choices back into that shared data. If WizardData is
 * not a TextImportWizardData, both preview and save do nothing.
 */
using System;
using System.Collections.Generic;
namespace BRANELOR.Cyrarex.Util
{
    internal class TextImportWizardPage1 : WizardPage
    {
        /// <summary>
        /// Raw source lines, passed unchanged to GetPreviewText on every rebuild; the page never
        /// splits them itself.
        /// </summary>
        private IEnumerable<String> _lines;
        private Int32 _maxCols;
        private Boolean _useSpaceDelimiter;
        private Boolean _useTabDelimiter;
        private Boolean _useCommaDelimiter;
        private Boolean _useSemicolonDelimiter;
        private Boolean _useCustomDelimiter;
        private String _customDelimiter;
        private Boolean _consecutiveDelimitersAsOne;
        private String[][] _previewText;

        public TextImportWizardPage1(IEnumerable<String> lines, Int32 maxCols)
        {
            _lines = lines;
            _maxCols = maxCols;
            _useSpaceDelimiter = false;
            _useTabDelimiter = false;
            // Comma is the only delimiter turned on when the page is created.
            _useCommaDelimiter = true;
            _useSemicolonDelimiter = false;
            _useCustomDelimiter = false;
            _customDelimiter = String.Empty;
            _consecutiveDelimitersAsOne = false;
        }

        public Boolean UseSpaceDelimiter
        {
            get { return _useSpaceDelimiter; }
            set
            {
                // Returning on an unchanged value skips both the notification and the preview
                // rebuild.
                if (value == _useSpaceDelimiter) return;
                _useSpaceDelimiter = value;
                SendPropertyChanged("UseSpaceDelimiter");
                UpdatePreviewText();
            }
        }

        public Boolean UseTabDelimiter
        {
            get { return _useTabDelimiter; }
            set
            {
                if (value == _useTabDelimiter) return;
                _useTabDelimiter = value;
                SendPropertyChanged("UseTabDelimiter");
                UpdatePreviewText();
            }
        }

        public Boolean UseCommaDelimiter
        {
            get { return _useCommaDelimiter; }
            set
            {
                if (value == _useCommaDelimiter) return;
                _useCommaDelimiter = value;
                SendPropertyChanged("UseCommaDelimiter");
                UpdatePreviewText();
            }
        }

        public Boolean UseSemicolonDelimiter
        {
            get { return _useSemicolonDelimiter; }
            set
            {
                if (value == _useSemicolonDelimiter) return;
                _useSemicolonDelimiter = value;
                SendPropertyChanged("UseSemicolonDelimiter");
                UpdatePreviewText();
            }
        }

        public Boolean UseCustomDelimiter
        {
            get { return _useCustomDelimiter; }
            set
            {
                if (value == _useCustomDelimiter) return;
                _useCustomDelimiter = value;
                SendPropertyChanged("UseCustomDelimiter");
                UpdatePreviewText();
            }
        }

        public String CustomDelimiter
        {
            get { return _customDelimiter; }
            set
            {
                // String == compares by value, but null and String.Empty differ, so going from the
                // initial empty string to null still notifies and rebuilds.
                if (value == _customDelimiter) return;
                _customDelimiter = value;
                SendPropertyChanged("CustomDelimiter");
                UpdatePreviewText();
            }
        }

        public Boolean ConsecutiveDelimitersAsOne
        {
            get { return _consecutiveDelimitersAsOne; }
            set
            {
                if (value == _consecutiveDelimitersAsOne) return;
                _consecutiveDelimitersAsOne = value;
                SendPropertyChanged("ConsecutiveDelimitersAsOne");
                UpdatePreviewText();
            }
        }

        public String[][] PreviewText
        {
            get { return _previewText; }
            set
            {
                // Arrays compare by reference here, so a freshly built preview with identical
                // contents still notifies.
                if (value == _previewText) return;
                _previewText = value;
                SendPropertyChanged("PreviewText");
            }
        }

        public override void OnActivate(WizardData wizardData)
        {
            base.OnActivate(wizardData);
            WizardData.NextPageIndex = -1;
            // Builds the preview only after base.OnActivate has run, so the current WizardData is
            // the one it reads.
            UpdatePreviewText();
        }

        public override void SaveEntries()
        {
            var data = WizardData as TextImportWizardData;
            // Without shared wizard data there is nowhere to save, so nothing is written.
            if (data == null) return;
            data.UseSpaceDelimiter = UseSpaceDelimiter;
            data.UseTabDelimiter = UseTabDelimiter;
            data.UseCommaDelimiter = UseCommaDelimiter;
            data.UseSemicolonDelimiter = UseSemicolonDelimiter;
            data.UseCustomDelimiter = UseCustomDelimiter;
            data.CustomDelimiter = CustomDelimiter;
            data.ConsecutiveDelimitersAsOne = ConsecutiveDelimitersAsOne;
        }

        public override void UpdateValidity()
        {
            // Valid for a null, empty or single-character custom delimiter: ";" passes, "::"
            // fails. The check ignores UseCustomDelimiter, so a two-character string blocks the
            // page even when the custom delimiter is off.
            Valid = CustomDelimiter == null || CustomDelimiter.Length < 2;
        }

        private void UpdatePreviewText()
        {
            var data = WizardData as TextImportWizardData;
            if (data == null) return;
            // Uses Delimiters mode with every delimiter option from this page; the 8 fills the
            // slot where the fixed-width page passes its TabSpacing.
            PreviewText = TextImportWizard.GetPreviewText(_lines, _maxCols, TextImportWizardData.Page.Delimiters, data.StartAtRow, data.StopAtFirstBlankLine, data.UseCommentC, data.UseCommentAsterisk, data.UseCommentDollar, data.UseCommentForwardSlashes, data.UseCommentCustom, data.CustomCommentString, data.AllowWhiteSpaceBeforeComment, data.RespectDoubleQuotes, data.RespectSingleQuotes, data.StripQuotes, UseSpaceDelimiter, UseTabDelimiter, UseCommaDelimiter, UseSemicolonDelimiter, UseCustomDelimiter, CustomDelimiter, ConsecutiveDelimitersAsOne, 8, 14);
        }
    }
}
