/*
 * Turns raw text lines into a jagged array of string cells, either through a modal wizard or
 * directly from a set of options. ShowWizard lets three pages fill one shared TextImportWizardData
 * and then hands it to TextTransform. TextTransform runs up to four stages, each chosen by a bit
 * of forms: 2 trims to a start row, 4 drops comment lines, 8 splits each line into maxCols cells
 * by delimiters or fixed-width columns, and 1 prepends a "Line N" cell with the original row
 * number. GetPreviewText and the first wizard page call the long TextTransform overload directly,
 * so previews come from the same code as the final import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using BRANELOR.Cyrarex.Util.IO;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Contains methods to import text files into an array of arrays of strings by cell based on
    /// preferences on a wizard.
    /// </summary>
    public static class TextImportWizard
    {
        /// <summary>
        /// Shows wizard to chop text lines into strings.
        /// </summary>
        public static string[][] ShowWizard( string[] lines, int maxCols )
        {
            // Any exception raised while building or showing the wizard or transforming the text
            // is caught below and shown in a message box. The result is then null, the same as a
            // cancelled dialog.
            try
            {
                // Create the wizard data and see which pages are needed.
                var wizardData = new TextImportWizardData();
                // The order of this array fixes what the first page's NextPageIndex means: 1
                // selects the second entry and 2 the third.
                WizardPage[] pages = {
                    new TextImportWizardPage0( lines ),
                    new TextImportWizardPage1( lines, maxCols ),
                    new TextImportWizardPage2( lines, maxCols )
            };

                // The same wizardData instance is read after the dialog closes, so whatever the
                // pages save into it is what TextTransform imports.
                var dialog = new WizardDialog( wizardData, pages, "TextImportWizardXamlMap.xml" );
                dialog.Title = "Text Import Wizard";
                // Owner and icon are taken from the application's main window, so one must exist
                // when the wizard is shown.
                dialog.Owner = Application.Current.MainWindow;
                dialog.Icon = Application.Current.MainWindow.Icon;
                dialog.Width = 900;
                dialog.Height = 700;
                var result = dialog.ShowDialog();

                // ShowDialog returns a nullable bool, and only an explicit true imports. forms 14
                // is 2|4|8, so the start row, comment removal and column splitting all run, but no
                // "Line N" column is added.
                if( result == true )
                    return TextTransform( lines, maxCols, wizardData, 14 );
            }
            catch( Exception e )
            {
                MessageBox.Show( "An error occurred trying to import text data:\n" + e.Message
                                 + "\nCan you re-generate the data in another format, such as Excel or csv?  The editor accepts data in multiple text formats (such as csv), but is best at editing in XML format." );
            }
            return null;
        }

        /// <summary>
        /// Transforms all of the text based on the given wizard data.
        /// </summary>
        internal static string[][] TextTransform( IEnumerable<string> lines, int maxCols, TextImportWizardData data, int forms )
        {
            // Unpacks every wizard setting into the long overload; the column mode is ColumnDelims
            // as saved by the first page.
            return TextTransform( lines, maxCols, data.ColumnDelims,
                                  data.StartAtRow, data.StopAtFirstBlankLine, data.UseCommentC, data.UseCommentAsterisk, data.UseCommentDollar,
                                  data.UseCommentForwardSlashes, data.UseCommentCustom, data.CustomCommentString, data.AllowWhiteSpaceBeforeComment, data.RespectDoubleQuotes,
                                  data.RespectSingleQuotes, data.StripQuotes, data.UseSpaceDelimiter, data.UseTabDelimiter, data.UseCommaDelimiter, data.UseSemicolonDelimiter, data.UseCustomDelimiter,
                                  data.CustomDelimiter, data.ConsecutiveDelimitersAsOne, data.TabSpacing, forms );
        }

        /// <summary>
        /// The preview of a wizard page: the text transformed with the column mode of that page.
        /// </summary>
        internal static string[][] GetPreviewText( IEnumerable<string> lines, int maxCols, TextImportWizardData.Page page, int startAtRow, bool stopAtFirstBlank,
                                                   bool useCommentC, bool useCommentAsterisk, bool useCommentDollar, bool useCommentForwardSlashes, bool useCommentCustom,
                                                   string customComment, bool allowWhitespaceBeforeComment, bool respDblQuote, bool respSingleQuote, bool stripQuotes,
                                                   bool useSpaceDelim, bool useTabDelim, bool useCommaDelim, bool useSemicolonDelim, bool useCustomDelim,
                                                   string customDelim, bool conDelimAsOne, int tabSize, int forms )
        {
            // Only the fixed-width page previews with fixed-width columns; any other page previews
            // as delimited.
            var colDelims = page == TextImportWizardData.Page.FixedWidth
                                ? TextImportWizardData.ColumnDelimiters.FixedWidth
                                : TextImportWizardData.ColumnDelimiters.Delimited;
            return TextTransform( lines, maxCols, colDelims, startAtRow, stopAtFirstBlank, useCommentC, useCommentAsterisk, useCommentDollar,
                                  useCommentForwardSlashes, useCommentCustom, customComment, allowWhitespaceBeforeComment, respDblQuote, respSingleQuote,
                                  stripQuotes, useSpaceDelim, useTabDelim, useCommaDelim, useSemicolonDelim, useCustomDelim, customDelim, conDelimAsOne,
                                  tabSize, forms );
        }

        /// <summary>
        /// Import the text file into an array of arrays of strings based on the given parameters.
        /// </summary>
        internal static string[][] TextTransform( IEnumerable<string> lines, int maxCols, TextImportWizardData.ColumnDelimiters colDelims, int startAtRow, bool stopAtFirstBlank,
                                                  bool useCommentC, bool useCommentAsterisk, bool useCommentDollar, bool useCommentForwardSlashes, bool useCommentCustom,
                                                  string customComment, bool allowWhitespaceBeforeComment, bool respDblQuote, bool respSingleQuote, bool stripQuotes,
                                                  bool useSpaceDelim, bool useTabDelim, bool useCommaDelim, bool useSemicolonDelim, bool useCustomDelim,
                                                  string customDelim, bool conDelimAsOne, int tabSize, int forms )
        {
            // The input is copied into a list so the later stages can cut and replace it without
            // touching the caller's sequence.
            var lns = new List<string>( lines );

            // Keep track of the original row numbers before comments are removed and rows
            // are shifted during the delimiting.
            List<int> origRowNums = new List<int>();
            // origRowNums runs parallel to lns and holds 1-based line numbers. Every stage that
            // drops lines must drop the same entries here, because bit 1 reads both lists with the
            // same index.
            for( int i = 0; i < lns.Count; i++ )
                origRowNums.Add( i + 1 );

            string[][] ret = null;
            string[][] shaped = null;

            // Ignore lines before start line.
            if( ( forms & 2 ) == 2 && startAtRow > 0 && startAtRow <= lns.Count )
            {
                // startAtRow is 1-based and is applied only when it points inside the input;
                // otherwise every line is kept. With 10 lines and startAtRow 3, 8 lines remain.
                int numLinesToUse = lns.Count - ( startAtRow - 1 );

                if( stopAtFirstBlank )
                {
                    // Change number of lines to use if we're supposed to stop at the first blank.
                    Regex blankLine = new Regex( @"^\s*$" );
                    for( int i = startAtRow; i < lns.Count; i++ )
                    {
                        if( blankLine.IsMatch( lns[i] ) )
                        {
                            numLinesToUse = ( i + 1 ) - startAtRow;
                            break;
                        }
                    }
                }

                lns = lns.GetRange( startAtRow - 1, numLinesToUse );
                // Row numbers are cut with the same range so they stay aligned with the kept
                // lines.
                origRowNums = origRowNums.GetRange( startAtRow - 1, numLinesToUse );
            }

            // Remove comments first if there are any comments to remove.      
            if( ( forms & 4 ) == 4 )
                RemoveComments( ref lns, ref origRowNums, useCommentC, useCommentAsterisk, useCommentDollar, useCommentForwardSlashes, useCommentCustom, customComment, allowWhitespaceBeforeComment );

            // Second pass, take the trimmed lines and start changing them up.
            if( ( forms & 8 ) == 8 )
            {
                // Each row gets exactly maxCols cells, and both column routines write every one of
                // them, padding with empty strings.
                shaped = new string[lns.Count][];
                for( int i = 0; i < lns.Count; i++ )
                    shaped[i] = new string[maxCols];

                // A ColumnDelims value other than these two leaves every cell null.
                if( colDelims == TextImportWizardData.ColumnDelimiters.Delimited )
                {
                    DoDelimitedColumns(
                      lns, maxCols, respDblQuote, respSingleQuote, stripQuotes,
                      useSpaceDelim, useTabDelim, useCommaDelim, useSemicolonDelim, useCustomDelim,
                      customDelim, conDelimAsOne, shaped );
                }
                else if( colDelims == TextImportWizardData.ColumnDelimiters.FixedWidth )
                {
                    DoFixedWidthColumns( lns, maxCols, tabSize, respDblQuote, respSingleQuote, stripQuotes, shaped );
                }
            }
            else
            {
                // Without bit 8 each row is a single cell holding the whole line. Bit 1 below then
                // copies maxCols cells per row, so it needs maxCols of 1, which is what the first
                // page's preview passes.
                shaped = new string[lns.Count][];
                for( int i = 0; i < lns.Count; i++ )
                {
                    shaped[i] = new string[1];
                    shaped[i][0] = lns[i];
                }
            }

            // If we want to keep track of the row numbers, add another column to the data
            // with the row numbers.
            if( ( forms & 1 ) == 1 )
            {
                ret = new string[lns.Count()][];

                for( int i = 0; i < lns.Count; i++ )
                {
                    ret[i] = new string[maxCols + 1];
                    ret[i][0] = string.Format( "Line {0}", origRowNums[i] );
                    for( int j = 0; j < maxCols; j++ )
                        ret[i][j + 1] = shaped[i][j];
                }
            }
            else
                ret = shaped;

            return ret;
        }

        /// <summary>
        /// Removes comment lines from the given set of data based on the parameters.
        /// </summary>
        private static void RemoveComments( ref List<string> data, ref List<int> rowNums,
                                            bool useCommentC, bool useCommentAsterisk, bool useCommentDollar, bool useCommentForwardSlashes, bool useCommentCustom,
                                            string customComment, bool allowWhitespaceBeforeComment )
        {
            // If not using any comments then bail.
            if( !useCommentC && !useCommentAsterisk && !useCommentDollar && !useCommentForwardSlashes )
            {
                // A custom marker counts only when it contains a non-whitespace character. With
                // nothing selected, both lists are left unchanged.
                if( !useCommentCustom || String.IsNullOrWhiteSpace( customComment ) )
                    return;
            }

            var keptData = new List<string>();
            var keptRowNums = new List<int>();

            // Prepare the regular expression to check for comments.
            StringBuilder bld = new StringBuilder();
            // The pattern is anchored at the line start, so a marker makes a comment only when it
            // comes first, optionally after whitespace. With C and forward slash selected and
            // whitespace allowed, the pattern becomes ^\s*(C|/).
            bld.Append( '^' );

            if( allowWhitespaceBeforeComment )
                bld.Append( @"\s*" );

            bld.Append( '(' );

            // bar records whether an alternative has already been added, so that '|' goes only
            // between alternatives.
            bool bar = false;
            if( useCommentC )
            {
                bld.Append( 'C' );
                bar = true;
            }

            if( useCommentAsterisk )
            {
                if( bar ) bld.Append( '|' );
                bld.Append( @"\*" );
                bar = true;
            }

            if( useCommentDollar )
            {
                if( bar ) bld.Append( '|' );
                bld.Append( @"\$" );
                bar = true;
            }

            if( useCommentForwardSlashes )
            {
                if( bar ) bld.Append( '|' );
                bld.Append( '/' );
                bar = true;
            }

            if( useCommentCustom && !String.IsNullOrWhiteSpace( customComment ) )
            {
                if( bar ) bld.Append( '|' );
                // The custom marker is escaped so its characters match literally. It is the last
                // alternative, so bar needs no update.
                bld.Append( Regex.Escape( customComment ) );
            }

            bld.Append( ')' );
            // IgnoreCase lets the C marker also match a lowercase c, so any line starting with
            // either letter is removed; a custom marker matches in either case as well.
            Regex commentLine = new Regex( bld.ToString(), RegexOptions.IgnoreCase );

            for( int i = 0; i < data.Count(); i++ )
            {
                if( !commentLine.IsMatch( data[i] ) )
                {
                    keptData.Add( data[i] );
                    keptRowNums.Add( rowNums[i] );
                }
            }

            // The kept lists replace the caller's lists through ref, which keeps text and row
            // numbers aligned.
            data = keptData;
            rowNums = keptRowNums;
        }

        /// <summary>
        /// Imports a data set into an array of array based columns calculated by fixed width.
        /// </summary>
        private static void DoFixedWidthColumns(
            List<string> lines, int maxCols, int tabSize, bool respDblQuotes, bool respSingleQuotes, bool stripQuotes, string[][] ret )
        {
            // Convert tabs to spaces for determining the start of column 2
            CommonOperations.RemoveTabs( lines, tabSize );

            // Determine the columns based on the starting point of column 2
            List<int> colStarts = IdentifyColumnStarts( lines, respDblQuotes, respSingleQuotes );
            // Each cell runs from its column start to the next start, and the last detected column
            // takes the rest of the line. Starts past maxCols are never read, so text beyond
            // colStarts[maxCols] is left out. Columns beyond the detected ones get empty cells.
            for( int i = 0; i < lines.Count; i++ )
            {
                for( int j = 0; j < maxCols; j++ )
                {
                    if( j < colStarts.Count )
                    {
                        int substrStart = colStarts[j];
                        int substrEnd = ( j == ( colStarts.Count - 1 ) ) ? lines[i].Length : colStarts[j + 1];

                        // A line that ends before the column end gets whatever it has from the
                        // start. A line that ends before the start gets an empty cell.
                        if( substrStart < lines[i].Length && substrEnd < lines[i].Length )
                            ret[i][j] = lines[i].Substring( substrStart, substrEnd - substrStart );
                        else if( substrStart < lines[i].Length )
                            ret[i][j] = lines[i].Substring( substrStart, lines[i].Length - substrStart );
                        else
                            ret[i][j] = string.Empty;
                    }
                    else
                        ret[i][j] = string.Empty;

                    // Quote stripping trims only spaces and quote marks from both ends; otherwise
                    // all edge whitespace is trimmed.
                    if( stripQuotes )
                        ret[i][j] = ret[i][j].Trim( ' ', '\'', '\"' );
                    else
                        ret[i][j] = ret[i][j].Trim();
                }
            }
        }

        /// <summary>
        /// Imports a set of text into an array of arrays of strings by splitting them into columns by character delimiters.
        /// </summary>
        private static void DoDelimitedColumns(
            IEnumerable<string> lines, int maxCols, bool respDblQuotes, bool respSingleQuotes,
            bool stripQuotes, bool useSpaceDelim, bool useTabDelim, bool useCommaDelim,
            bool useSemicolonDelim, bool useCustomDelim, string customDelim, bool conDelimAsOne,
            string[][] ret )
        {
            // Create a list of delimiting characters.
            var delims = new List<char>();

            if( useSpaceDelim ) delims.Add( ' ' );
            if( useTabDelim ) delims.Add( '\t' );
            if( useCommaDelim ) delims.Add( ',' );
            // Custom delimiter text, added next, contributes each of its characters as a separate
            // delimiter, so ";|" splits on both characters.
            if( useSemicolonDelim ) delims.Add( ';' );

            // Add custom delimiters as well if set.
            if( useCustomDelim && !String.IsNullOrWhiteSpace( customDelim ) )
                delims.AddRange( customDelim.ToCharArray() );

            // Rows are reached by index through Count and ElementAt on the sequence. Row i fills
            // ret[i], which must already have maxCols cells.
            for( int i = 0; i < lines.Count(); i++ )
            {
                char[] chars = lines.ElementAt( i ).ToCharArray();
                StringBuilder bld = new StringBuilder();

                int col = 0;
                bool inDoubleQuotes = false;
                bool inSingleQuotes = false;

                for( int j = 0; j < chars.Length; j++ )
                {
                    // A double quote toggles the quoted state even inside single quotes, and it
                    // stays in the cell text. Delimiters inside either kind of quote are kept as
                    // text.
                    if( chars[j] == '\"' & respDblQuotes )
                    {
                        inDoubleQuotes = !inDoubleQuotes;
                        bld.Append( chars[j] );
                    }
                    else if( chars[j] == '\'' & respSingleQuotes & !inDoubleQuotes )
                    {
                        // A single quote toggles only outside double quotes, so an apostrophe
                        // inside double quotes stays literal.
                        inSingleQuotes = !inSingleQuotes;
                        bld.Append( chars[j] );
                    }
                    else
                    {
                        if( !inDoubleQuotes && !inSingleQuotes && delims.Contains( chars[j] ) )
                        {
                            // With conDelimAsOne, a delimiter that would close an empty cell is
                            // skipped, except for the first cell. "a,,b" then gives a and b rather
                            // than a, empty and b, while a leading comma still gives one empty
                            // first cell.
                            if( ( col != 0 && bld.Length < 1 ) & conDelimAsOne )
                                continue;

                            if( stripQuotes )
                                ret[i][col] = bld.ToString().Trim( ' ', '\t', '\"', '\'' );
                            else
                                ret[i][col] = bld.ToString().Trim();

                            bld.Clear();
                            col++;

                            // Once maxCols cells are filled, the rest of the line is dropped.
                            if( col == maxCols ) break;
                            else continue;
                        }

                        bld.Append( chars[j] );
                    }
                }

                // Text after the last delimiter becomes the next cell; a line that ends on a
                // delimiter adds none.
                if( bld.Length > 0 && col < maxCols )
                {
                    if( stripQuotes )
                        ret[i][col] = bld.ToString().Trim( ' ', '\t', '\"', '\'' );
                    else
                        ret[i][col] = bld.ToString().Trim();
                    col++;
                }

                // Unused cells are padded with empty strings so no cell is left null.
                for( ; col < maxCols; col++ )
                    ret[i][col] = string.Empty;
            }
        }

        /// <summary>
        /// Determines the starting points for the columns in a fixed-width data set.
        /// </summary>
        public static List<int> IdentifyColumnStarts(
            List<string> lines, bool respectDoubleQuotes, bool respectSingleQuotes )
        {
            // The widest line sets how many character positions are tested.
            int maxLength = 0;
            foreach( string s in lines )
            {
                if( s.Length > maxLength )
                    maxLength = s.Length;
            }

            // colStart[i] stays true only while every line long enough to reach position i has
            // unquoted whitespace there; shorter lines do not veto it.
            bool[] colStart = new bool[maxLength];
            for( int i = 0; i < maxLength; i++ )
                colStart[i] = true;

            foreach( string s in lines )
            {
                char[] arr = s.ToCharArray();
                bool inDoubleQuotes = false;
                bool inSingleQuotes = false;

                for( int i = 0; i < s.Length; i++ )
                {
                    // Quote states toggle before the test, so an opening quote and everything up
                    // to the closing one count as content.
                    if( respectDoubleQuotes && arr[i] == '\"' && !inSingleQuotes )
                        inDoubleQuotes = !inDoubleQuotes;

                    if( respectSingleQuotes && arr[i] == '\'' && !inDoubleQuotes )
                        inSingleQuotes = !inSingleQuotes;

                    if( colStart[i] )
                    {
                        if( inDoubleQuotes || inSingleQuotes || !char.IsWhiteSpace( arr[i] ) )
                            colStart[i] = false;
                    }
                }
            }

            List<int> colStarts = new List<int>();
            // Position 0 starts a column when any line has content there.
            if( maxLength > 0 && !colStart[0] )
                colStarts.Add( 0 );

            // A column starts right after each gap position that is followed by content. For the
            // lines "ab  cd" and "x   yz" the shared gaps are positions 2 and 3, which gives
            // starts 0 and 4.
            for( int i = 0; i < maxLength - 1; i++ )
                if( colStart[i] && !colStart[i + 1] )
                    colStarts.Add( i + 1 );

            // Empty input returns an empty list, which makes every fixed-width cell empty.
            return colStarts;
        }
    }
}
