/*
 * xUnit tests pinning down the behaviour of the Cyrarex utility helpers: nested access counting in
 * AccessMonitor, table interpolation, angle units, string and path helpers, config files saved to
 * disk and reloaded when changed, and text import splitting. xUnit creates a fresh class instance
 * per test, so each test gets its own temp directory from the constructor and loses it in Dispose.
 * The config reload test depends on timing, with a sleep before subscribing and a bounded wait for
 * the event. The global config test writes under the common application data folder and removes
 * its folder in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.IO;
using Xunit;

namespace Cyrarex.Tests
{
    public class UtilTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps fixed file names such as run.txt from clashing between
        /// tests or between runs.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "UtilTests-" + Guid.NewGuid().ToString("N"));

        public UtilTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Any failure during cleanup is swallowed so that teardown never replaces the test's
            // own outcome.
            try { Directory.Delete(_dir, true); } catch { }
        }

        // ---- AccessMonitor ----

        [Fact]
        public void AccessMonitor_NestedAccess_CallsFinishedCallbackOnceAtLevelZero()
        {
            var monitor = new AccessMonitor();
            int calls = 0;
            // The outer callback must fire only when the nesting level drops back to zero, not
            // when the inner access ends.
            using (monitor.StartAccess(() => calls++))
            {
                using (monitor.StartAccess())
                {
                    Assert.Equal(2, monitor.NestingLevel);
                }
                Assert.True(monitor.IsBusy);
                Assert.Equal(0, calls);
            }
            Assert.False(monitor.IsBusy);
            Assert.Equal(1, calls);

            // The callback was used up: a later access does not call it again.
            using (monitor.StartAccess()) { }
            Assert.Equal(1, calls);
        }

        [Fact]
        public void AccessMonitor_WithoutReentrance_RefusesSecondAccess()
        {
            // Passing false disables reentrance, so a second StartAccess while one is open throws;
            // once the first is disposed, a new access succeeds again.
            var monitor = new AccessMonitor(false);
            using (monitor.StartAccess())
            {
                Assert.Throws<InvalidOperationException>(() => monitor.StartAccess());
            }
            using (monitor.StartAccess()) { }
        }

        [Fact]
        public void AccessMonitor_CallbackWithParameterAfterPlainCallback_IsRefused()
        {
            var monitor = new AccessMonitor();
            object received = null;
            using (monitor.StartAccess(() => { }))
            {
                // A parameterised callback is refused while a plain callback is pending, and the
                // refused call must not raise the nesting level above 1.
                Assert.Throws<InvalidOperationException>(() => monitor.StartAccess(p => received = p, "x"));
                Assert.Equal(1, monitor.NestingLevel);
            }
            // After the earlier access has ended, the parameterised form is accepted and receives
            // "x" when its access closes.
            using (monitor.StartAccess(p => received = p, "x")) { }
            Assert.Equal("x", received);
        }

        // ---- Interpolation ----

        [Fact]
        public void Interpolate_LinearTable_InterpolatesAndExtendsEndSegments()
        {
            // Rows are (x, y) pairs. At 15 the segment (10,2)-(20,6) gives 2 + 5*4/10 = 4; at -5
            // the first segment's slope of 0.2 is extended to give -1; at 30 the last slope of 0.4
            // gives 6 + 10*0.4 = 10.
            var table = new double[,] { { 0, 0 }, { 10, 2 }, { 20, 6 } };
            Assert.Equal(4.0, Interpolator.Interpolate(table, 15), 10);
            Assert.Equal(-1.0, Interpolator.Interpolate(table, -5), 10);
            Assert.Equal(10.0, Interpolator.Interpolate(table, 30), 10);
        }

        [Fact]
        public void Interpolate_Cubic_FollowsCurveBetweenInnerPoints()
        {
            double[] xs = { 0, 1, 2, 3 };
            double[] ys = xs.Select(x => x * x).ToArray();
            // For y = x*x a cubic through the four samples reproduces the parabola, so 1.5 gives
            // 2.25 where a straight line would give 2.5; at 3.5 the last segment's slope of 5
            // gives 9 + 0.5*5 = 11.5.
            Assert.Equal(2.25, Interpolator.Interpolate(xs, ys, 1.5, linear: false), 10);
            // Outside the samples the cubic form falls back to the straight line.
            Assert.Equal(11.5, Interpolator.InterpolateCubic(xs, ys, 3.5), 10);
        }

        [Fact]
        public void Interpolate2D_IsBilinear()
        {
            // The centre of the unit square averages the four corner values, (1+2+3+4)/4 = 2.5. At
            // (0.5, 0) the result 1.5 averages only 1 and 2, so those two values lie on the y = 0
            // edge.
            Assert.Equal(2.5, Interpolator.Interpolate2D(0.5, 0.5, 0, 1, 0, 1, 1, 2, 3, 4), 10);
            Assert.Equal(1.5, Interpolator.Interpolate2D(0.5, 0, 0, 1, 0, 1, 1, 2, 3, 4), 10);
        }

        [Fact]
        public void Interpolate_UnsortedData_ThrowsUnlessSortingIsAsked()
        {
            var points = new List<Tuple<double, double>> { Tuple.Create(10.0, 2.0), Tuple.Create(0.0, 0.0), Tuple.Create(20.0, 6.0) };
            // By default the points are taken as sorted by x, and out-of-order input throws. With
            // assumeSorted false they are sorted first, and 5 falls between (0,0) and (10,2),
            // giving 1.
            Assert.Throws<InvalidOperationException>(() => Interpolator.Interpolate(points, 5));
            Assert.Equal(1.0, Interpolator.Interpolate(points, 5, assumeSorted: false), 10);
        }

        [Fact]
        public void Interpolate_InvalidSamples_AreDroppedAndEmptyDataGivesDefault()
        {
            double[] xs = { 0, double.NaN, 10 };
            double[] ys = { 0, 100, 10 };
            // The NaN sample and its y of 100 are dropped, leaving (0,0) and (10,10), so 5 maps to
            // 5.
            Assert.Equal(5.0, Interpolator.InterpolateLinear(xs, ys, 5), 10);
            // Empty input returns the caller's defaultReturn instead of throwing.
            Assert.Equal(-7.0, Interpolator.InterpolateLinear(new double[0], new double[0], 5, defaultReturn: -7));
            // The single-segment overload throws on a NaN endpoint rather than dropping it.
            Assert.Throws<InvalidOperationException>(() => Interpolator.Interpolate(1, 0, double.NaN, 0, 1));
        }

        // ---- Angles, strings, paths ----

        [Fact]
        public void AngleConversion_ConvertsBetweenUnits()
        {
            Assert.Equal(Math.PI, AngleConversion.DegreesToRadians(180), 12);
            // A full turn is 400 grads, so 180 degrees is 200 grads and pi radians.
            Assert.Equal(200.0, AngleConversion.DegreesToGrads(180), 12);
            Assert.Equal(90.0, AngleConversion.RadiansToDegrees(Math.PI / 2), 12);
            Assert.Equal(Math.PI, AngleConversion.GradsToRadians(200), 12);
        }

        [Fact]
        public void TrimmingStringComparer_IgnoresSurroundingCharactersAsKey()
        {
            // The comparer trims whitespace before comparing and ignores case, so the key " Mesh "
            // is found as "MESH".
            var names = new Dictionary<string, int>(TrimmingStringComparer.OrdinalIgnoreCase) { { " Mesh ", 1 } };
            Assert.True(names.ContainsKey("MESH"));
            // With '_' as the trim character and an ordinal comparison, the underscores are
            // ignored but case still matters.
            var underscore = new TrimmingStringComparer(StringComparison.Ordinal, '_');
            Assert.True(underscore.Equals("_a_", "a"));
            Assert.False(underscore.Equals("_a_", "A"));
        }

        [Fact]
        public void StringExtender_PluralAndSmartCharacters()
        {
            // The plural suffix is empty only for 1; 0 and 21 both get "s", so numbers that merely
            // end in 1 are not treated as singular.
            Assert.Equal("", 1.GetPluralS());
            Assert.Equal("s", StringExtender.GetPluralS(21));
            Assert.Equal("s", 0.GetPluralS());
            bool changed;
            // The curly single quotes U+2018 and U+2019 become ASCII apostrophes, and the out flag
            // reports that a change was made.
            Assert.Equal("'Hi'", "\u2018Hi\u2019".ReplaceSmartCharacters(out changed));
            Assert.True(changed);
            // This Contains overload is true when any of the given characters is present.
            Assert.True("a;b".Contains(',', ';'));
        }

        [Fact]
        public void CommonOperations_NormalizesAndRelatesPaths()
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            // A ".." that climbs past the start of the path is kept rather than dropped, so
            // a/../../b becomes ../b, written with the platform separator.
            Assert.Equal(".." + sep + "b", CommonOperations.NormalizePath("a/../../b"));
            Assert.Equal("a" + sep + "b", CommonOperations.NormalizePath("a/b/a/.."));
            string root = Path.Combine(_dir, "root", "sub");
            string file = Path.Combine(_dir, "root", "other", "f.txt");
            // With true the relative path may climb up with "..". With false, null comes back for
            // a file outside the root.
            Assert.Equal(Path.Combine("..", "other", "f.txt"), CommonOperations.GetRelativePath(file, root, true));
            Assert.Null(CommonOperations.GetRelativePath(file, root, false));
            // Surrounding quotes are removed, and the path is resolved against the folder of the
            // given file, so root/sub/../x.dat becomes root/x.dat.
            Assert.Equal(Path.Combine(_dir, "root", "x.dat"), CommonOperations.ResolveFileRelativeFilePath("\"../x.dat\"", Path.Combine(_dir, "root", "sub", "model.txt")));
            // The extension is appended inside the quotes when it differs. The check ignores case
            // and a leading dot, so model.DAT is left as it is.
            Assert.Equal("\"model.txt.dat\"", CommonOperations.EnsureExtension("\"model.txt\"", "dat"));
            Assert.Equal("model.DAT", CommonOperations.EnsureExtension("model.DAT", ".dat"));
        }

        [Fact]
        public void CommonOperations_WildcardsQuotesAndNextName()
        {
            // '|' separates alternatives, '*' matches any run of characters and '?' exactly one.
            // Matching ignores case and covers the whole name, which is why run12 and a.txt.bak
            // fail.
            var re = CommonOperations.WildcardToRegex("*.txt|run?");
            Assert.Matches(re, "a.TXT");
            Assert.Matches(re, "run1");
            Assert.DoesNotMatch(re, "run12");
            Assert.DoesNotMatch(re, "a.txt.bak");
            Assert.Matches(CommonOperations.WildcardToRegex("run"), "run");
            // Outer whitespace, the quotes and the whitespace just inside them are all removed,
            // and single quotes are handled the same way.
            Assert.Equal("a b", CommonOperations.StripQuotes("  \" a b \" "));
            Assert.Equal("a b", CommonOperations.StripQuotes("'a b'"));
            Assert.False(CommonOperations.IsValidPath("a\0b"));
            File.WriteAllText(Path.Combine(_dir, "run.txt"), "");
            File.WriteAllText(Path.Combine(_dir, "run(1).txt"), "");
            // Because run.txt and run(1).txt already exist, the next free name is run(2).txt.
            Assert.Equal("run(2).txt", CommonOperations.GetNextAvailableFileName(_dir, "run.txt"));
            var lines = new List<string> { "ab\tc" };
            // The tab pads to the next multiple of 4: "ab" ends at column 2, so two spaces are
            // inserted.
            CommonOperations.RemoveTabs(lines, 4);
            Assert.Equal("ab  c", lines[0]);
        }

        // ---- ConfigFile and CyrarexGlobalConfig ----

        [Fact]
        public void ConfigFile_WritesSettingReadBackByAnotherInstance()
        {
            string path = Path.Combine(_dir, "cfg", "app.config");
            // The folder "cfg" does not exist yet; the first write creates it together with the
            // file.
            var file = ConfigFile.AccessConfigFile(path);
            string changedKey = null;
            file.SettingChanged += (s, e) => changedKey = e.SettingKey;
            Assert.Null(file["Key"]);
            // Setting a value through the indexer raises SettingChanged right away with that key.
            file["Key"] = 42;
            Assert.Equal("Key", changedKey);
            Assert.True(File.Exists(path));

            var second = ConfigFile.AccessConfigFile(path);
            // Keys are case-sensitive, and a second instance reads the value back from the file as
            // the string "42".
            Assert.True(second.ContainsKey("Key"));
            Assert.False(second.ContainsKey("key"));
            Assert.Equal("42", second["Key"]);
            file.Dispose();
            second.Dispose();
        }

        [Fact]
        public void ConfigFile_ChangeOnDisk_ReloadsSettings()
        {
            string path = Path.Combine(_dir, "watched.config");
            var file = ConfigFile.AccessConfigFile(path);
            file["Key"] = "old";
            Thread.Sleep(600); // let the monitor report the file's own save first
            var reloaded = new ManualResetEventSlim();
            // The handler is attached only after the sleep, so the report of this instance's own
            // save cannot be mistaken for the outside change.
            file.SettingsReloaded += (s, e) => reloaded.Set();

            // Another instance (as another program would) writes the file.
            var other = ConfigFile.AccessConfigFile(path);
            other["Key"] = "new value";
            other.Dispose();

            // The reload arrives asynchronously, and the test allows up to ten seconds for it.
            Assert.True(reloaded.Wait(10000));
            Assert.Equal("new value", file["Key"]);
            file.Dispose();
        }

        [Fact]
        public void CyrarexGlobalConfig_StoresSettingsInItsFile()
        {
            // A unique company name keeps the test away from real settings, and its folder under
            // CommonApplicationData is removed in the finally block.
            string company = "CyrarexTests-" + Guid.NewGuid().ToString("N");
            string companyDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company);
            try
            {
                var config = new CyrarexGlobalConfig(company, "1.0");
                // A fresh file yields the defaults: debug logging off and a service restart delay
                // of 1000.
                Assert.False(config.IsEnabledDebugLogging);
                Assert.Equal(1000, config.ServiceRestartDelay);
                config.IsEnabledDebugLogging = true;
                config.IsEnabledRuntimePerformanceReporting = true;
                config.Dispose();

                // A new instance after Dispose shows the values were written to the file, not
                // merely held in memory.
                var again = new CyrarexGlobalConfig(company, "1.0");
                Assert.True(again.IsEnabledDebugLogging);
                Assert.True(again.IsEnabledRuntimePerformanceReporting);
                Assert.False(again.IsEnabledWCFDetectionBlock);
                Assert.StartsWith(companyDir, again.ServiceDatabaseRootDir);
                again.Dispose();
            }
            finally
            {
                try { Directory.Delete(companyDir, true); } catch { }
            }
        }

        // ---- Text import ----

        private static readonly string[] Sample =
        {
            "title line",
            "# comment",
            "1, \"a, b\" ,3",
            "  $ another comment",
            "4,,6",
            "",
            "7,8,9"
        };

        [Fact]
        public void TextTransform_Delimited_SkipsRowsAndCommentsAndRespectsQuotes()
        {
            var data = new TextImportWizardData
            {
                StartAtRow = 2,
                StopAtFirstBlankLine = true,
                UseCommentCustom = true,
                CustomCommentString = "#",
                UseCommentDollar = true,
                RespectDoubleQuotes = true,
                StripQuotes = true,
                UseCommaDelimiter = true,
            };
            // StartAtRow 2 skips the title line. The "#" line and the "$" line with leading blanks
            // count as comments, and the blank line ends the data. The quoted "a, b" stays one
            // column with its quotes and outer spaces removed, and ",," yields an empty field.
            string[][] rows = TextImportWizard.TextTransform(Sample, 3, data, 14);
            Assert.Equal(2, rows.Length);
            Assert.Equal(new[] { "1", "a, b", "3" }, rows[0]);
            Assert.Equal(new[] { "4", "", "6" }, rows[1]);
        }

        [Fact]
        public void TextTransform_DelimiterOptions_ChangeTheColumns()
        {
            var lines = new[] { "1,,2;3", "x 'y;z' w" };
            var asOne = TextImportWizard.TextTransform(lines, 3, TextImportWizardData.ColumnDelimiters.Delimited, 1, false,
                false, false, false, false, false, null, true, false, true, false,
                false, false, true, true, false, null, true, 8, 8);
            // With these options, consecutive delimiters merge, and comma and semicolon both
            // split.
            Assert.Equal(new[] { "1", "2", "3" }, asOne[0]);
            // The second line has no active delimiter, so it stays a single column padded with
            // empty strings up to the column count of 3.
            Assert.Equal(new[] { "x 'y;z' w", "", "" }, asOne[1]);

            // Line numbers are kept in front (form 1) and counted in the original file.
            var numbered = TextImportWizard.GetPreviewText(Sample, 1, TextImportWizardData.Page.Delimiters, 3, false,
                false, false, true, false, false, null, true, false, false, false,
                false, false, false, false, false, null, false, 8, 7);
            // Each preview row starts with a "Line N" label. The comment lines are left out, yet N
            // still counts positions in the original Sample.
            Assert.Equal("Line 3", numbered[0][0]);
            Assert.Equal("Line 5", numbered[1][0]);
        }

        [Fact]
        public void TextTransform_FixedWidth_FindsColumnsFromBlankPositions()
        {
            var lines = new[] { "ab  cd  e", "x\tyz 'f g'" };
            var rows = TextImportWizard.TextTransform(lines, 3, TextImportWizardData.ColumnDelimiters.FixedWidth, 1, false,
                false, false, false, false, false, null, true, false, true, true,
                false, false, false, false, false, null, false, 4, 8);
            // Columns start wherever every line is blank. The tab in the second line is expanded
            // first, as the spaced input to IdentifyColumnStarts shows, and the quoted 'f g' stays
            // whole despite its blank.
            Assert.Equal(new[] { "ab", "cd", "e" }, rows[0]);
            Assert.Equal(new[] { "x", "yz", "f g" }, rows[1]);
            Assert.Equal(new List<int> { 0, 4, 7 }, TextImportWizard.IdentifyColumnStarts(new List<string> { "ab  cd  e", "x   yz 'f g'" }, false, true));
        }

        [Fact]
        public void TextTransform_Delimited_ApostropheInsideDoubleQuotesKeepsTheLaterColumns()
        {
            var data = new TextImportWizardData
            {
                RespectDoubleQuotes = true,
                RespectSingleQuotes = true,
                StripQuotes = true,
                UseCommaDelimiter = true,
            };
            // An apostrophe inside a double-quoted field does not open a single-quoted span, so 3
            // and 4 remain separate columns.
            string[][] rows = TextImportWizard.TextTransform(new[] { "1,\"O'Neill\",3,4" }, 4, data, 14);
            Assert.Equal(new[] { "1", "O'Neill", "3", "4" }, rows[0]);
        }

        [Fact]
        public void TextTransform_FixedWidth_OneLeadingBlankKeepsTheFirstColumn()
        {
            var data = new TextImportWizardData { ColumnDelims = TextImportWizardData.ColumnDelimiters.FixedWidth };
            // A single leading blank on every line must not produce an empty first column.
            string[][] rows = TextImportWizard.TextTransform(new[] { " 1.5  2.5", " 3.0  4.0" }, 2, data, 14);
            Assert.Equal(new[] { "1.5", "2.5" }, rows[0]);
            Assert.Equal(new[] { "3.0", "4.0" }, rows[1]);
        }
    }
}
