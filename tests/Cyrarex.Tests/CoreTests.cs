/*
 * Runs the keyword-file core from start to finish. It loads the template rules, parses text into a
 * KeywordFileStorage, then checks that storage, writes it back to text, queries it and scans it
 * for dependencies. Most tests go through Parse on the Sample text or a short inline file. Tests
 * that need includes first write real files with Write into a per-instance temporary folder and
 * then parse from disk. Values reads one entry from every matched line of a keyword, so the
 * expected arrays follow line order. xUnit builds a new instance for each test, so every test gets
 * a fresh folder that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;
using BRANELOR.Cyrarex.Units;
using Xunit;

namespace Cyrarex.Tests
{
    /// <summary>
    /// 008 Core, keyword files: the template rules, parsing, checks, writing back, queries and the
    /// dependency scan, with the template data embedded in BRANELOR.Cyrarex.Core. One collection with
    /// MenuTests: the templates are static and loaded once, not by two tests at the same time.
    /// </summary>
    [Collection("Keyword templates")]
    public class CoreTests : IDisposable
    {
        private const string Sample =
            "C Sample keyword file\n" +
            "$Input\n" +
            "*TITLE\n" +
            " Mooring line check\n" +
            "*PARAMETERS\n" +
            " Depth, 120\n" +
            " Half, =[Depth/2]\n" +
            "*RESTART\n" +
            " FILE=previous.keyxm\n" +
            "$GEOMETRY\n" +
            "*LINE\n" +
            "C  name, length, diameter\n" +
            " L1, 100, DIA=0.5\n" +
            " L2, 250mm\n" +
            " L3, =[Depth*2]\n" +
            "*BUOY\n" +
            " L1, 10 20 30\n" +
            "$STATIC\n" +
            "*ITERATIONS\n" +
            " 50";

        /// <summary>
        /// A unique folder per test instance, so the included files and restart names of one test
        /// are never seen by another.
        /// </summary>
        private readonly string _dir;

        public CoreTests()
        {
            // The "N" format gives the GUID as 32 hex digits without hyphens, which keeps the
            // folder name plain.
            _dir = Path.Combine(Path.GetTempPath(), "CoreTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes every file that Write put in the folder.
            Directory.Delete(_dir, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            // Files on disk get the platform's line endings, as real files do; tests that compare
            // written-back text turn "\r\n" into "\n" again.
            File.WriteAllText(path, text.Replace("\n", Environment.NewLine));
            return path;
        }

        /// <summary>
        /// Internal and static so other test classes in the assembly can use it. The rules are
        /// loaded before parsing because the parser matches lines against them.
        /// </summary>
        internal static KeywordFileStorage Parse(string text)
        {
            KeywordTemplateInfo.LoadRules();
            // Splitting on '\n' alone suits Sample, which has no '\r'; each line becomes a (text,
            // false) pair, the form the parser's text input takes.
            var content = text.Split('\n').Select(l => new Tuple<string, bool>(l, false)).ToList();
            // With the metric system a value such as 250mm is stored in metres, which gives the
            // 0.25 expected below.
            return KeywordParser.KeywordFileStorageFromText(content, UnitSystem.Metric);
        }

        /// <summary>
        /// Lines on which the entry cannot be read are skipped, so the list can be shorter than the
        /// keyword's line count.
        /// </summary>
        private static List<string> Values(KeywordFileStorage file, string keyword, string section, string entry)
        {
            var values = new List<string>();
            foreach (KeywordLineStorage line in file.FindFirstKeywordStorage(keyword, section).GetMatchedLineList())
            {
                string value;
                if (line.GetEntryEvaluatedValue(entry, out value))
                    values.Add(value);
            }
            return values;
        }

        // Job 1: the template rules load from the embedded data and pass their own validation.
        [Fact]
        public void TemplatesLoadAndValidate()
        {
            // LoadRules reports success as true.
            Assert.True(KeywordTemplateInfo.LoadRules());
            // With ordinal order '*' sorts first and upper-case letters sort before lower-case
            // ones, so "INTERNAL_FLUID_PROPERTY" comes before "Input" because 'N' (78) is less
            // than 'n' (110).
            Assert.Equal(new[] { "*ENDLINE_DEF", "DYNAMIC", "ENVIRONMENT", "GEOMETRY", "HYDRO_PROPERTY", "INTERNAL_FLUID_PROPERTY", "Input", "MESH", "NODE", "PART", "Restraints&Loads", "STATIC", "USERDEF_PROFILE" },
                KeywordTemplateInfo.KnownSectionNames.OrderBy(n => n, StringComparer.Ordinal));

            var messages = new List<string>();
            // Joining the messages makes the whole list the failure text, so any broken rule shows
            // up in the test output.
            Assert.True(KeywordTemplateInfo.ValidateRules(messages), string.Join("\n", messages));
            // The closing line is added to the messages even when no rule fails.
            Assert.Contains("<<<<DONE - No Rule Violations>>>>", messages);

            // Section names are matched without their '$'; unknown sections have no rules.
            Assert.NotNull(KeywordTemplateInfo.KeywordTemplates.FindKeywordFileSectionSyntax("$GEOMETRY"));
            // The generation rules are found by the bare section name, while the syntax look-up
            // above also accepts the '$' form.
            Assert.NotNull(KeywordTemplateInfo.KeywordTemplates.FindGenerationRules("GEOMETRY"));
            Assert.Null(KeywordTemplateInfo.KeywordTemplates.FindKeywordFileSectionSyntax("$NOSUCHSECTION"));
            Assert.Equal(new[] { "BUOY", "LINE", "SETS" }, KeywordTemplate_Keywords("GEOMETRY"));
        }

        private static IEnumerable<string> KeywordTemplate_Keywords(string section)
        {
            return KeywordTemplateInfo.GetKnownKeywordsForSection(section).OrderBy(n => n, StringComparer.Ordinal);
        }

        // A keyword's entry look-up, asked again with the same list, gives the entry's path again.
        [Fact]
        public void FindSyntaxEntryGivesThePathAgainInAReusedList()
        {
            // A hand-built syntax tree with one keyword, one line and one entry, independent of
            // the loaded templates.
            var line = new KeywordLineSyntax { KeywordEntrySyntax = new[] { new KeywordEntrySyntax { Name = "Name" } } };
            var keyword = new KeywordSyntax { Name = "LINE", KeywordLineSyntax = new[] { line } };
            var path = new List<KeywordSyntaxBase>();

            // The path gets the containers of the entry (the keyword and the line) but not the
            // entry itself.
            Assert.True(keyword.FindSyntaxEntry("Name", path));
            Assert.True(keyword.FindSyntaxEntry("Name", path));
            // After two calls the path still holds just these two items, so a second look-up into
            // the same list does not append to the first one's path.
            Assert.Equal(new KeywordSyntaxBase[] { keyword, line }, path);
        }

        // Job 2: a file with an include, parameters, "=[...]" expressions and a unit.
        [Fact]
        public void ParseFileWithIncludeParametersExpressionsAndUnits()
        {
            // The included line uses a parameter of the main file: Half + 1 = 60 + 1 = 61.
            Write("lines.inc", " L4, =[Half+1]");
            // The #include is placed straight after L3, so the included line falls under the same
            // *LINE keyword and follows L3.
            string file = Write("model.keyxm", Sample.Replace(" L3, =[Depth*2]\n", " L3, =[Depth*2]\n#include lines.inc\n"));
            var included = new HashSet<string>();

            // With the set passed in, the parser adds the full path of each included file to it.
            KeywordFileStorage storage = KeywordParser.KeywordFileStorageFromFile(file, true, included);

            Assert.NotNull(storage);
            // The include's relative name is resolved against the folder of the file that includes
            // it.
            Assert.Equal(Path.Combine(_dir, "lines.inc"), included.Single());
            Assert.Equal("120", storage.EvaluatedParameters["Depth"].StringValue);
            Assert.Equal("60", storage.EvaluatedParameters["Half"].StringValue);
            // 250mm is 0.25 m; the expressions use the parameters; L4 comes from the included file.
            Assert.Equal(new[] { "100", "0.25", "240", "61" }, Values(storage, "LINE", "GEOMETRY", "Length"));
            Assert.Equal(new[] { "L1", "L2", "L3", "L4" }, Values(storage, "LINE", "GEOMETRY", "Name"));
            // Only lines read from an included file carry IsExternal, so the original text " L4,
            // =[Half+1]" identifies the line from lines.inc.
            Assert.True(storage.GetLineList().Single(l => l.OriginalLine == " L4, =[Half+1]").IsExternal);
        }

        [Fact]
        public void ParseGivesEachListItemItsOwnEntryAndKeepsUnknownSectionsGeneric()
        {
            // An extra section with no template is appended after Sample.
            KeywordFileStorage storage = Parse(Sample + "\n$OTHER\n*ANYTHING\n 1, 2");

            KeywordLineStorage buoy = storage.FindFirstKeywordStorage("BUOY", "GEOMETRY").GetMatchedLineList().Single();
            // The space-separated "10 20 30" is split into one entry per number after the name.
            Assert.Equal(new[] { "L1", "10", "20", "30" }, buoy.Content.Select(e => e.Value));
            // Each of the three list items carries the same entry syntax, Positions.
            Assert.Equal(3, buoy.Content.Count(e => e.EntrySyntax.Name == "Positions"));

            // A section with no template is read line by line, without entries.
            KeywordStorage anything = storage.FindFirstKeywordStorage("ANYTHING", "OTHER");
            // A keyword in an unknown section is still stored and can be found by name, even
            // though no lines are matched to it.
            Assert.NotNull(anything);
            Assert.Empty(anything.GetMatchedLineList());
        }

        // Job 3a: the licence check stays in force: with no licence every section is reported.
        [Fact]
        public void LicenceCheckReportsEachSectionWhoseModuleIsNotLicensed()
        {
            // The licence check gives one warning per section header, at that header's 1-based
            // line.
            List<Issue> issues = Parse(Sample).ValidateLicense();

            Assert.Equal(new[] { "Section $Input@2", "Section $GEOMETRY@10", "Section $STATIC@18" },
                issues.Select(i => i.Description + "@" + i.Line));
            Assert.All(issues, i => Assert.Equal(IssueLevels.Warning, i.Level));
        }

        // Job 3b: the syntax check, with the line of each issue.
        [Fact]
        public void SyntaxCheckOfACleanFileFindsOnlyTheMissingRestartFile()
        {
            // Relative file names are looked up under _dir, which does not hold previous.keyxm, so
            // the RESTART file is the only issue.
            List<Issue> issues = Parse(Sample).ValidateSyntax(_dir);

            Issue missing = Assert.Single(issues);
            Assert.Equal(9, missing.Line);
            Assert.StartsWith("Unable to find the specified file", missing.Description);
        }

        [Fact]
        public void SyntaxCheckReportsBadLinesUnknownKeywordsFailedConstraintsAndBadExpressions()
        {
            string text =
                "$Input\n*PARAMETERS\n Depth, 120\n" +
                "$GEOMETRY\n*LINE\n L1, 100\n L5, -3\n L6, =[Nope*2]\n L7, 2000\n L8, abc def ghi\n L9, 100N\n L10,\n" +
                "*NOTAKEYWORD\n";
            List<Issue> issues = Parse(text).ValidateSyntax(_dir);
            var byLine = issues.Where(i => i.Line != 12).ToDictionary(i => i.Line);

            Assert.Equal(IssueLevels.Error, byLine[7].Level);          // failed constraint
            Assert.Contains("a number greater than 0", byLine[7].Description);
            Assert.Equal(IssueLevels.Error, byLine[8].Level);          // bad expression
            Assert.Contains("Nope", byLine[8].Description);
            Assert.Equal("A line longer than 1000 m is unusual.", byLine[9].Description); // InvalidWhen rule
            Assert.Equal(IssueLevels.Warning, byLine[9].Level);
            Assert.Equal("Parse error, line or part of the line is not recognized.", byLine[10].Description); // malformed line
            Assert.Equal(IssueLevels.Error, byLine[11].Level);         // unit of another dimension
            Assert.Equal("Cannot convert '100N' to Dimension Type 'Length'", byLine[11].Description);
            // a blank required entry: the line's check and the entry's constraint
            Assert.Equal(new[] { "Some required entries on this line are blank.", "Required constraint Length wasn't filled in." },
                issues.Where(i => i.Line == 12).Select(i => i.Description));
            Assert.Contains("*LINE", byLine[13].Description);          // unknown keyword
            // The valid line L1, 100 gets no issue at all.
            Assert.False(byLine.ContainsKey(6));
        }

        [Fact]
        public void SyntaxCheckReportsMutuallyExclusiveSections()
        {
            // The file holds a $STATIC and a $DYNAMIC section together.
            List<Issue> issues = Parse("$STATIC\n*ITERATIONS\n 50\n$DYNAMIC\n*TIME\n 10, 0.1").ValidateSyntax(_dir);

            Issue issue = Assert.Single(issues);
            Assert.Equal(IssueLevels.Error, issue.Level);
            Assert.Contains("mutually exclusive", issue.Description);
        }

        [Fact]
        public void SyntaxCheckReportsMissingRequiredAndRepeatedKeywords()
        {
            // $GEOMETRY has no *LINE, and *ITERATIONS appears twice in $STATIC.
            List<Issue> issues = Parse("$GEOMETRY\n*BUOY\n L1, 10\n$STATIC\n*ITERATIONS\n 50\n*ITERATIONS\n 40").ValidateSyntax(_dir);

            Assert.Contains(issues, i => i.Line == 1 && i.Level == IssueLevels.Error && i.Description == "Missing required keyword $*LINE in $*GEOMETRY.");
            Assert.Contains(issues, i => i.Line == 7 && i.Level == IssueLevels.Error && i.Description == "Duplicate instances of $*ITERATIONS in $*STATIC");
        }

        [Fact]
        public void DuplicateDefinitionOfAUniqueValueIsAnError()
        {
            List<Issue> issues = Parse("$GEOMETRY\n*LINE\n L1, 100\n L1, 200").ValidateSyntax(_dir);

            Assert.Contains(issues, i => i.Level == IssueLevels.Error && i.Line == 4);
        }

        // Job 4: text -> storage -> text keeps comments and layout, and shows an edited value.
        [Fact]
        public void WriteBackRoundTripsAndShowsEditedValues()
        {
            KeywordFileStorage storage = Parse(Sample);
            // Unedited storage writes back exactly as the input, comments and layout included.
            Assert.Equal(Sample, KeywordToTextConverter.ConvertToText(storage, true).Replace("\r\n", "\n"));

            KeywordLineStorage l1 = storage.FindFirstKeywordStorage("LINE", "GEOMETRY").GetMatchedLineList()[0];
            // Changing the stored value rewrites only that token; the rest of the line, " DIA=0.5"
            // and its spacing, is kept.
            l1.Content.Single(e => e.EntrySyntax.Name == "Length").Value = "150";

            Assert.Equal(Sample.Replace(" L1, 100, DIA=0.5", " L1, 150, DIA=0.5"),
                KeywordToTextConverter.ConvertToText(storage, true).Replace("\r\n", "\n"));
        }

        [Fact]
        public void WriteBackLeavesOutIncludedLinesUnlessAsked()
        {
            Write("lines.inc", " L4, 40");
            string text = "$GEOMETRY\n*LINE\n L1, 100\n#include lines.inc";
            // The file is parsed with the default arguments, which still read the include.
            KeywordFileStorage storage = KeywordParser.KeywordFileStorageFromFile(Write("m.keyxm", text));

            // With false the #include line is written but the included lines are not; with true
            // they follow the directive.
            Assert.Equal(text, KeywordToTextConverter.ConvertToText(storage, false).Replace("\r\n", "\n"));
            Assert.Equal(text + "\n L4, 40", KeywordToTextConverter.ConvertToText(storage, true).Replace("\r\n", "\n"));
        }

        // Job 5: queries as RKSolver and the data models make them.
        [Fact]
        public void QueriesFindKeywordsLinesAndTypedValues()
        {
            KeywordFileStorage storage = Parse(Sample);
            KeywordStorage line = storage.FindFirstKeywordStorage("LINE", "GEOMETRY");
            KeywordLineStorage l1 = line.GetMatchedLineList()[0];

            // The typed getters return false when the entry is absent, as the NoSuchEntry call
            // shows.
            string name; int count; float diameter;
            Assert.True(l1.GetString("Name", out name));
            Assert.Equal("L1", name);
            // Diameter is read from the named form DIA=0.5 on L1.
            Assert.True(l1.GetFloat("Diameter", out diameter));
            Assert.Equal(0.5f, diameter);
            // A keyword without a name column, such as *ITERATIONS, is queried on the keyword
            // storage itself.
            Assert.True(storage.FindFirstKeywordStorage("ITERATIONS", "STATIC").GetInt("Count", out count));
            Assert.Equal(50, count);
            Assert.False(l1.GetFloat("NoSuchEntry", out diameter));
            Assert.True(l1.ContainsEntry("Diameter"));
            // L2 gives only a name and a length, so it has no Diameter entry.
            Assert.False(line.GetMatchedLineList()[1].ContainsEntry("Diameter"));
            Assert.Null(storage.FindFirstKeywordStorage("NOSUCH", "GEOMETRY"));
            // Without a matching section the first section holding the keyword is used.
            Assert.Same(line, storage.FindFirstKeywordStorage("LINE", "NOSUCHSECTION"));
        }

        [Fact]
        public void ListParametersResolveToNumberedOrLabelledItems()
        {
            // A list parameter is text between slashes, with surrounding whitespace allowed; a
            // lone "/" does not count.
            Assert.True(KeywordFileStorage.IsListParameter(" /1, 2/ "));
            Assert.False(KeywordFileStorage.IsListParameter("/"));
            // Each item becomes a parameter named P_ plus its label or its number, with the value
            // in Item3; unlabelled items are numbered among themselves, so the 2 after "#a: 1" is
            // P_1.
            Assert.Equal(new[] { "P_#a=1", "P_1=2" },
                KeywordFileStorage.ResolveListParameter("P", "/#a: 1, 2/").Select(t => t.Item1 + "=" + t.Item3));
        }

        [Fact]
        public void ListParameterKeepsAnUnlabelledItemBeforeALabelledOne()
        {
            // Here the unlabelled 1 comes first and is P_1, while the labelled 2 keeps its label.
            Assert.Equal(new[] { "P_1=1", "P_#b=2" },
                KeywordFileStorage.ResolveListParameter("P", "/1, #b: 2/").Select(t => t.Item1 + "=" + t.Item3));
        }

        [Fact]
        public void SplittingTheSameTextWithOtherOptionsSplitsItAnew()
        {
            // The same text split twice with the other flag gives a different result, so a split
            // made for one option is not handed back for the other.
            Assert.Equal(new[] { "7.25", "8.5" }, DataLineParser.UseParserToSplitSimpleList("7.25 8.5", false));
            Assert.Equal(new[] { "7.25 8.5" }, DataLineParser.UseParserToSplitSimpleList("7.25 8.5", true));
        }

        [Fact]
        public void EvaluationSplitsValueAndUnitAndEvaluatesExpressions()
        {
            // An empty, case-insensitive parameter table: none of these values refer to a
            // parameter.
            var parameters = new Dictionary<string, BRANELOR.Cyrarex.MathsParser.EqValue>(StringComparer.OrdinalIgnoreCase);
            bool valid = false, evaluated, equation = false; string error = null;
            // Each call overwrites valid, evaluated, error and equation, so every assertion reads
            // the flags of the call just before it.
            string Evaluate(string value, KeywordEntrySyntaxDimension dimension) =>
                StorageConstraintHelper.EvaluateCommon(value, parameters, UnitSystem.Metric, dimension, out valid, out evaluated, out error, out equation);

            // Metric values are stored in base units: 5 mm gives 0.005 m and 12.5 kN gives 12500
            // N.
            Assert.Equal("0.005", Evaluate("5 mm", KeywordEntrySyntaxDimension.Length));
            Assert.True(valid);
            Assert.Equal("12500", Evaluate("12.5 kN", KeywordEntrySyntaxDimension.Force));
            Assert.Equal("6", Evaluate("=[2*3]", KeywordEntrySyntaxDimension.None));
            Assert.True(equation);
            // The expression is evaluated first and its unit applied after: 2*3 = 6 mm gives 0.006
            // m.
            Assert.Equal("0.006", Evaluate("=[2*3] mm", KeywordEntrySyntaxDimension.Length));

            // An incomplete expression sets valid to false and fills the error text.
            Evaluate("=[2*]", KeywordEntrySyntaxDimension.None);
            Assert.False(valid);
            Assert.NotEmpty(error);
        }

        // The sections, keywords and entries the model description of 012 (FEMeshDef, LinesDefs,
        // ProfilesDef) reads: a file written with them checks clean, each keyword is found as
        // 012 asks for it (keyword, section) and each entry stands under the name 012 looks up.
        [Fact]
        public void SectionsTheModelDescriptionReadsCheckCleanAndGiveTheirEntriesByName()
        {
            // Each row holds a keyword, its section and the lines under it. AUXB holds two name
            // lines, each followed by a list line, and the keyword names "$NFL" and "*LINE_DEF"
            // keep their own leading characters.
            var read = new[]
            {
                new[] { "NODE", "NODE", " NODE=1, STEELX_Z=0, STEELY_X=10, STEELZ_YZERO=0" },
                new[] { "ELEM", "NODE", " E_START=1, E_END=4, ISKIP=1" },
                new[] { "AUXB", "NODE", " ORIGINAL=B1, ORIGINAL_NEW=B2\n 1 2\n ORIGINAL=B3, ORIGINAL_NEW=B4\n 3" },
                new[] { "GEOMETRIC", "PART", " RKSOLVER_FEMESH_RECT_GEOMSET_NAME=G1, LENGTH_1=5, WIDTH_1=2, THICKNESS=0.1" },
                new[] { "HYDRO_GENERAL", "MESH", " DEPTH=100, DENSITY=1025, GRAVITY=9.81" },
                new[] { "GUIDE_SURFACES", "MESH", " GAUGE_WAVE=1, X_MIN=0, X_MAX=1, ANGLE=30" },
                new[] { "CURRENTLOAD", "ENVIRONMENT", " MAX_CURRENT=2, WATER_DEPTH=100" },
                new[] { "HYDRO_SET", "HYDRO_PROPERTY", " DIACOEFFICIENT=0.5, LOADCOEF=1" },
                new[] { "INTERNAL_FLUID_SET", "INTERNAL_FLUID_PROPERTY", " SETNAME=S1, ID=0.2, DENSITY=800" },
                new[] { "$NFL", "Restraints&Loads", " NODL=2, ITDI=1, EF=100" },
                new[] { "BODY", "USERDEF_PROFILE", " BODY=1, FILESOURCE=FILENAME, FILENAME=body.prf" },
                new[] { "*LINE_DEF", "*ENDLINE_DEF", " DEFINE=L1, END_TYPE=FIXED, LEN=100, HEAD_END=PINNED, HEADX=0" },
            };
            // Grouping writes each section header once, in the order sections first appear. A
            // leading '*' is trimmed before one is added, so "*LINE_DEF" becomes "**LINE_DEF" only
            // once, not twice.
            string text = string.Join("\n", read.GroupBy(r => r[1]).Select(section =>
                "$" + section.Key + "\n" + string.Join("\n", section.Select(r => "*" + r[0].TrimStart('*') + "\n" + r[2]))));
            KeywordFileStorage file = Parse(text);

            // A file built only from these keywords and entries passes the syntax check with no
            // issues.
            Assert.Empty(file.ValidateSyntax(_dir));
            foreach (string[] r in read)
            {
                // NAME=value stands under NAME; a list (AUXB's ELEMENT) gives an entry per item
                var expected = r[2].Split('\n').Select(l => l.Contains("=") ? l.Split(',').Select(e => e.Trim().Split('=')[0]).ToList()
                                                                          : l.Trim().Split(' ').Select(e => "ELEMENT").ToList());
                var lines = file.FindFirstKeywordStorage(r[0], r[1]).GetMatchedLineList();
                Assert.Equal(expected, lines.Select(line => line.Content.Select(e => e.EntrySyntax.Name).ToList()));
            }
            // GEOMETRIC's LENGTH_1=5 also reads back by name through the evaluated-value path.
            Assert.Equal(new[] { "5" }, Values(file, "GEOMETRIC", "PART", "LENGTH_1"));
        }

        // Job 6: the dependency scan of a file and of a parsed document.
        [Fact]
        public void DependencyScanFindsIncludesAndRestartFiles()
        {
            // The include is appended to the end of Sample, under $STATIC.
            Write("lines.inc", " L4, 40");
            string file = Write("model.keyxm", Sample + "\n#include lines.inc");
            var includes = new HashSet<string>(); var restart = new HashSet<string>(); var inheritance = new HashSet<string>(); var references = new HashSet<string>();
            KeywordFileInfo info;

            KeywordTemplateInfo.LoadRules();
            // The rules must be loaded first. The scan fills each set with the paths it finds, and
            // with false it does not follow them any further.
            DependencyParser.ScanFile(file, false, includes, restart, inheritance, references, out info);

            Assert.Equal(Path.Combine(_dir, "lines.inc"), includes.Single());
            // Only the file name is compared, because the restart entry is stored as a resolved
            // path.
            Assert.Equal("previous.keyxm", Path.GetFileName(restart.Single()));
            Assert.Empty(inheritance);
            Assert.Empty(references);
            Assert.False(info.HasVariations);

            var docIncludes = new HashSet<string>(); var docRestart = new HashSet<string>();
            // Scanning an already parsed document finds the same restart file as the file scan.
            DependencyParser.ScanDocument(KeywordParser.KeywordFileStorageFromFile(file), file, docIncludes, docRestart, new HashSet<string>(), new HashSet<string>(), out info);
            Assert.Equal("previous.keyxm", Path.GetFileName(docRestart.Single()));
        }
    }
}
