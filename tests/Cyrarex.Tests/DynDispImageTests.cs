/*
 * Exercises the display-model API. A model from NewModel is filled with nodes, elements, labels, a
 * set, a point mass, a boundary node, a vessel and profiles, then finalised and deleted.
 * Positional-update frames are filled, scaled against reference positions and handed to a model.
 * Camera details go through an XML round trip, interpolation and comparison. Each fact that
 * creates a model deletes it before it ends.
 */
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using BRANELOR.Cyrarex.DynDispImage;
using BRANELOR.Cyrarex.Util;
using Xunit;

namespace Cyrarex.Tests
{
    /// <summary>
    /// The display-model jobs of 001 that run under Mono: building a model through the renderer
    /// stand-in (stubs/BRANELORDynDisp, copied beside the assembly), a per-frame positional update,
    /// and camera details.
    /// </summary>
    public class DynDispImageTests
    {
        /// <summary>
        /// Each call gives a fresh model, so the facts share no model state; the build test adds
        /// exactly as many of each item as the comment below lists.
        /// </summary>
        private static BRANELORDynDispModel NewModel()
        {
            // 3 elements, 4 nodes, 1 set, 1 vessel, 2 node labels, 1 element label, 1 profile line.
            return new BRANELORDynDispModel(3, 4, 0, 0, 0, 0, 1, 1, 0, 1, 0, 0, 1, 1, 2, 1, 0, 0, 1, 0, 0);
        }

        [Fact]
        public void BuildModel_AddsContentsFinalizesAndDeletes()
        {
            var model = NewModel();
            Assert.True(model.IsValidModel);

            Assert.True(model.DefineWaterDepth(100f));
            // The nodes form a vertical column at z = -25 * (n - 1), giving 0, -25, -50 and -75.
            for (int n = 1; n <= 4; n++)
                Assert.True(model.AddNode(n, 0f, 0f, -25f * (n - 1), 0));
            // Element e joins node e to node e + 1, so the three elements chain the four nodes as
            // 1-2, 2-3 and 3-4.
            for (int e = 1; e <= 3; e++)
                Assert.True(model.AddElement(e, e, e + 1, 0.3f, 2));
            Assert.True(model.AddNodeLabel("Top", 1));
            Assert.True(model.AddNodeLabel("Bottom", 4));
            Assert.True(model.AddElementLabel("Riser", 1));
            // The count argument 3 matches the length of the member array.
            Assert.True(model.AddElementSet("RiserSet", 3, new[] { 1, 2, 3 }));
            Assert.True(model.AddPointMass(2));
            Assert.True(model.AddBoundaryNode(4));
            Assert.True(model.AddVessel("Ship", 0f, 0f, 0f, 10f, 0f, 0f));
            Assert.True(model.AddProfileLine(1, 1, 0f, 0f, 0f, 10f, 0f, 0f, 3));
            Assert.True(model.AddProfilePoly(1, 1, 0f, 0f, 0f, 10f, 0f, 0f, 0f, 5f, 0f, 3));
            Assert.True(model.SetProfilePositions(1, new float[3], new float[9], 0, new float[0], new float[0]));
            Assert.True(model.SetElementColourTable(new[] { 0xFF0000, 0x00FF00, 0x0000FF }));
            Assert.True(model.DefineUnitSystem(0));
            // The flag stays false after every add and turns true only once
            // FinalizeModelDefinition succeeds. After that, the set added earlier reads back at
            // zero-based index 0.
            Assert.False(model.IsModelDefinitionFinalised);

            Assert.True(model.FinalizeModelDefinition());

            Assert.True(model.IsModelDefinitionFinalised);
            Assert.Equal(1, model.GetNumElementSets());
            Assert.Equal("RiserSet", model.GetElementSetName(0));
            Assert.True(model.DeleteModel());
            // After DeleteModel the id reads -1.
            Assert.Equal(-1, model.ModelId);
        }

        [Fact]
        public void PositionalUpdate_ScalesDisplacementsAndPacksFrames()
        {
            var frame = new ModelPositionalUpdate(1.5, 0.1, 1.0, new Extents3D(0, 10, 0, 10, -50, 0));
            frame.AddNodeInfo(1, 12, 0, -10, 0);
            frame.AddNodeInfo(2, 10, 3, -20, 1);
            frame.AddAuxNodeInfo(10, 0, 0, 0);
            frame.AddVesselInfo(1, "Ship", 0, 0, 0, 1, 0, 0);
            frame.AddVesselProfilePosition(0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1);
            frame.AddFlatGuideInfo(1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 2, 3);
            frame.AddAuxElemColour(5, 7);
            // Reference positions, one row per node: [node, axis].
            var reference = new float[,] { { 10, 0, -10 }, { 10, 0, -20 } };

            // Each axis becomes reference + (current - reference) * factor, with factors 5, 5 and
            // 1 for x, y and z. The result is indexed [axis, node], the transpose of the
            // reference's [node, axis]. So positions[1,1] is node 2's y, 0 + (3 - 0) * 5 = 15, and
            // positions[2,1] is node 2's z, -20 + 0 * 1 = -20.
            frame.ScaleDisplacementsRelative(reference, 5, 5, 1);

            Assert.True(frame.DisplacementsScaled);
            float[,] positions = frame.GetNodalPositions();
            Assert.Equal(20f, positions[0, 0]);   // 10 + (12 - 10) * 5
            Assert.Equal(15f, positions[1, 1]);   // 0 + (3 - 0) * 5
            Assert.Equal(-20f, positions[2, 1]);

            var model = NewModel();
            var second = new ModelPositionalUpdate(1.6, 0.1, 1.0, new Extents3D(0, 10, 0, 10, -50, 0));
            second.AddNodeInfo(1, 12, 0, -10, 0);
            second.AddNodeInfo(2, 10, 3, -20, 1);
            second.AddAuxNodeInfo(10, 0, 0, 0);
            // The scaled frame and the unscaled second frame are passed with a count of 2; the
            // fact then checks only that the model still deletes.
            model.SetFrameInfo(new[] { frame, second }, 2);
            Assert.True(model.DeleteModel());
        }

        [Fact]
        public void PositionalUpdate_UnitFactorsOrMismatchedReferenceLeaveNodesAlone()
        {
            var frame = new ModelPositionalUpdate(0, 0.1, 1.0, new Extents3D(0, 1, 0, 1, 0, 1));
            frame.AddNodeInfo(1, 12, 0, 0, 0);

            // None of these three calls scales anything. The first has all factors 1, the second
            // gives two reference rows for one node, and the third passes no reference. So the
            // flag stays false and x stays 12.
            frame.ScaleDisplacementsRelative(new float[,] { { 10, 0, 0 } }, 1, 1, 1);
            frame.ScaleDisplacementsRelative(new float[,] { { 10, 0, 0 }, { 0, 0, 0 } }, 5, 5, 5);
            frame.ScaleDisplacementsRelative(null, 5, 5, 5);

            Assert.False(frame.DisplacementsScaled);
            Assert.Equal(12f, frame.GetNodalPositions()[0, 0]);
        }

        /// <summary>
        /// Only eyePointX and the perspective flag differ between cameras. worldM41 is the same at
        /// both ends, so interpolation can be checked on a value that must not change.
        /// </summary>
        private static BRANELORDynDispViewCameraDetails Camera(float eyeX, bool perspective)
        {
            return new BRANELORDynDispViewCameraDetails
            {
                eyePointX = eyeX, eyePointY = 2.5f, eyePointZ = -3.25f,
                lookPointX = 0.125f, lookPointY = 1f, lookPointZ = 0f,
                bViewPerspective = perspective, currentExtView = 42.5f,
                worldM11 = 1f, worldM22 = 1f, worldM33 = 1f, worldM44 = 1f, worldM41 = 1234.567f
            };
        }

        [Fact]
        public void Camera_SavesLoadsInterpolatesAndCompares()
        {
            var start = Camera(0.5f, true);
            var end = Camera(0.75f, false);

            XElement xml = start.Serialize();
            var loaded = BRANELORDynDispViewCameraDetails.Deserialize(xml);
            // The loaded copy equals the original and differs from end, which has a different eye
            // x and perspective flag.
            Assert.True(loaded.Equals(start));
            Assert.False(loaded.Equals(end));

            // At t = 0.5 the eye x is 0.5 + (0.75 - 0.5) * 0.5 = 0.625. worldM41 stays 1234.567,
            // and the perspective flag comes out as end's false.
            var half = BRANELORDynDispViewCameraDetails.Interpolate(start, end, 0.5f);
            Assert.Equal(0.625f, half.eyePointX);
            Assert.Equal(1234.567f, half.worldM41);
            Assert.False(half.bViewPerspective);
            Assert.False(half.IsEmpty());
        }

        [Fact]
        public void Camera_LoadIgnoresUserCultureAndOtherElements()
        {
            var camera = Camera(0.5f, true);
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so values such as 2.5 and -3.25 must still
                // load equal under it.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.True(BRANELORDynDispViewCameraDetails.Deserialize(camera.Serialize()).Equals(camera));
            }
            finally
            {
                // The culture is restored in finally, so a failed assertion does not leave de-DE
                // set for later tests on this thread.
                Thread.CurrentThread.CurrentCulture = saved;
            }

            // A Camera element holding only currentExtView="3" is not read into the result, which
            // is empty with currentExtView still 0.
            var other = BRANELORDynDispViewCameraDetails.Deserialize(new XElement("Camera", new XAttribute("currentExtView", "3")));
            Assert.True(other.IsEmpty());
            Assert.Equal(0f, other.currentExtView);
        }
    }
}
