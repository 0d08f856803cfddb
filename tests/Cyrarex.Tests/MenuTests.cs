using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;
using Xunit;

namespace Cyrarex.Tests
{
    /// <summary>
    /// 008 Core, menu side: keywords imported into menus and keywords generated from menus, through
    /// the menu definitions and mappings embedded in BRANELOR.Cyrarex.Core.
    /// </summary>
    [Collection("Keyword templates")]
    public class MenuTests
    {
        private const string Sample =
            "C Sample keyword file\n" +
            "$Input\n" +
            "*TITLE\n" +
            " Mooring line check\n" +
            "$GEOMETRY\n" +
            "*LINE\n" +
            "C  name, length, diameter\n" +
            " L1, 100, DIA=0.5\n" +
            " L2, 250\n" +
            "*BUOY\n" +
            " L1, 10 20 30\n" +
            "$STATIC\n" +
            "*ITERATIONS\n" +
            " 50";

        private static string Text(KeywordFileStorage file)
        {
            return KeywordToTextConverter.ConvertToText(file, false).Replace("\r\n", "\n").TrimEnd('\n');
        }

        private static MenuStorage Menu(GuiFileStorage gui, string section, string menu)
        {
            GuiFileSectionStorage s = gui.Content.First(e => e.Name == section);
            return s.Content.FirstOrDefault(m => m.MenuDefinition.Name == menu);
        }

        /// <summary>The rows of a menu, each as "slot=value" joined by ", " (empty slots left out).</summary>
        private static List<string> Rows(GuiFileStorage gui, string section, string menu)
        {
            MenuStorage m = Menu(gui, section, menu);
            var rows = new List<string>();
            if (m == null)
                return rows;
            foreach (MenuStorageRow row in m.Content)
            {
                var cells = new List<string>();
                for (int i = 0; i < row.Content.Count; i++)
                {
                    if (!string.IsNullOrEmpty(row.Content[i].Value))
                        cells.Add(m.MenuDefinition.SlotDefinition[i].Name + "=" + row.Content[i].Value);
                }
                rows.Add(string.Join(", ", cells));
            }
            return rows;
        }

        private static MenuStorageRowItem Cell(GuiFileStorage gui, string section, string menu, int row, string slot)
        {
            MenuStorage m = Menu(gui, section, menu);
            int index = Array.FindIndex(m.MenuDefinition.SlotDefinition, s => s.Name == slot);
            return m.Content[row].Content[index];
        }

        /// <summary>Generates the keywords of every menu of the section back into the storage.</summary>
        private static void Generate(GuiFileStorage gui, string section, KeywordFileStorage file)
        {
            GuiFileSectionStorage s = gui.Content.First(e => e.Name == section);
            KeywordParser.UpdateKeywordStorage(s.Content.ToList(), s, gui, file);
        }

        /// <summary>Parses the text and imports it into menus.</summary>
        private static GuiFileStorage Import(string text, out KeywordFileStorage file)
        {
            file = CoreTests.Parse(text);
            return KeywordParser.MenuFileStorageFromKeywordStorage(file);
        }

        /// <summary>Sets one cell, generates the section's keywords back into the file, and gives its text.</summary>
        private static string Edit(GuiFileStorage gui, KeywordFileStorage file, string section, string menu, int row, string slot, string value)
        {
            Cell(gui, section, menu, row, slot).Value = value;
            Generate(gui, section, file);
            return Text(file);
        }

        // Job 1: a parsed file imported into menus: each known section its menus, each keyword line a row.
        [Fact]
        public void ImportPutsKeywordValuesIntoMenus()
        {
            GuiFileStorage gui = Import(Sample, out _);

            Assert.Equal(new[] { "Input", "GEOMETRY", "STATIC" }, gui.Content.Select(s => s.Name));
            Assert.Equal(new[] { "Title=Mooring line check" }, Rows(gui, "Input", "Run"));
            Assert.Equal(new[] { "Name=L1, Length=100, Diameter=0.5", "Name=L2, Length=250" }, Rows(gui, "GEOMETRY", "Lines"));
            Assert.Equal(new[] { "Iterations=50" }, Rows(gui, "STATIC", "Static analysis"));
        }

        // Job 1: the menus of one section follow a keyword changed in the text.
        [Fact]
        public void UpdateMenuStorageOfOneSectionFollowsTheKeywords()
        {
            GuiFileStorage gui = Import(Sample, out KeywordFileStorage file);

            KeywordParser.UpdateKeywordStorage(Sample.Replace(" L2, 250", " L2, 300\n L3, 40"), file);
            KeywordFileSectionStorage geometry = file.FindFirstFileSectionStorage("GEOMETRY");
            KeywordParser.UpdateMenuStorage(geometry, gui, file.EvaluatedParameters);

            Assert.Equal(new[] { "Name=L1, Length=100, Diameter=0.5", "Name=L2, Length=300", "Name=L3, Length=40" }, Rows(gui, "GEOMETRY", "Lines"));
            Assert.Equal(new[] { "Iterations=50" }, Rows(gui, "STATIC", "Static analysis"));
        }

        // Job 1: the menus follow one changed keyword (the overload for a keyword of a section).
        [Fact]
        public void UpdateMenuStorageOfOneKeywordFollowsIt()
        {
            GuiFileStorage gui = Import(Sample, out KeywordFileStorage file);

            KeywordParser.UpdateKeywordStorage(Sample.Replace(" 50", " 70"), file);
            KeywordFileSectionStorage section = file.FindFirstFileSectionStorage("STATIC");
            KeywordParser.UpdateMenuStorage(file.FindFirstKeywordStorage("ITERATIONS", "STATIC"), section, file, gui);

            Assert.Equal(new[] { "Iterations=70" }, Rows(gui, "STATIC", "Static analysis"));
        }

        // Jobs 2 and 3: a menu value edited, the keywords generated and merged: the text shows the
        // edit, comments and the keywords no menu holds stay.
        [Fact]
        public void RoundTripShowsTheMenuEditAndNothingElse()
        {
            GuiFileStorage gui = Import(Sample, out KeywordFileStorage file);

            Assert.Equal(Sample.Replace(" L2, 250", " L2, 275"), Edit(gui, file, "GEOMETRY", "Lines", 1, "Length", "275"));
        }

        // Job 2: the overload for one menu section: the edited value reaches its keyword, the other
        // keywords stay.
        [Fact]
        public void GenerateFromOneMenuSection()
        {
            GuiFileStorage gui = Import(Sample, out KeywordFileStorage file);

            Cell(gui, "STATIC", "Static analysis", 0, "Iterations").Value = "80";
            KeywordParser.UpdateKeywordStorage(gui.Content.First(s => s.Name == "STATIC"), file);

            Assert.Contains("*ITERATIONS\n 80", Text(file));
            Assert.Contains("*BUOY\n L1, 10 20 30", Text(file));
        }

        // Job 4: the storage's content replaced from edited text.
        [Fact]
        public void UpdateKeywordStorageFromTextReplacesTheContent()
        {
            KeywordFileStorage file = CoreTests.Parse(Sample);

            KeywordParser.UpdateKeywordStorage(Sample.Replace("*ITERATIONS\n 50", "*ITERATIONS\n 60"), file);

            Assert.Equal(Sample.Replace(" 50", " 60"), Text(file));
            string count;
            Assert.True(file.FindFirstKeywordStorage("ITERATIONS", "STATIC").GetMatchedLineList()[0].GetEntryValue("Count", out count));
            Assert.Equal("60", count);
        }

        // Job 5: the menu file saved as XML and read back holds the same sections, menus, rows and
        // values, and generates the keywords as the menus it was saved from.
        [Fact]
        public void MenuFileSavesAndLoads()
        {
            GuiFileStorage gui = Import(Sample, out KeywordFileStorage file);

            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            gui.Serialize(writer);
            writer.Flush();
            string xml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            stream.Position = 0;
            GuiFileStorage loaded = (GuiFileStorage)new System.Xml.Serialization.XmlSerializer(typeof(GuiFileStorage)).Deserialize(stream);

            Assert.Contains("Value=\"Mooring line check\"", xml);
            Assert.Contains("Value=\"250\"", xml);
            Assert.Equal(new[] { "Input", "GEOMETRY", "STATIC" }, loaded.Content.Select(s => s.Name));
            Assert.Equal(Rows(gui, "GEOMETRY", "Lines"), Rows(loaded, "GEOMETRY", "Lines"));
            Assert.Equal(Rows(gui, "Input", "Run"), Rows(loaded, "Input", "Run"));

            Assert.Equal(Sample.Replace(" L1, 100,", " L1, 120,"), Edit(loaded, file, "GEOMETRY", "Lines", 0, "Length", "120"));
        }

        // Map kinds. MapDirect carries the jobs above (Run, Lines, Static analysis).

        private const string Static =
            "$STATIC\n" +
            "*ITERATIONS\n" +
            " 50\n" +
            "*TOLERANCE\n" +
            " 0.001, SUM\n" +
            "*LOAD\n" +
            " N1, F=10\n" +
            " N2, M=5";

        // MapEmptyKeyword: a keyword without data is a menu answer: imported as the required value,
        // generated while the menu holds it.
        [Fact]
        public void EmptyKeywordFollowsItsMenuValue()
        {
            GuiFileStorage gui = Import(Static.Replace("*TOLERANCE", "*SYMMETRIC\n*TOLERANCE"), out _);
            Assert.Equal("YES", Cell(gui, "STATIC", "Static analysis", 0, "Symmetric").Value);

            GuiFileStorage menus = Import(Static, out KeywordFileStorage without);
            Assert.Equal("", Cell(menus, "STATIC", "Static analysis", 0, "Symmetric").Value ?? "");
            Generate(menus, "STATIC", without);
            Assert.DoesNotContain("*SYMMETRIC", Text(without));
            Assert.Contains("*SYMMETRIC", Edit(menus, without, "STATIC", "Static analysis", 0, "Symmetric", "YES"));
        }

        // MapAssign: the import sets the menu to the assigned value whatever the keyword held, the
        // generation the keyword entry.
        [Fact]
        public void AssignSetsAValueEachWay()
        {
            GuiFileStorage gui = Import(Static, out KeywordFileStorage file);
            Assert.Equal(new[] { "Value=0.001, Norm=MAX" }, Rows(gui, "STATIC", "Tolerance"));

            Assert.Contains("*TOLERANCE\n 0.002, MAX", Edit(gui, file, "STATIC", "Tolerance", 0, "Value", "0.002"));
        }

        // MapIndirect: a menu answer that writes a tag-only entry.
        [Fact]
        public void IndirectWritesTheTagOfItsMenu()
        {
            GuiFileStorage gui = Import(Static, out KeywordFileStorage file);

            Generate(gui, "STATIC", file);
            Assert.Contains("*TOLERANCE\n 0.001, MAX\n", Text(file));

            Assert.Contains("*TOLERANCE\n 0.001, MAX, VERBOSE\n", Edit(gui, file, "STATIC", "Tolerance", 0, "Verbose", "YES"));
        }

        // Conditions (MapParam): on import the entry present chooses the menu's kind, on generation
        // the kind chooses the entry.
        [Fact]
        public void ConditionsChooseTheMapsEachWay()
        {
            GuiFileStorage gui = Import(Static, out KeywordFileStorage file);
            Assert.Equal(new[] { "Node=N1, Kind=FORCE, Value=10", "Node=N2, Kind=MOMENT, Value=5" }, Rows(gui, "STATIC", "Loads"));

            Assert.Contains("*LOAD\n N1, M=10\n N2, M=5", Edit(gui, file, "STATIC", "Loads", 0, "Kind", "MOMENT"));
        }

        private const string Dynamic =
            "$DYNAMIC\n" +
            "*TIME\n" +
            " 100, 0.1\n" +
            "*INTEGRATION\n" +
            " EULER\n" +
            "*DATABASE\n" +
            " 2\n" +
            " 1\n" +
            "*OUTPUT\n" +
            " 5";

        // MapDirectGen: one value is the single entry, "first:last:every" the three entries of the
        // other line, each way.
        [Fact]
        public void DirectGenSplitsAGenerationPattern()
        {
            GuiFileStorage gui = Import(Dynamic.Replace(" 5", " FROM=1, 10, 2"), out _);
            Assert.Equal("1:10:2", Cell(gui, "DYNAMIC", "Dynamic analysis", 0, "Output").Value);

            GuiFileStorage menus = Import(Dynamic, out KeywordFileStorage single);
            Assert.Equal("5", Cell(menus, "DYNAMIC", "Dynamic analysis", 0, "Output").Value);
            Assert.Contains("FROM=20, 40", Edit(menus, single, "DYNAMIC", "Dynamic analysis", 0, "Output", "20:40"));
            Assert.DoesNotContain(" 5", Text(single));
        }

        // MapDBParams: the numbered items of the off and on lists are the menu's switches.
        [Fact]
        public void DatabaseParamsSwitchMenuItems()
        {
            GuiFileStorage gui = Import(Dynamic, out KeywordFileStorage file);
            Assert.Equal(new[] { "Tensions=Enabled, Positions=Disabled" }, Rows(gui, "DYNAMIC", "Database"));

            Assert.Contains("*DATABASE\n 2, 3\n 1", Edit(gui, file, "DYNAMIC", "Database", 0, "Curvatures", "Disabled"));
        }

        // Job 6: a keyword value that fits none of the slot's options reaches the menu as it is and
        // the menu item reports it; one that fits takes the option's spelling.
        [Fact]
        public void ValueFittingNoOptionIsReported()
        {
            GuiFileStorage gui = Import(Dynamic.Replace(" EULER", " RK4"), out _);
            MenuStorageRowItem scheme = Cell(gui, "DYNAMIC", "Dynamic analysis", 0, "Integration");
            Assert.Equal("RK4", scheme.Value);
            Assert.False(scheme.IsValid);
            Assert.Equal("Invalid option.", scheme.Issue);

            GuiFileStorage fits = Import(Dynamic.Replace(" EULER", " euler"), out _);
            Assert.Equal("EULER", Cell(fits, "DYNAMIC", "Dynamic analysis", 0, "Integration").Value);
            Assert.True(Cell(fits, "DYNAMIC", "Dynamic analysis", 0, "Integration").IsValid);
        }

        // Job 6: a required menu item left blank is reported by the item; a menu that is missing
        // when the keywords are generated takes its keywords out of the file.
        [Fact]
        public void MissingRequiredMenuIsReported()
        {
            GuiFileStorage gui = Import(Static, out KeywordFileStorage file);
            MenuStorageRowItem value = Cell(gui, "STATIC", "Tolerance", 0, "Value");
            value.Value = "";
            Assert.False(value.IsValid);

            GuiFileSectionStorage section = gui.Content.First(s => s.Name == "STATIC");
            section.Content.Remove(Menu(gui, "STATIC", "Tolerance"));
            KeywordParser.UpdateKeywordStorage(section, file);
            Assert.DoesNotContain("*TOLERANCE", Text(file));
            Assert.Contains("*LOAD\n N1, F=10", Text(file));
        }

        // MapNamedTable: a line's type names a row of the Line types table, whose mass is the line's;
        // on import a line's mass becomes a table row under a new key that the line names.
        [Fact]
        public void NamedTableRowIsLookedUpByItsName()
        {
            GuiFileStorage gui = Import(Sample, out KeywordFileStorage file);
            GuiFileSectionStorage geometry = gui.Content.First(s => s.Name == "GEOMETRY");
            var types = new MenuStorage(geometry.GuiFileSectDefs.FindMenu("Line types"));
            geometry.Content.Add(types);
            types.InsertNewRow(0, "1", "5");
            Assert.Contains(" L1, 100, DIA=0.5\n L2, 250, MASS=5\n", Edit(gui, file, "GEOMETRY", "Lines", 1, "Type", "1"));

            GuiFileStorage menus = Import(Sample.Replace(" L1, 100, DIA=0.5", " L1, 100, DIA=0.5, MASS=7").Replace(" L2, 250", " L2, 250, MASS=9"), out _);
            Assert.Equal(new[] { "Name=L1, Length=100, Diameter=0.5, Type=1", "Name=L2, Length=250, Type=2" }, Rows(menus, "GEOMETRY", "Lines"));
            Assert.Equal(new[] { "Type=1, Mass=7", "Type=2, Mass=9" }, Rows(menus, "GEOMETRY", "Line types"));
        }

        [Fact]
        public void MatrixLinesAreGridCells()
        {
            GuiFileStorage gui = Import("$DYNAMIC\n*DRAG\n 0 90\n 1, 1.2 0.8\n 2, 1.1 0.7", out KeywordFileStorage file);
            Assert.Equal(new[] { "Col=0, Row=1, Value=1.2", "Col=90, Row=1, Value=0.8", "Col=0, Row=2, Value=1.1", "Col=90, Row=2, Value=0.7" },
                Rows(gui, "DYNAMIC", "Drag"));

            Assert.Equal("$DYNAMIC\n*DRAG\n 0 90\n 1, 1.2 0.8\n 2, 1.5 0.7", Edit(gui, file, "DYNAMIC", "Drag", 2, "Value", "1.5"));

            // The grid's overflow rows are set apart from its rows: setting them leaves the rows.
            MenuStorage drag = Menu(gui, "DYNAMIC", "Drag");
            var overflow = new ObservableStorageCollection<MenuStorageRow>(drag);
            drag.OverflowContent = overflow;
            Assert.Same(overflow, drag.OverflowContent);
            Assert.Equal(4, drag.Content.Count);
        }

        // MapGridSumWaveScat: each scatter line is a cell of the grid menu; a line naming a file of
        // spectra is a look-up cell, its file kept in the look-up menu, each way.
        [Fact]
        public void SumWaveScatterLinesAreGridCells()
        {
            const string text = "$DYNAMIC\n*SCATTER\n 1, 5, 0.2\n 1, 7, 0.3\n 2, 5, 0.4\n FILE=3, 9, 0.1, \"sea.txt\"";
            GuiFileStorage gui = Import(text, out KeywordFileStorage file);
            Assert.Equal(new[] { "Col=1, Row=5, Value=0.2, X=0, Y=Disabled", "Col=1, Row=7, Value=0.3, X=0, Y=Disabled",
                "Col=2, Row=5, Value=0.4, X=0, Y=Disabled" }, Rows(gui, "DYNAMIC", "Scatter").Take(3));
            Assert.Contains("Col=3, Row=9, Value=0.1, X=0, Y=ALGLIB_GRID_LOOKUP", Rows(gui, "DYNAMIC", "Scatter"));
            Assert.Equal(new[] { "Height=3, Period=9, File=\"sea.txt\"" }, Rows(gui, "DYNAMIC", "Scatter files"));

            Assert.Equal(text.Replace("0.3", "0.25"), Edit(gui, file, "DYNAMIC", "Scatter", 1, "Value", "0.25"));
        }

        // MapGridSumWaveScat: a file line whose cell the grid already holds (filled in as empty by
        // the lines before it) keeps its file in the look-up menu, each way.
        [Fact]
        public void SumWaveScatterFileLineOnAFilledInCellKeepsItsFile()
        {
            const string text = "$DYNAMIC\n*SCATTER\n 1, 5, 0.2\n 1, 7, 0.3\n 2, 5, 0.4\n FILE=2, 7, 0.1, \"sea.txt\"";
            GuiFileStorage gui = Import(text, out KeywordFileStorage file);
            Assert.Contains("Col=2, Row=7, Value=0.1, X=0, Y=ALGLIB_GRID_LOOKUP", Rows(gui, "DYNAMIC", "Scatter"));
            Assert.Equal(new[] { "Height=2, Period=7, File=\"sea.txt\"" }, Rows(gui, "DYNAMIC", "Scatter files"));

            Assert.Equal(text.Replace("0.3", "0.25"), Edit(gui, file, "DYNAMIC", "Scatter", 1, "Value", "0.25"));
        }

        // MapGeomSets (mooring kind): the set's two lines are one row of the Mooring sets menu; an
        // axial stiffness that is a number goes to the second line, a curve name to the first.
        [Fact]
        public void GeometricSetLinesAreOneMenuRow()
        {
            GuiFileStorage gui = Import("$GEOMETRY\n*LINE\n L1, 100\n*SETS\n Chain76, CURVE=chaincurve\n , 110, 0.076, 0.14, 0.076", out KeywordFileStorage file);
            Assert.Equal(new[] { "Name=Chain76, EA=chaincurve, Mass=110, Do=0.076, Dd=0.14, Db=0.076" }, Rows(gui, "GEOMETRY", "Mooring sets"));

            Assert.Contains("*SETS\n Chain76\n 500000, 110, 0.076, 0.14, 0.076", Edit(gui, file, "GEOMETRY", "Mooring sets", 0, "EA", "500000"));
        }

        // MapGrid: each line (depth, heading, speed) is a row of the Current grid menu, each way.
        [Fact]
        public void GridLinesAreGridRows()
        {
            const string text = "$DYNAMIC\n*CURRENT\n 0, 90, 1.5\n 50, 90, 1.0";
            GuiFileStorage gui = Import(text, out KeywordFileStorage file);
            Assert.Equal(new[] { "Col=0, Row=90, Value=1.5", "Col=50, Row=90, Value=1.0" }, Rows(gui, "DYNAMIC", "Current"));

            Assert.Equal(text.Replace("50, 90", "50, 180"), Edit(gui, file, "DYNAMIC", "Current", 1, "Row", "180"));
        }
    }
}
