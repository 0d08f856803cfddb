/*
 * Holds the settings for the fixed-width page of the text import wizard, where the only choice is
 * tab spacing, which starts at 8. Changing TabSpacing notifies and rebuilds PreviewText, and
 * OnActivate builds the first preview. SaveEntries writes TabSpacing into the shared
 * TextImportWizardData. If WizardData is not that type, preview and save do nothing.
 */
using System;
using System.Collections.Generic;
namespace BRANELOR.Cyrarex.Util
{
    internal class TextImportWizardPage2 : WizardPage
    {
        private IEnumerable<String> _lines;
        private Int32 _maxCols;
        private Int32 _tabSpacing;
        private String[][] _previewText;

        public TextImportWizardPage2(IEnumerable<String> lines, Int32 maxCols)
        {
            _lines = lines;
            _maxCols = maxCols;
            _tabSpacing = 8;
        }

        public Int32 TabSpacing
        {
            get { return _tabSpacing; }
            set
            {
                // There is no range check, so zero or negative spacing goes straight into the
                // preview call.
                if (value == _tabSpacing) return;
                _tabSpacing = value;
                SendPropertyChanged("TabSpacing");
                UpdatePreviewText();
            }
        }

        public String[][] PreviewText
        {
            get { return _previewText; }
            set
            {
                if (value == _previewText) return;
                _previewText = value;
                SendPropertyChanged("PreviewText");
            }
        }

        public override void OnActivate(WizardData wizardData)
        {
            base.OnActivate(wizardData);
            WizardData.NextPageIndex = -1;
            UpdatePreviewText();
        }

        public override void SaveEntries()
        {
            var data = WizardData as TextImportWizardData;
            if (data == null) return;
            data.TabSpacing = TabSpacing;
        }

        private void UpdatePreviewText()
        {
            var data = WizardData as TextImportWizardData;
            if (data == null) return;
            // Uses FixedWidth mode, so every delimiter flag is false and the custom delimiter is
            // null. Earlier settings still come from the shared data.
            PreviewText = TextImportWizard.GetPreviewText(_lines, _maxCols, TextImportWizardData.Page.FixedWidth, data.StartAtRow, data.StopAtFirstBlankLine, data.UseCommentC, data.UseCommentAsterisk, data.UseCommentDollar, data.UseCommentForwardSlashes, data.UseCommentCustom, data.CustomCommentString, data.AllowWhiteSpaceBeforeComment, data.RespectDoubleQuotes, data.RespectSingleQuotes, data.StripQuotes, false, false, false, false, false, null, false, TabSpacing, 14);
        }
    }
}
