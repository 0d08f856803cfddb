using System;
using System.Globalization;
using BRANELOR.Cyrarex.DynDispImage;
using BRANELOR.Cyrarex.Util;

namespace Cyrarex.Example
{
    /// <summary>
    /// display NODES [SCALE]: builds a display model of a vertical line of NODES nodes 10 m apart
    /// through the renderer (its stand-in under Mono), sends one frame with each node moved 0.1 m
    /// per node in X, its displacements scaled by SCALE (default 10) relative to the start, and
    /// prints a camera half way between two views.
    /// </summary>
    internal static class DisplayCommands
    {
        public static int Display(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out int nodes) || nodes < 2)
            {
                Console.WriteLine("usage: Cyrarex.Example display NODES [SCALE]   (NODES >= 2)");
                return 1;
            }
            double scale = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 10.0;

            // 1. The display model.
            var model = new BRANELORDynDispModel(nodes - 1, nodes, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 1, 1, 1, 0, 0, 0, 0, 0, 0);
            if (!model.IsValidModel)
            {
                Console.WriteLine("no renderer: BRANELORDynDisp could not be loaded");
                return 2;
            }
            bool ok = model.DefineWaterDepth(10f * nodes);
            var elements = new int[nodes - 1];
            for (int n = 1; n <= nodes; n++)
                ok &= model.AddNode(n, 0f, 0f, -10f * (n - 1), 0);
            for (int e = 1; e < nodes; e++)
            {
                ok &= model.AddElement(e, e, e + 1, 0.5f, 1);
                elements[e - 1] = e;
            }
            ok &= model.AddNodeLabel("Hang-off", 1);
            ok &= model.AddElementSet("Line", elements.Length, elements);
            ok &= model.AddBoundaryNode(nodes);
            ok &= model.AddVessel("Vessel", 0f, 0f, 0f, 0f, 0f, 0f);
            ok &= model.FinalizeModelDefinition();
            Console.WriteLine("model {0}: {1} nodes, {2} elements, contents accepted: {3}, finalized: {4}",
                model.ModelId, nodes, nodes - 1, ok, model.IsModelDefinitionFinalised);
            for (int s = 0; s < model.GetNumElementSets(); s++)
                Console.WriteLine("element set {0}: {1}", s, model.GetElementSetName(s));

            // 2. One frame, displacements scaled relative to the start positions.
            var frame = new ModelPositionalUpdate(1.0, 0.1, 1.0, new Extents3D(0, 0.1 * nodes, 0, 0, -10.0 * nodes, 0));
            var start = new float[nodes, 3];
            for (int n = 0; n < nodes; n++)
            {
                start[n, 2] = -10f * n;
                frame.AddNodeInfo(n + 1, 0.1 * n, 0, -10.0 * n, 0);
            }
            frame.AddVesselInfo(1, "Vessel", 0, 0, 0, 1, 0, 0);
            frame.ScaleDisplacementsRelative(start, scale, scale, scale);
            float[,] positions = frame.GetNodalPositions();
            Console.WriteLine("frame t={0}: displacements scaled: {1}", frame.Time.ToString(CultureInfo.InvariantCulture), frame.DisplacementsScaled);
            for (int n = 0; n < nodes; n++)
                Console.WriteLine("node {0}: {1} {2} {3}", n + 1,
                    positions[0, n].ToString(CultureInfo.InvariantCulture),
                    positions[1, n].ToString(CultureInfo.InvariantCulture),
                    positions[2, n].ToString(CultureInfo.InvariantCulture));
            model.SetFrameInfo(new[] { frame }, 1);

            // 3. A camera half way between a plan-like and a side-like view.
            var from = new BRANELORDynDispViewCameraDetails { eyePointZ = 100f, worldM11 = 1f, worldM22 = 1f, worldM33 = 1f, worldM44 = 1f, currentExtView = 50f };
            var to = new BRANELORDynDispViewCameraDetails { eyePointY = -100f, worldM11 = 1f, worldM23 = 1f, worldM32 = -1f, worldM44 = 1f, currentExtView = 50f };
            var half = BRANELORDynDispViewCameraDetails.Interpolate(from, to, 0.5f);
            Console.WriteLine(half.Serialize());
            Console.WriteLine("reloaded equal: {0}", BRANELORDynDispViewCameraDetails.Deserialize(half.Serialize()).Equals(half));

            model.DeleteModel();
            return ok ? 0 : 2;
        }
    }
}
