/*
 * Tests for BRANELOR.Cyrarex.Controls. Most tests build a Plot with MakePlot, change what they
 * need, and then check saving and loading, merging, swapping axes, copying, the text and
 * spreadsheet exports, the log axis transforms, block descriptors and the scatter table helper.
 * Tests that work with files write .plot files into a temporary directory through SaveToFile and
 * read them back with Plot.Load. The exports are reached through the Convert reflection helper.
 * Each test class instance creates its own directory in the constructor and deletes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using BRANELOR.Cyrarex.Controls;
using Xunit;

namespace Cyrarex.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so the constructor and Dispose run once per
    /// test and give each test an empty directory.
    /// </summary>
    public class ControlsTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each instance gets a directory
        /// name that no other run shares.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ControlsTests-" + Guid.NewGuid().ToString("N"));

        public ControlsTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Errors while deleting are swallowed, so a file that is still locked cannot fail a
            // test whose asserts passed.
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// The default plot has one X axis with a view range of 0 to 2, one Y axis, and one set
        /// with two points, (1,10) and (2,20). The parameters set the units of both axes and the
        /// set name. For example, MakePlot("mm", "s", "Offset") builds the plot that gets merged
        /// in.
        /// </summary>
        private static Plot MakePlot(string xUnits = "m", string yUnits = "s", string setName = "Tension")
        {
            return new Plot
            {
                HeaderInfo = new HeaderInfo
                {
                    Titles = new Titles { ProjectName = "Mooring", GraphName = "Line 1", GraphDescription = "Top tension" }
                },
                Graph = new Graph
                {
                    Legend = GraphLegend.BottomLeft,
                    Axes = new Axes
                    {
                        XAxis = new[] { new XAxis { Title = "Offset", BaseUnit = xUnits, Units = xUnits, ViewMin = 0, ViewMinSpecified = true, ViewMax = 2, ViewMaxSpecified = true } },
                        YAxis = new[] { new YAxis { Title = "Time", BaseUnit = yUnits, Units = yUnits } },
                    },
                    Set = new[]
                    {
                        new Set
                        {
                            // XScale 2 doubles X in the exports, so points 1 and 2 come out as 2
                            // and 4 in ToText.
                            Name = setName, XScale = 2, LineColour = "#ff336699", MarkerType = MarkerTypes.Circle,
                            PlotPoint = new[] { new PlotPoint { X = 1, Y = 10 }, new PlotPoint { X = 2, Y = 20 } }
                        }
                    }
                }
            };
        }

        // PlotConverter is internal. It is called through reflection: Mono aborts when a friend
        // assembly (InternalsVisibleTo) reaches into an assembly that carries a WPF attribute
        // (ThemeInfo), so the Controls assembly names no friends.
        private static object Convert(string method, Plot plot)
        {
            // Passing true makes a renamed or missing type fail at once with TypeLoadException,
            // instead of returning null.
            Type converter = typeof(Plot).Assembly.GetType("BRANELOR.Cyrarex.Controls.PlotConverter", true);
            try
            {
                // The converter methods are static and take one Plot, so the target is null and
                // the plot is the only argument.
                return converter.GetMethod(method).Invoke(null, new object[] { plot });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // The inner exception is rethrown so that Assert.Throws and the test output see
                // the converter's own exception, not the reflection wrapper.
                throw e.InnerException;
            }
        }

        private static string ToText(Plot plot) => (string)Convert("ToText", plot);

        private static XDocument ToXDocument(Plot plot) => (XDocument)Convert("ToXDocument", plot);

        private string SaveToFile(Plot plot, string name)
        {
            string path = Path.Combine(_dir, name);
            plot.Save(path);
            return path;
        }

        // ---- Job 1: save / load, merge, swap axes, copy ----

        [Fact]
        public void SavedPlot_LoadsBack_WithTitlesHeaderAxesAndPoints()
        {
            string path = SaveToFile(MakePlot(), "a.plot");
            // The saved file's root element is PlotData.
            Assert.Equal("PlotData", XDocument.Load(path).Root.Name.LocalName);

            Plot loaded = Plot.Load(path);

            Assert.Equal("Mooring", loaded.HeaderInfo.Titles.ProjectName);
            Assert.Equal("Line 1", loaded.HeaderInfo.Titles.GraphName);
            // PlotDescription comes back from Titles.GraphDescription.
            Assert.Equal("Top tension", loaded.PlotDescription);
            // MakePlot sets no Product, yet the loaded plot has "Cyrarex".
            Assert.Equal("Cyrarex", loaded.HeaderInfo.Product);
            Assert.Equal(GraphLegend.BottomLeft, loaded.Graph.Legend);
            Assert.Equal("m", loaded.Graph.Axes.XAxis[0].Units);
            // Units equal to BaseUnit ("m" and "m") give a UnitScale of 1.
            Assert.Equal(1f, loaded.Graph.Axes.XAxis[0].UnitScale);
            Set set = loaded.Graph.Set.Single();
            Assert.Equal(2f, set.XScale);
            Assert.Equal(MarkerTypes.Circle, set.MarkerType);
            Assert.Equal(new[] { 1.0, 2.0 }, set.PlotPoint.Select(p => (double)p.X));
            Assert.Equal(new[] { 10.0, 20.0 }, set.PlotPoint.Select(p => (double)p.Y));
        }

        [Fact]
        public void Load_OldPlotData1File_TakesBaseUnitFromUnits()
        {
            string path = Path.Combine(_dir, "old.plot");
            // This is the old PlotData1 layout, with OldName and OldName1 on Titles and an X axis
            // whose Units and BaseUnit differ.
            File.WriteAllText(path,
                "<PlotData1><HeaderInfo><Titles OldName='P' OldName1='G'/></HeaderInfo><Graph><Axes>" +
                "<XAxis Title='X' Units='mm' BaseUnit='m'/><YAxis Title='Y' Units='s'/></Axes>" +
                "<Set Name='S'><PlotPoint X='1' Y='2'/></Set></Graph></PlotData1>");

            Plot loaded = Plot.Load(path);

            // The base unit comes from Units ("mm"), not from the file's BaseUnit ("m").
            Assert.Equal("mm", loaded.Graph.Axes.XAxis[0].BaseUnit);
            Assert.True(loaded.Graph.Axes.XAxis[0].isManualAutoScale);
            Assert.Equal("s", loaded.Graph.Axes.YAxis[0].BaseUnit);
            // OldName1 becomes GraphName.
            Assert.Equal("G", loaded.HeaderInfo.Titles.GraphName);
        }

        [Fact]
        public void Load_UnitScale_ConvertsFromBaseUnitToUnits_AndRejectsOtherDimensions()
        {
            Plot plot = MakePlot();
            plot.Graph.Axes.XAxis[0].Units = "mm";
            Plot loaded = Plot.Load(SaveToFile(plot, "mm.plot"));
            // A BaseUnit of m with Units of mm gives a scale of 1000, compared to 3 decimal
            // places.
            Assert.Equal(1000f, loaded.Graph.Axes.XAxis[0].UnitScale, 3);

            // Seconds are not a length, so a BaseUnit of m with Units of s makes Load throw.
            plot.Graph.Axes.XAxis[0].Units = "s";
            string bad = SaveToFile(plot, "bad.plot");
            Assert.Throws<InvalidOperationException>(() => Plot.Load(bad));
        }

        [Fact]
        public void Load_UnknownPlotDataRoot_IsRejected()
        {
            string path = Path.Combine(_dir, "bad.plot");
            File.WriteAllText(path, "<PlotData7><Graph><Axes/></Graph></PlotData7>");

            // Assert.Throws checks the exact type, so this must be Exception itself and not a
            // derived type.
            var error = Assert.Throws<Exception>(() => Plot.Load(path));
            Assert.Equal("Invalid graph body.", error.Message);
        }

        [Fact]
        public void Merge_AppendsSetsConvertedToThisPlotsUnits_AndWidensRanges()
        {
            Plot plot = MakePlot();
            // The other plot's X axis is in millimetres. Its view reaches 5000 mm, and XScale 1
            // keeps its points unscaled.
            Plot other = MakePlot("mm", "s", "Offset");
            other.Graph.Axes.XAxis[0].ViewMax = 5000;
            other.Graph.Set[0].XScale = 1;
            string otherPath = SaveToFile(other, "other.plot");

            Assert.True(plot.CanMerge(otherPath));
            Assert.True(plot.Merge(otherPath));

            // The merged set's name gets "_Merged_(" plus the source file name without extension,
            // plus ")".
            Assert.Equal(new[] { "Tension", "Offset_Merged_(other)" }, plot.Graph.Set.Select(s => s.Name));
            // Converting mm to m turns the merged XScale of 1 into 0.001.
            Assert.Equal(0.001f, plot.Graph.Set[1].XScale, 6);
            // 5000 mm is 5 m, which is wider than this plot's maximum of 2, so ViewMax grows to 5.
            Assert.Equal(5.0, plot.Graph.Axes.XAxis[0].ViewMax, 6);
        }

        [Fact]
        public void Merge_ScalesZRangeByTheZAxes()
        {
            Plot plot = MakePlot();
            plot.Graph.Axes.ZAxis = new[] { new ZAxis { Title = "Depth", BaseUnit = "m", Units = "m" } };
            // The Y axes scale differently (this one shows minutes), the Z axes alike.
            plot.Graph.Axes.YAxis[0].Units = "min";
            Plot other = MakePlot();
            other.Graph.Axes.ZAxis = new[] { new ZAxis { Title = "Depth", BaseUnit = "m", Units = "m", ViewMax = 30, ViewMaxSpecified = true } };
            string otherPath = SaveToFile(other, "z.plot");

            Assert.True(plot.Merge(otherPath));

            Assert.Equal(30.0, plot.Graph.Axes.ZAxis[0].ViewMax, 6);
        }

        [Fact]
        public void CanMerge_RefusesOtherDimensionsMissingFilesAndMissingZAxes()
        {
            Plot plot = MakePlot();
            // An X axis in seconds cannot join one in metres, so the merge is refused.
            Assert.False(plot.CanMerge(SaveToFile(MakePlot("s", "s"), "time.plot")));
            Assert.False(plot.CanMerge(Path.Combine(_dir, "missing.plot")));
            // A missing file gives false from Merge too, rather than an exception.
            Assert.False(plot.Merge(Path.Combine(_dir, "missing.plot")));

            Plot with3D = MakePlot();
            with3D.Graph.Axes.ZAxis = new[] { new ZAxis { Title = "Depth" } };
            // This plot has no Z axis, so a source plot with one is refused.
            Assert.False(plot.CanMerge(SaveToFile(with3D, "3d.plot")));
        }

        [Fact]
        public void SwapAxes_SwapsAxesIdsScalesAndPoints()
        {
            Plot plot = MakePlot();
            // XAxisID 1 and the default YAxisID 0 must trade places.
            plot.Graph.Set[0].XAxisID = 1;

            plot.SwapAxes();

            Assert.Equal("Time", plot.Graph.Axes.XAxis[0].Title);
            Assert.Equal("Offset", plot.Graph.Axes.YAxis[0].Title);
            // ViewMaxSpecified moves with the former X axis to the Y side.
            Assert.True(plot.Graph.Axes.YAxis[0].ViewMaxSpecified);
            Set set = plot.Graph.Set[0];
            Assert.Equal(0, set.XAxisID);
            Assert.Equal(1, set.YAxisID);
            // XScale 2 and the default YScale 1 swap.
            Assert.Equal(1f, set.XScale);
            Assert.Equal(2f, set.YScale);
            // The point (1,10) becomes (10,1).
            Assert.Equal(10.0, set.PlotPoint[0].X, 6);
            Assert.Equal(1.0, set.PlotPoint[0].Y, 6);
        }

        [Fact]
        public void CopiedPlot_KeepsSetsAndGraphSettings_AndDirectScalingBakesScales()
        {
            Plot plot = MakePlot();
            plot.Graph.Show3D = true;
            plot.Graph.ShowMinorGridLines = false;
            Set set = plot.Graph.Set[0];
            set.ZScale = 2;
            set.Type1 = 7;
            set.Z = 3;

            var copy = new Plot(plot);
            Assert.Equal(GraphLegend.BottomLeft, copy.Graph.Legend);
            Assert.True(copy.Graph.Show3D);
            Assert.False(copy.Graph.ShowMinorGridLines);
            Assert.Equal(2f, copy.Graph.Set[0].ZScale);
            Assert.Equal(7, copy.Graph.Set[0].Type1);
            // Type2 is never set on the source set, and the copy reads -1.
            Assert.Equal(-1, copy.Graph.Set[0].Type2);
            Assert.Equal("Line 1", copy.HeaderInfo.Titles.GraphName);

            // With true, the set's scales are applied to its values: X 1 times XScale 2 gives 2, Z
            // 3 times ZScale 2 gives 6, and both scales become 1.
            var direct = new Set(set, true);
            Assert.Equal(1f, direct.XScale);
            Assert.Equal(1f, direct.ZScale);
            Assert.Equal(2.0, direct.PlotPoint[0].X, 6);
            Assert.Equal(6.0, direct.Z, 6);
        }

        [Fact]
        public void Exports_OfAPlotWithASetWithoutPoints_StillWriteTheOtherSets()
        {
            Plot plot = MakePlot();
            plot.Graph.Set = new[] { plot.Graph.Set[0], new Set { Name = "Empty" } };

            // The text export separates lines with CRLF.
            string[] lines = ToText(plot).Split(new[] { "\r\n" }, StringSplitOptions.None);

            Assert.Equal("\"Tension\"", lines[0]);
            Assert.Equal("2,10", lines[2]);
        }

        [Fact]
        public void UpdateAxisExtents_RecordsVisibleRangeOnce()
        {
            Plot plot = MakePlot();
            var layoutChanges = new List<bool>();
            plot.Changed += changed => layoutChanges.Add(changed);

            // The second call repeats the same extents.
            plot.UpdateAxisExtents(new Point(-1, 5), new Point(3, 50));
            plot.UpdateAxisExtents(new Point(-1, 5), new Point(3, 50));

            // Changed fires only for the first call, with true.
            Assert.Equal(new[] { true }, layoutChanges);
            Assert.Equal(-1.0, plot.Graph.Axes.XAxis[0].ViewMin);
            Assert.Equal(50.0, plot.Graph.Axes.YAxis[0].ViewMax);
            Assert.True(plot.Graph.Axes.YAxis[0].ViewMinSpecified);
        }

        // ---- Job 2: exports ----

        [Fact]
        public void ToText_WritesEachSetWithAxisHeadersAndScaledPoints()
        {
            Plot plot = MakePlot();
            // With no BaseUnit, the Y header still reads "Time (s)" from Units.
            plot.Graph.Axes.YAxis[0].BaseUnit = null;

            string[] lines = ToText(plot).Split(new[] { "\r\n" }, StringSplitOptions.None);

            Assert.Equal("\"Tension\"", lines[0]);
            Assert.Equal("\"Offset (m)\",\"Time (s)\"", lines[1]);
            Assert.Equal("2,10", lines[2]);
            Assert.Equal("4,20", lines[3]);
            // The export leaves the set's own XScale unchanged.
            Assert.Equal(2f, plot.Graph.Set[0].XScale);
        }

        [Fact]
        public void ToXDocument_WritesAnExcelSpreadsheetWithTwoColumnsPerSet()
        {
            Plot plot = MakePlot();
            var second = new Set { Name = "B \"2\"", PlotPoint = new[] { new PlotPoint { X = 5, Y = 6 } } };
            plot.Graph.Set = new[] { plot.Graph.Set[0], second };

            XDocument doc = ToXDocument(plot);

            // This is the SpreadsheetML namespace, used for the workbook and for its attributes.
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            Assert.Equal(ss + "Workbook", doc.Root.Name);
            // The worksheet is named after GraphName.
            Assert.Equal("Line 1", doc.Root.Element(ss + "Worksheet").Attribute(ss + "Name").Value);
            var rows = doc.Descendants(ss + "Row").ToList();
            // The rows are set names, axis headers, and one row for each point index. The second
            // set has one point, so the last row holds only the first set's cells.
            Assert.Equal(4, rows.Count);
            Assert.Equal(new[] { "Tension", "B \"2\"" }, rows[0].Elements(ss + "Cell").Select(c => c.Value));
            // Each set takes two columns, so the second set's name cell carries Index 3, which is
            // 1-based.
            Assert.Equal("3", rows[0].Elements(ss + "Cell").Last().Attribute(ss + "Index").Value);
            Assert.Equal(new[] { "Offset (m)", "Time (s)", "Offset (m)", "Time (s)" }, rows[1].Elements(ss + "Cell").Select(c => c.Value));
            Assert.Equal(new[] { "2", "10", "5", "6" }, rows[2].Elements(ss + "Cell").Select(c => c.Value));
            Assert.Equal(new[] { "4", "20" }, rows[3].Elements(ss + "Cell").Select(c => c.Value));
            Assert.Equal("Number", rows[2].Elements(ss + "Cell").First().Element(ss + "Data").Attribute(ss + "Type").Value);
        }

        [Fact]
        public void Exports_OfNoPlot_AreEmpty()
        {
            // A null plot gives empty text and no document.
            Assert.Equal(string.Empty, ToText(null));
            Assert.Null(ToXDocument(null));
            // A new Plot with no sets exports empty text.
            Assert.Equal(string.Empty, ToText(new Plot()));
        }

        // ---- Job 3: axis transforms ----

        [Fact]
        public void LogTransforms_MapLogAxesAndBack()
        {
            // Both axes are base-10 logs: (100,1000) maps to (2,3), and (1,-1) maps back to
            // (10,0.1).
            AssertPoint(2, 3, new LogLogTransform().DataToViewport(new Point(100, 1000)));
            AssertPoint(10, 0.1, new LogLogTransform().ViewportToData(new Point(1, -1)));
            // LinearLogTransform keeps X linear and takes the log of Y. LogLinearTransform does
            // the reverse.
            AssertPoint(100, 2, new LinearLogTransform().DataToViewport(new Point(100, 100)));
            AssertPoint(5, 100, new LinearLogTransform().ViewportToData(new Point(5, 2)));
            AssertPoint(2, 100, new LogLinearTransform().DataToViewport(new Point(100, 100)));
            AssertPoint(1000, 7, new LogLinearTransform().ViewportToData(new Point(3, 7)));
        }

        private static void AssertPoint(double x, double y, Point actual)
        {
            Assert.Equal(x, actual.X, 9);
            Assert.Equal(y, actual.Y, 9);
        }

        [Fact]
        public void LogTransforms_PinNegativeValuesEachCoordinateAlone()
        {
            // A negative X maps to double.MinValue, while Y = 100 still maps to 2.
            Point p = new LogLogTransform().DataToViewport(new Point(-5, 100));
            Assert.Equal(double.MinValue, p.X);
            Assert.Equal(2, p.Y, 10);
            Assert.Equal(double.MinValue, new LinearLogTransform().DataToViewport(new Point(1, -1)).Y);
            // A negative value on the linear X axis passes through unchanged.
            Assert.Equal(-3, new LinearLogTransform().DataToViewport(new Point(-3, 10)).X);
        }

        // ---- Job 4: blocks and the scatter table ----

        [Fact]
        public void BlockDescriptor_SavesAndLoadsBack_WithReference()
        {
            // The arguments are top row 1, bottom row 3, left column 2, right column 4, and index
            // 5.
            var block = new BlockDescriptor(1, 3, 2, 4, 5);
            block.SetReferenceCell(2, 3);

            BlockDescriptor loaded = BlockDescriptor.Load(block.Save());

            Assert.Equal(new[] { 5, 1, 3, 2, 4 }, new[] { loaded.Index, loaded.TopRow, loaded.BottomRow, loaded.LeftColumn, loaded.RightColumn });
            Assert.True(loaded.IsReference(2, 3));

            loaded.ResetReference();
            XElement saved = loaded.Save();
            // After ResetReference, no ReferenceRow attribute is written, so loading gives a null
            // Reference.
            Assert.Null(saved.Attribute("ReferenceRow"));
            Assert.Null(BlockDescriptor.Load(saved).Reference);
        }

        [Fact]
        public void BlockDescriptor_Load_RejectsOtherElementsAndMissingBounds()
        {
            Assert.Null(BlockDescriptor.Load(null));
            Assert.Null(BlockDescriptor.Load(new XElement("Cell")));
            // A bound that is not a number makes Load return null.
            Assert.Null(BlockDescriptor.Load(XElement.Parse("<Block Index='1' TopRow='0' BottomRow='x' LeftColumn='0' RightColumn='1'/>")));
            // A ReferenceRow without a ReferenceColumn still loads the block, but it has no
            // reference.
            BlockDescriptor noRef = BlockDescriptor.Load(XElement.Parse("<Block Index='1' TopRow='0' BottomRow='1' LeftColumn='0' RightColumn='1' ReferenceRow='1'/>"));
            Assert.Null(noRef.Reference);
        }

        [Fact]
        public void BlockDescriptor_CellGeometry()
        {
            // Rows run 1 to 3 and columns 2 to 4, both ends included.
            var block = new BlockDescriptor(1, 3, 2, 4, 0);

            Assert.True(block.ContainsCell(1, 2));
            Assert.True(block.ContainsCell(3, 4));
            Assert.False(block.ContainsCell(0, 2));
            Assert.False(block.ContainsCell(2, 5));
            Assert.True(block.IsTopCell(1, 3));
            // A top row whose column lies outside 2 to 4 is not a top cell.
            Assert.False(block.IsTopCell(1, 5));
            Assert.True(block.IsBottomCell(3, 2));
            Assert.True(block.IsLeftCell(2, 2));
            // Row 4 is outside the block, so column 2 there is not a left cell.
            Assert.False(block.IsLeftCell(4, 2));
            Assert.True(block.IsRightCell(3, 4));
            Assert.False(block.IsReference(1, 2));
        }

        [Fact]
        public void PopulateDataTable_FillsHeadersRowKeysAndLeavesZeroValuesEmpty()
        {
            var table = new DataTable();
            // Row 0 holds the column keys and column 0 holds the row keys. The corner value is not
            // used.
            double[,] data =
            {
                { 0, 1.5, 2.5 },
                { 0, 3, 0 },
                { 10, 0, 4 },
            };

            ScatterDiagramHelper.PopulateDataTable(table, data, "0.0");

            // The first column keeps the DataTable default name. The other columns are named from
            // row 0 in the "0.0" format.
            Assert.Equal(new[] { "Column1", "1.5", "2.5" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, table.Rows.Count);
            // Row keys are stored as float, and a key of 0 is kept.
            Assert.Equal(0f, table.Rows[0][0]);
            Assert.Equal(3f, table.Rows[0][1]);
            // A zero in a value cell becomes DBNull.
            Assert.Equal(DBNull.Value, table.Rows[0][2]);
            Assert.Equal(10f, table.Rows[1][0]);
            Assert.Equal(DBNull.Value, table.Rows[1][1]);
        }

        [Fact]
        public void PopulateDataTable_TooSmallArray_LeavesTableUntouched()
        {
            var table = new DataTable();
            // A single-row array has no data rows, so neither call adds any columns.
            ScatterDiagramHelper.PopulateDataTable(table, new double[1, 3]);
            ScatterDiagramHelper.PopulateDataTable(table, null);
            Assert.Empty(table.Columns);
        }
    }
}
