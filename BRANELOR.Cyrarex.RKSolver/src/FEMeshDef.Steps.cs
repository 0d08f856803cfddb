using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.RKSolver.Seabed;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// The steps that GeneratePreLinesItems, GenerateElementProperties and Generate (FEMeshDef.cs)
    /// run, each handing on to the pieces (FEMeshDef.CablesNodesSets, .GeometricSets, .TaperAndHydroSets, .FluidStressCoatingWaterSeabed, .GuideSurfaceProperties, .GuideSurfacesRestraintsVessels, FEMeshDef_VisualisationObjects) that
    /// read that part of the keyword file. Steps with no part in a model description (initial
    /// conditions, analysis settings, output requests) read nothing.
    /// </summary>
    public partial class FEMeshDef
    {
        #region GeneratePreLinesItems

        /// <summary>The sets that mark out groups of elements.</summary>
        private void GeneratedElementDeliniatorDefinition(IModelDescription modelDesc)
        {
            ProcessSets(modelDesc);
        }

        /// <summary>The cables (line types) and the nodes placed along them.</summary>
        private void GeneratedLineTypeDefinition(IModelDescription modelDesc)
        {
            ProcessCables(modelDesc);
            ProcessNodes(modelDesc);
        }

        /// <summary>The seabed the lines rest on; seabed files are found beside the keyword file.</summary>
        private void GenerateLineBeamItemCandidate(IModelDescription modelDesc, string keywordFilePath)
        {
            HelpFillSeabed(modelDesc, keywordFilePath);
        }

        /// <summary>The water the lines lie in: depth, density and gravity, then the currents.</summary>
        private void GenerateLineSoilItems(IModelDescription modelDesc)
        {
            HelpFillWaterInfo(modelDesc);
            HelpFillCurrentSets(modelDesc);
        }

        #endregion

        #region GenerateElementProperties

        /// <summary>The stress properties of the element sets.</summary>
        private void GenerateSoilItems_ModelDesc(IModelDescription modelDesc)
        {
            HelpFillElementSetLoadedStress(modelDesc);
        }

        private void GenerateHydroItems_ModelDesc(IModelDescription modelDesc)
        {
            setHydrodynamicSet(modelDesc);
        }

        /// <summary>The internal fluid and the coatings, which set an element's buoyancy.</summary>
        private void GenerateBuoyancyItems_ModelDesc(IModelDescription modelDesc)
        {
            setInternalFluidSet(modelDesc);
            HelpFillElementSetCoating(modelDesc);
        }

        /// <summary>The geometric (beam) sets.</summary>
        private void GenerateBeamItems_ModelDesc(IModelDescription modelDesc)
        {
            ProcessGeomSets(modelDesc);
        }

        /// <summary>The vessels (hulls) and their data.</summary>
        private void GenerateHullItems_ModelDesc(IModelDescription modelDesc)
        {
            AddAllVessels(modelDesc);
            AddVesselData(modelDesc);
        }

        /// <summary>The guide surfaces that lines come into contact with.</summary>
        private void GenerateConnectorItems_ModelDesc(IModelDescription modelDesc)
        {
            AddGuideSurfaces(modelDesc);
        }

        #endregion

        #region Generate

        /// <summary>The colours that elements and sets are drawn in.</summary>
        private void GenerateElementPropList(IModelDescription modelDesc)
        {
            AddColoursRequired(modelDesc);
        }

        /// <summary>
        /// The element properties are given before the lines are meshed (GeneratePreLinesItems
        /// runs GenerateElementProperties), so they are not read twice.
        /// </summary>
        private void GenerateElementProps(IModelDescription modelDesc)
        {
        }

        /// <summary>Node sets are read with the element sets (ProcessSets, in GeneratePreLinesItems).</summary>
        private void GenerateNodeSets(IModelDescription modelDesc)
        {
        }

        /// <summary>Element sets are read once, in GeneratePreLinesItems (ProcessSets).</summary>
        private void GenerateElementSets(IModelDescription modelDesc)
        {
        }

        private void GenerateBoundaryConditions(IModelDescription modelDesc)
        {
            AddAllBoundaryConditions(modelDesc);
        }

        private void GenerateStaticLoads(IModelDescription modelDesc)
        {
            AddAllPointMasses(modelDesc);
            AddAllPointBuoyancies(modelDesc);
            AddAllPointLoads(modelDesc);
        }

        /// <summary>Vessel motions are read with the hulls (GenerateHullItems_ModelDesc).</summary>
        private void GenerateDynamicLoads(IModelDescription modelDesc)
        {
        }

        /// <summary>Initial conditions have no part in a model description.</summary>
        private void GenerateInitialConditions(IModelDescription modelDesc)
        {
        }

        /// <summary>Analysis settings have no part in a model description.</summary>
        private void GenerateAnalysisSettings(IModelDescription modelDesc)
        {
        }

        /// <summary>Output requests have no part in a model description.</summary>
        private void GenerateOutputRequests(IModelDescription modelDesc)
        {
        }

        #endregion

        #region Seabed profiles given in the keyword file

        /// <summary>A 2D seabed profile: each line's numbers give one point (distance, depth).</summary>
        private void HelpFillLinearSeabed2D(KeywordStorage profile, IModelDescription targetDescription)
        {
            List<float[]> points = ReadProfilePoints(profile, 2);
            if (points.Count == 0)
            {
                return;
            }
            float[,] table = new float[points.Count, 2];
            for (int i = 0; i < points.Count; i++)
            {
                table[i, 0] = points[i][0];
                table[i, 1] = points[i][1];
            }
            targetDescription.AddSeabed(table);
        }

        /// <summary>A 3D seabed profile: each line's numbers give one point (x, y, z), meshed linearly.</summary>
        private void HelpFillLinearSeabed3D(KeywordStorage profile, IModelDescription targetDescription)
        {
            List<float[]> points = ReadProfilePoints(profile, 3);
            if (points.Count == 0)
            {
                return;
            }
            SeabedFile seabed = new SeabedFile(SeabedFile.SeabedType.Type3D);
            string[][] text = points.Select(p => p.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
            if (seabed.SetSeabedPoints(text))
            {
                targetDescription.AddSeabedLinear3D(seabed, 0.0);
            }
        }

        /// <summary>The first count numeric entries of each line that has that many.</summary>
        private static List<float[]> ReadProfilePoints(KeywordStorage profile, int count)
        {
            List<float[]> points = new List<float[]>();
            foreach (KeywordLineStorage line in profile.GetMatchedLineList())
            {
                float[] values = line.Content.Where(e => e.EvaluatedValueAsFloat.HasValue)
                                             .Select(e => (float)e.EvaluatedValueAsFloat.Value).Take(count).ToArray();
                if (values.Length == count)
                {
                    points.Add(values);
                }
            }
            return points;
        }

        #endregion

        #region Guide surfaces given as boxes

        private void CreateGuideSurfaceGauge(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            CreateGuideSurfaceFromBox(visDef, entries, FlexKnownKeywords.GAUGE_FLOW, false, ref entryCounter, ref haveAll);
        }

        private void CreateGuideSurfaceWakeAlign(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            CreateGuideSurfaceFromBox(visDef, entries, FlexKnownKeywords.WAKE_ALIGNMENT, false, ref entryCounter, ref haveAll);
        }

        private void CreateGuideSurfaceVortexInducedMotion(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            CreateGuideSurfaceFromBox(visDef, entries, FlexKnownKeywords.VORTEX_INDUCED_MOTION, false, ref entryCounter, ref haveAll);
        }

        private void CreateGuideSurfaceMooringMesh(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            CreateGuideSurfaceFromBox(visDef, entries, FlexKnownKeywords.MOORING_MESH, false, ref entryCounter, ref haveAll);
        }

        private void CreateGuideSurfaceBlade(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            CreateGuideSurfaceFromBox(visDef, entries, FlexKnownKeywords.BLADE, true, ref entryCounter, ref haveAll);
        }

        private void CreateGuideSurfaceTower(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            CreateGuideSurfaceFromBox(visDef, entries, FlexKnownKeywords.TOWER, true, ref entryCounter, ref haveAll);
        }

        /// <summary>
        /// Reads a box surface as the wave gauge (bounds, translation and angle; the FSI_ entries
        /// and a name for the FSI kinds) and adds it when its own keyword has a value and every
        /// required entry is there. The element size is optional.
        /// </summary>
        private static void CreateGuideSurfaceFromBox(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, string kindKey, bool isFsi,
                                                      ref int entryCounter, ref bool haveAll)
        {
            string name = null;
            if (isFsi)
            {
                name = entries.ContainsKey(FlexKnownKeywords.FSI_NAME) ? entries.ItemOrDefault(FlexKnownKeywords.FSI_NAME).EvaluatedValue : string.Empty;
                if (string.IsNullOrEmpty(name)) return;
            }
            string[] keys = isFsi
                ? new[] { FlexKnownKeywords.FSI_X_MIN, FlexKnownKeywords.FSI_X_MAX, FlexKnownKeywords.FSI_Y_MIN, FlexKnownKeywords.FSI_Y_MAX, FlexKnownKeywords.FSI_Z_MIN, FlexKnownKeywords.FSI_Z_MAX, FlexKnownKeywords.FSI_TRS_X, FlexKnownKeywords.FSI_TRS_Y, FlexKnownKeywords.FSI_TRS_Z, kindKey, FlexKnownKeywords.FSI_ANGLE }
                : new[] { FlexKnownKeywords.X_MIN, FlexKnownKeywords.X_MAX, FlexKnownKeywords.Y_MIN, FlexKnownKeywords.Y_MAX, FlexKnownKeywords.Z_MIN, FlexKnownKeywords.Z_MAX, FlexKnownKeywords.TRS_X, FlexKnownKeywords.TRS_Y, FlexKnownKeywords.TRS_Z, kindKey, FlexKnownKeywords.ANGLE };
            double[] v = new double[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                KeywordEntryStorage attr = entries.ItemOrDefault(keys[i]);
                if (attr != null && attr.EvaluatedValueAsFloat.HasValue)
                    v[i] = (float)attr.EvaluatedValueAsFloat;
                else
                    haveAll = false;
            }
            double elementSize = 0.1;
            KeywordEntryStorage sizeAttr = entries.ItemOrDefault(isFsi ? FlexKnownKeywords.FSI_ELEMENT_SIZE : FlexKnownKeywords.ELEMENT_SIZE);
            if (sizeAttr != null && sizeAttr.EvaluatedValueAsFloat.HasValue)
                elementSize = (float)sizeAttr.EvaluatedValueAsFloat;

            if (haveAll)
            {
                AddGuideSurfaceBox(visDef, entryCounter, name, v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[10], elementSize);
                entryCounter++;
            }
        }

        /// <summary>
        /// Adds a box (bounds moved by the translation) as a flat guide surface: its origin is the
        /// box's lowest corner, its normal runs along x (up in the model) and its edge along y
        /// turned by the angle (degrees) about x; the y and z extents are its height and width and
        /// the element size its thickness, as the flat-surface readers of FEMeshDef.GuideSurfaceProperties pass them.
        /// </summary>
        private static void AddGuideSurfaceBox(IModelDescription visDef, int number, string name,
                                               double xMin, double xMax, double yMin, double yMax, double zMin, double zMax,
                                               double trsX, double trsY, double trsZ, double angle, double elementSize)
        {
            double radians = angle * Math.PI / 180.0;
            double x0 = xMin + trsX, y0 = yMin + trsY, z0 = zMin + trsZ;
            double height = yMax - yMin, width = zMax - zMin;
            if (name != null)
                visDef.AddGuideSurfaceFlat(number, name, x0, y0, z0, 1.0, 0.0, 0.0, 0.0, Math.Cos(radians), Math.Sin(radians), height, width, elementSize);
            else
                visDef.AddGuideSurfaceFlat(number, x0, y0, z0, 1.0, 0.0, 0.0, 0.0, Math.Cos(radians), Math.Sin(radians), height, width, elementSize);
        }

        #endregion
    }
}
