using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using BRANELOR.Cyrarex.ProfileFile;
using BRANELOR.Cyrarex.Util;
using Xunit;

namespace Cyrarex.Tests
{
    public class ProfileFileTests : IDisposable
    {
        /// <summary>
        /// One 1x1x1 box gives 8 nodes and 12 panels. Several tests use it as a known baseline that
        /// other items are added to.
        /// </summary>
        private const string OneBox = "<Box Centre='0 0 0' Height='1' Width='1' Breadth='1' />";

        private const string EveryKind =
            OneBox +
            "<Cylinder Centre='0 0 0' Axis='0 0 1' Height='2' OuterDiameter='1' InnerDiameter='0.5' Segments='8' />" +
            "<Quad Positions='0 0 0 1 0 0 1 1 0 0 1 0' /><Polygon Positions='0 0 0 1 0 0 1 1 0' />" +
            "<Line Positions='0 0 0 0 0 1' Colour='#FF0000' /><PolyLine Positions='0 0 0 0 0 1 0 1 1' />" +
            "<Fan Positions='0 0 0 1 0 0 1 1 0 0 1 0' /><Strip Positions='0 0 0 1 0 0 0 1 0 1 1 0' />" +
            "<PolyMesh Positions='0 0 0 1 0 0 0 1 0' Indices='0 1 2' /><LineMesh Positions='0 0 0 1 0 0 0 1 0' Indices='0 1 1 2' />" +
            "<AutoPolyMesh Positions='0 0 0 1 0 0 0 1 0 0 0 1 1 1 1' />" +
            "<RotationSurface Centre='0 0 0' Axis='1 0 0' Positions='0 1 0 1 1 0' Segments='8' />" +
            "<SweptSurface CentreLine='0 0 0 0 0 1' Positions='1 0 0 0 1 0' />" +
            "<Translate Offset='5 0 0'>" + OneBox + "</Translate><Rotate Axis='0 0 1' Angle='90'>" + OneBox + "</Rotate>" +
            "<Scale ScaleX='2' ScaleY='2' ScaleZ='2'>" + OneBox + "</Scale><Group Name='g'>" + OneBox + "</Group>" +
            "<Template Name='t'>" + OneBox + "</Template><TemplatedItem TemplateName='t' />";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory under a
        /// fresh GUID, and files from different tests cannot clash.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ProfileFileTests-" + Guid.NewGuid().ToString("N"));

        public ProfileFileTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Deletes recursively, because tests leave .prf and dump files behind.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Wraps the items in a Body root with an XML declaration. bodyAttributes sets the colour
        /// and opacity that items inherit. Each call uses a new file name, so the manager's cache
        /// never returns a profile written by an earlier call.
        /// </summary>
        private string Write(string body, string bodyAttributes = "")
        {
            string path = Path.Combine(_dir, Guid.NewGuid().ToString("N") + ".prf");
            File.WriteAllText(path, "<?xml version='1.0' encoding='utf-8'?><Body " + bodyAttributes + ">" + body + "</Body>");
            return path;
        }

        /// <summary>
        /// Returns null when ProfileFile refuses the file, which
        /// LoadRefusesFileTheSchemaRejectsOrWithUnreadableColour relies on.
        /// </summary>
        private AuxiliaryInfo Load(string body, string bodyAttributes = "")
        {
            return new ProfileFile(Write(body, bodyAttributes)).AuxiliaryInfo;
        }

        // Job 1: each item kind builds its nodes, line elements and triangle panels. Translate,
        // Rotate, Scale and Group are loaded by TransformsApplyInnermostFirst and
        // ColourAndOpacityAreInheritedUnlessTheItemSetsThem.
        [Theory]
        [InlineData(OneBox, 8, 0, 12)]
        [InlineData("<Cylinder Centre='0 0 0' Axis='0 0 1' Height='2' OuterDiameter='1' Segments='8' />", 18, 0, 32)]
        [InlineData("<Cylinder Centre='0 0 0' Axis='0 0 1' Height='2' OuterDiameter='1' InnerDiameter='0.5' Segments='8' />", 32, 0, 64)]
        [InlineData("<Quad Positions='0 0 0 1 0 0 1 1 0 0 1 0' />", 4, 0, 2)]
        [InlineData("<Polygon Positions='0 0 0 1 0 0 1 1 0' />", 3, 0, 1)]
        [InlineData("<Line Positions='0 0 0 0 0 1' />", 2, 1, 0)]
        [InlineData("<PolyLine Positions='0 0 0 0 0 1 0 1 1' />", 3, 2, 0)]
        [InlineData("<Fan Positions='0 0 0 1 0 0 1 1 0 0 1 0' />", 6, 0, 2)]
        [InlineData("<Strip Positions='0 0 0 1 0 0 0 1 0 1 1 0' />", 4, 0, 2)]
        [InlineData("<PolyMesh Positions='0 0 0 1 0 0 0 1 0' Indices='0 1 2' />", 3, 0, 1)]
        [InlineData("<LineMesh Positions='0 0 0 1 0 0 0 1 0' Indices='0 1 1 2' />", 3, 2, 0)]
        [InlineData("<AutoPolyMesh Positions='0 0 0 1 0 0 0 1 0 0 0 1 1 1 1' />", 5, 0, 6)]
        [InlineData("<RotationSurface Centre='0 0 0' Axis='1 0 0' Positions='0 1 0 1 1 0' Segments='8' />", 16, 0, 16)]
        [InlineData("<SweptSurface CentreLine='0 0 0 0 0 1' Positions='1 0 0 0 1 0' />", 4, 0, 2)]
        [InlineData("<Template Name='t'>" + OneBox + "</Template>", 0, 0, 0)]
        [InlineData("<Template Name='t'>" + OneBox + "</Template><TemplatedItem TemplateName='T' />", 8, 0, 12)]
        public void LoadBuildsGeometryOfEachItemKind(string item, int nodes, int elements, int panels)
        {
            // Worked counts from the data: the solid cylinder gives 18 nodes (2 rings of 8 plus 2
            // centres), and the hollow one gives 4 rings of 8. A Template on its own builds
            // nothing. The TemplatedItem case names 'T' for a template called 't' and still builds
            // the box.
            AuxiliaryInfo ai = Load(item);

            Assert.NotNull(ai);
            Assert.Equal(nodes, ai.AuxNodes.Count);
            Assert.Equal(elements, ai.AuxElems.Count);
            Assert.Equal(panels, ai.AuxPanels.Count);
        }

        // The loader refuses a file the schema rejects (an element the serializer alone would
        // skip) or that names a colour it can't read. A missing file: ManagerReloadsOnlyWhenTheFileChanges.
        [Fact]
        public void LoadRefusesFileTheSchemaRejectsOrWithUnreadableColour()
        {
            // Sphere is not an item kind, so the schema fails the whole file and Load returns null
            // instead of skipping the item.
            Assert.Null(Load("<Sphere Centre='0 0 0' />"));
            // Goes through the manager, which gives null for a file it cannot load.
            Assert.Null(ProfileFileManager.GetProfileFile(Write(OneBox.Replace("/>", "Colour='NoSuchColour' />"))));
        }

        // An item with bad values is left out; the rest of the profile still loads, and compiles
        // and decompiles back to the same panels.
        [Theory]
        [InlineData("<PolyMesh Positions='0 0 0 1 0 0 0 1 0' Indices='0 1 2 0' />")]
        [InlineData("<LineMesh Positions='0 0 0 1 0 0' Indices='0 1' />")]
        [InlineData("<Quad Positions='0 0 0 1 0 0' />")]
        [InlineData("<Rotate Axis='0 1' Angle='90' />")]
        [InlineData("<Cylinder Centre='0 0' Axis='0 0 1' Height='2' OuterDiameter='1' Segments='8' />")]
        [InlineData("<Cylinder Centre='0 0 0' Axis='0 0 1' Height='2' OuterDiameter='1' Segments='2' />")]
        [InlineData("<TemplatedItem TemplateName='nothing' />")]
        [InlineData("<Template Name='loop'><TemplatedItem TemplateName='loop' /></Template><TemplatedItem TemplateName='loop' />")]
        public void InvalidItemIsSkippedAndTheRestLoads(string badItem)
        {
            // Each bad item sits after a valid box. The box's 8 nodes and 12 panels must come
            // through alone, which shows the bad item added no geometry and did not stop the rest.
            // The cases include vectors with two numbers, too few segments, an unknown template
            // and a template that uses itself.
            ProfileFile pf = new ProfileFile(Write(OneBox + badItem));
            AuxiliaryInfo ai = pf.AuxiliaryInfo;

            Assert.NotNull(ai);
            Assert.Equal(8, ai.AuxNodes.Count);
            Assert.Equal(12, ai.AuxPanels.Count);
            // The skipped item must not break the binary form either: the round trip keeps all 12
            // panels.
            Assert.Equal(12, ProfileFile.Decompile(pf.Compile()).AuxiliaryInfo.AuxPanels.Count);
        }

        [Fact]
        public void ColourAndOpacityAreInheritedUnlessTheItemSetsThem()
        {
            // Each quad here yields two panels, so panels 1, 3 and 5 are the first panel of each
            // quad. The line is element 1.
            AuxiliaryInfo ai = Load(
                "<Quad Positions='0 0 0 1 0 0 1 1 0' />" +
                "<Quad Positions='0 0 0 1 0 0 1 1 0' Colour='#00FF00' Opacity='0' />" +
                "<Group Colour='Red'><Quad Positions='0 0 0 1 0 0 1 1 0' /></Group>" +
                "<Line Positions='0 0 0 1 0 0' />",
                "Colour='Blue' Opacity='50'");

            // The plain quad sets nothing, so it takes the body's Blue at Opacity 50.
            Assert.Equal(new BRANELORColour(127, 0, 0, 255), ai.AuxPanels[1].Colour);
            // An item's own Colour and Opacity override the body's, even at Opacity 0.
            Assert.Equal(new BRANELORColour(0, 0, 255, 0), ai.AuxPanels[3].Colour);
            // The Group's Red replaces the body colour but keeps the body opacity.
            Assert.Equal(new BRANELORColour(127, 255, 0, 0), ai.AuxPanels[5].Colour);
            // AuxPanelSections maps each distinct colour to the panel numbers that use it. The
            // three quads have three different colours, so there are three sections.
            Assert.Equal(new[] { 1, 2 }, ai.AuxPanelSections[ai.AuxPanels[1].Colour]);
            Assert.Equal(3, ai.AuxPanelSections.Count);
            // Line elements inherit the body colour and opacity just as panels do.
            Assert.Equal(new BRANELORColour(127, 0, 0, 255), ai.AuxElems[1].Colour);
        }

        [Fact]
        public void TransformsApplyInnermostFirst()
        {
            AuxiliaryInfo ai = Load(
                "<Translate Offset='5 0 0'><Rotate Axis='0 0 1' Angle='90'><Scale ScaleX='2' ScaleY='1' ScaleZ='1'>" +
                "<Line Positions='0 0 0 1 0 0' /></Scale></Rotate></Translate>" +
                "<Cylinder Centre='0 0 0' Axis='0 1 0' Height='4' OuterDiameter='1' Segments='8' />" +
                "<Cylinder Centre='0 0 0' Axis='-1 1 0' Height='4' OuterDiameter='1' Segments='8' />");

            // Worked trace for the line end (1,0,0): Scale doubles X to (2,0,0), Rotate by 90
            // degrees about Z gives (0,2,0), and Translate gives (5,2,0). Any other order would
            // give a different point.
            BRANELORPos end = ai.AuxNodes[ai.AuxElems[1].Node2].Location;
            Assert.Equal(5, end.X, 9);
            Assert.Equal(2, end.Y, 9);
            Assert.Equal(0, end.Z, 9);
            // The cylinder is built along +X and turned onto its axis: its top centre (node 2 + 17)
            // lands on +Y, and the second one's (node 20 + 17) on its axis towards -X.
            BRANELORPos top = ai.AuxNodes[19].Location;
            // The first cylinder's centre is the origin, so its top centre sits half of Height 4
            // up its axis, at (0,2,0).
            Assert.Equal(0, top.X, 9);
            Assert.Equal(2, top.Y, 9);
            // The second axis (-1,1,0) normalised, times a half height of 2, gives an X of -2/√2 =
            // -√2.
            Assert.Equal(-Math.Sqrt(2), ai.AuxNodes[37].Location.X, 9);
        }

        [Fact]
        public void NumbersReadTheSameUnderAnyCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal mark. If the reader followed the current culture,
            // '1.5' and '0.5' would not read as these values.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The commas in Positions act as separators between numbers, like spaces, so the
                // line still has 2 points and 0.5 is read with a dot.
                AuxiliaryInfo ai = Load("<Line Positions='0,0,0, 0.5,0,0' /><Box Centre='0 0 0' Height='1.5' Width='1' Breadth='1' />");

                Assert.Equal(1.5, ai.Height, 9);
                // Node 2 is the line's second point. The line comes first, so its nodes are 1 and
                // 2.
                Assert.Equal(0.5, ai.AuxNodes[2].Location.X, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DecompiledPointsReadBackUnderAnyCulture()
        {
            var ms = new MemoryStream();
            new Polygon("0 0 0 0.5 0 0 1 1 0").Compile(ms);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var back = new Polygon();
                int offset = 0;
                Assert.True(back.Decompile(ms.ToArray(), ref offset, (int)ms.Length));

                Assert.Equal("0 0 0 0.5 0 0 1 1 0", back.Positions);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // Job 2: compile to the binary form and decompile it back.
        [Fact]
        public void CompileAndDecompileGiveTheSameGeometry()
        {
            ProfileFile pf = new ProfileFile(Write(EveryKind, "Colour='Yellow' Opacity='80'"));

            byte[] compiled = pf.Compile();
            ProfileFile back = ProfileFile.Decompile(compiled);

            Assert.NotEmpty(compiled);
            Assert.NotNull(back);
            AuxiliaryInfo a = pf.AuxiliaryInfo, b = back.AuxiliaryInfo;
            Assert.Equal(a.AuxNodes.Values.Select(n => n.Location), b.AuxNodes.Values.Select(n => n.Location));
            Assert.Equal(a.AuxElems.Values.Select(e => e.Colour), b.AuxElems.Values.Select(e => e.Colour));
            Assert.Equal(a.AuxPanels.Values.Select(p => p.Colour), b.AuxPanels.Values.Select(p => p.Colour));
        }

        [Fact]
        public void DecompileRefusesWhatIsNotACompiledProfile()
        {
            var gz = new MemoryStream();
            // Valid gzip data whose content is not a compiled profile. The other two inputs are
            // bytes that are too short and a real compiled profile cut in half. All three must
            // give null, not an exception.
            using (var z = new GZipStream(gz, CompressionMode.Compress, true))
                z.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 8);
            byte[] compiled = new ProfileFile(Write(OneBox)).Compile();

            Assert.Null(ProfileFile.Decompile(gz.ToArray()));
            Assert.Null(ProfileFile.Decompile(new byte[] { 1, 2, 3 }));
            Assert.Null(ProfileFile.Decompile(compiled.Take(compiled.Length / 2).ToArray()));
        }

        // Job 3: the flat binary profile info, written and read back, and the text dump.
        [Fact]
        public void BinaryProfileInfoIsScaledWrittenAndReadBack()
        {
            AuxiliaryInfo ai = Load("<Box Centre='0 0 0' Height='2' Width='1' Breadth='1' /><Line Positions='0 0 0 0 0 1' />");

            // Worked scaling: Height 2 scaled to 4 gives a factor of 2. The box spans X from -1 to
            // 1 before scaling, so it spans 8 to 12 after scaling and the offset of 10.
            BinaryProfileInfo bpi = ai.GenerateBPI(new BRANELORPos(4, 0, 0), new BRANELORPos(10, 0, 0));
            var stream = new MemoryStream();
            bpi.Write(stream);
            BinaryProfileInfo read = BinaryProfileInfo.Read(new BinaryReader(new MemoryStream(stream.ToArray())));

            // Each of the 12 panels gets its own 3 vertices, so there are 36, plus 2 vertices for
            // the line.
            Assert.Equal(12 * 3 + 2, read.Vertices.Count);
            Assert.Equal(12, read.Polygons.Count);
            Assert.Equal(1, read.Lines.Count);
            // Height 2 scaled to 4 gives a factor 2 on every axis (only X given), then offset 10.
            Assert.Equal(12, read.Vertices.Max(v => v.Position.X), 9);
            Assert.Equal(8, read.Vertices.Min(v => v.Position.X), 9);
            // The highest Z comes from the line end (0,0,1) doubled. The box reaches only 1.
            Assert.Equal(2, read.Vertices.Max(v => v.Position.Z), 9);
            Assert.Equal(bpi.Vertices.Select(v => v.Colour), read.Vertices.Select(v => v.Colour));
            // Forty zero bytes are not a BinaryProfileInfo, so Read must return null.
            Assert.Null(BinaryProfileInfo.Read(new BinaryReader(new MemoryStream(new byte[40]))));
        }

        [Fact]
        public void SetSizeKeepsAFlatAxisFlat()
        {
            AuxiliaryInfo ai = Load("<Quad Positions='0 0 0 1 0 0 1 1 0 0 1 0' />");

            // The quad has no extent in Z. Resizing must not stretch that zero extent into a
            // nonzero size, while node 3 at (1,1,0) doubles to (2,2,0).
            ai.SetSize(2, 2, 1);

            Assert.Equal(new BRANELORPos(2, 2, 0), ai.AuxNodes[3].Location);
            Assert.Equal(0, ai.Width);
        }

        [Fact]
        public void DumpListsNodesElementsPanelsAndSections()
        {
            string dump = Path.Combine(_dir, "dump.txt");

            new ProfileFile(Write("<Polygon Positions='0 0 0 1 0 0 1 1 0' Colour='Red' /><Line Positions='0 0 0 1 0 0' />")).Dump(dump);

            string[] lines = File.ReadAllLines(dump);
            // The first line of the dump is skipped. Node lines are a 1-based number, then X, Y
            // and Z separated by tabs.
            Assert.Equal(new[] { "Nodes", "1\t0\t0\t0", "2\t1\t0\t0", "3\t1\t1\t0" }, lines.Skip(1).Take(4));
            // The line element joins nodes 4 and 5, numbered after the polygon's three nodes.
            Assert.Contains("1\t4\t5", lines);
            Assert.Contains("1\t1\t2\t3", lines);
            // The section for Red lists its colour as three comma-separated numbers after two
            // spaces.
            Assert.Contains("  255,0,0", lines);
            Assert.Equal("NEW FIGURE END OF LIST", lines.Last());
        }

        // Job 4: the standard profiles beside the assembly, by name.
        [Theory]
        [InlineData("BUOYS ANCHOR P")]
        [InlineData("DIVE CHAMBER P")]
        [InlineData("ENVELOPE CAGE P")]
        [InlineData("LIFT CAGE P")]
        [InlineData("plans")]
        [InlineData("SPREADER P")]
        [InlineData("KITE P")]
        [InlineData("NET CAGE")]
        [InlineData("AUTOCAGE CAGE A2")]
        [InlineData("AUTOCAGE CAGE A3")]
        [InlineData("TOP NET PATTERN")]
        [InlineData("MOORING OPTIONS")]
        [InlineData("Standard Point File")]
        public void StandardProfileLoadsByName(string name)
        {
            // Copies the standard profiles first, because GetStandardProfileFile looks beside the
            // loaded assembly.
            ShipProfileFilesBesideShadowCopy();
            ProfileFile pf = ProfileFileManager.GetStandardProfileFile(name);

            Assert.NotNull(pf);
            Assert.NotEmpty(pf.AuxiliaryInfo.AuxPanels);
        }

        // The test runner may load the assembly from a shadow copy; the standard profiles the
        // build ships beside it are copied there, where the code looks for them.
        private static void ShipProfileFilesBesideShadowCopy()
        {
            // CodeBase is the location the assembly was built to, and Location is where it was
            // loaded from. The two differ when the runner loads a shadow copy.
            var assembly = typeof(ProfileFile).Assembly;
            string built = Path.Combine(Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath), "Profile Files");
            string loaded = Path.Combine(Path.GetDirectoryName(assembly.Location), "Profile Files");
            // When the assembly was loaded in place, the files are already there and nothing is
            // copied.
            if (string.Equals(Path.GetFullPath(built), Path.GetFullPath(loaded), StringComparison.Ordinal))
                return;
            Directory.CreateDirectory(loaded);
            foreach (string file in Directory.GetFiles(built, "*.prf"))
                File.Copy(file, Path.Combine(loaded, Path.GetFileName(file)), true);
        }

        [Fact]
        public void UnknownStandardNameGivesNoProfile()
        {
            Assert.Null(ProfileFileManager.GetStandardProfileFile("DRILLSHIP"));
        }

        [Fact]
        public void ManagerReloadsOnlyWhenTheFileChanges()
        {
            string path = Write(OneBox);

            ProfileFile first = ProfileFileManager.GetProfileFile(path);
            // An unchanged file returns the very same cached object.
            Assert.Same(first, ProfileFileManager.GetProfileFile(path));

            // This body has no XML declaration and holds two boxes, so the reload must show 16
            // nodes.
            File.WriteAllText(path, "<Body>" + OneBox + OneBox + "</Body>");
            // Moves the write time a minute ahead, so the change is detected even when both writes
            // fall within the file system's time resolution.
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(1));
            ProfileFile second = ProfileFileManager.GetProfileFile(path);

            Assert.NotSame(first, second);
            Assert.Equal(16, second.AuxiliaryInfo.AuxNodes.Count);
            File.Delete(path);
            // Once the file is gone, the manager returns null rather than the cached profile.
            Assert.Null(ProfileFileManager.GetProfileFile(path));
        }
    }
}
