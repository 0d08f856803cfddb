using Database;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.DataSet;
using BRANELOR.Cyrarex.Database;
using BRANELOR.Cyrarex.DynDispImage;
using BRANELOR.Cyrarex.ProfileFile;
using BRANELOR.Cyrarex.RKSolver.Database;
using BRANELOR.Cyrarex.RKSolver.Database.BRANELORFileInfo;
using BRANELOR.Cyrarex.RKSolver.Seabed;
using BRANELOR.Cyrarex.StressAssessment.FatigueDataFile;
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;
using BRANELOR.CyrarexRKS.InputFileInfo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// This class is a concrete implementation of <see cref="IModelDescription"/> 
    /// that adds some more files accessors
    /// </summary>
    public class ModelDescription : IModelDescription
    {
        #region Class Member Data

        //-------------Information Stored---------------//
        // These dictionaries store the information until the
        // model is defined.
        Dictionary<int, ModelDescription.PhysicalNode> m_NodePositions;
        Dictionary<int, ModelDescription.PhysicalNode> m_AuxNodePositions;
        Dictionary<int, ModelDescription.PhysicalElement> m_Elements;
        Dictionary<int, List<ModelDescription.PhysicalElement>> m_ElementsConnectedAtNode;
        Dictionary<int, ModelDescription.PhysicalElement> m_AuxElements;
        Dictionary<int, int> m_ElemColorIndex;
        Dictionary<int, int> m_AuxElemColorIndex;
        Dictionary<int, ModelDescription.PhysicalPanel> m_PanelElements;
        Dictionary<int, ModelDescription.PhysicalCable> m_Cables;
        Dictionary<int, HashSet<int>> m_EquivalentNodes;
        Dictionary<int, ModelDescription.BoundaryNode> m_BoundaryNodes;
        HashSet<int> m_PointMasses;
        HashSet<int> m_PointBuoys;
        HashSet<ModelDescription.LoadInfo> m_PointLoads;
        HashSet<int> m_DistributedLoads;
        Dictionary<string, SetDef> m_SetDefinitions;
        // Key is node label name and value is the node number.
        Dictionary<string, int> m_NodeLabels;
        // Key is element label name and value is the element number.
        Dictionary<string, int> m_ElemLabels;
        Dictionary<string, HashSet<int>> m_AuxiliaryBodies;
        HashSet<PipConnector> m_PipConnectors;
        Dictionary<int, BRANELORColour> m_AuxiliaryPanelBodies;
        Dictionary<string, GeometricInfo> m_GeometricSets;
        Dictionary<string, HydrodynamicInfo> m_HydrodynamicSets;
        Dictionary<string, InternalFluidInfo> m_InternalFluidSets;
        Dictionary<string, StressPropertyInfo> m_StressProperties;
        Dictionary<string, List<CoatingInfo>> m_ElementSetCoatings;

        Dictionary<int, ModelDescription.PhysicalVessel> m_VesselInfo;
        List<ModelDescription.CurrentInfo> m_CurrentInfo;
        Dictionary<SetDef, List<double>> m_ElementListLengths;
        Dictionary<SetDef, double> m_ElementTotalLength;
        Dictionary<int, ModelDescription.VesselPositionInfo> m_VesselPositionInfoDictionary;
        Dictionary<int, ModelDescription.VesselPositionInfo> m_BodyPositionInfoDictionary;
        Dictionary<int, ProfileFile.ProfileFile> m_VesselProfileFiles;
        Dictionary<int, ProfileFile.ProfileFile> m_BodyProfileFiles;

        Dictionary<string, int> m_ColourNameToValue;
        Dictionary<string, string> m_MarkingToColourNameMap;

        double? m_WaterDepth;
        double? m_WaterDensity;
        double? m_Gravity;
        SeabedInfo m_SeabedInfo;
        int? m_NumRegWaveHarmonics;
        int? m_NumActWaveHarmonics;
        List<WaveHarmonicInfo> m_RegularHarmonicsInfo;
        List<WaveHarmonicInfo> m_ActualHarmonicsInfo;
        double? m_DominantWaveDirection;
        List<GuideSurfaceInfo> m_GuideSurfaces;

        bool m_InModesDatabase;
        bool m_ModelDeleted;

        int m_FirstProfileNode;
        int m_FirstProfileElement;
        int m_FirstProfilePanel;

        UnitSystem m_UnitSystem;
        ExtentsHelper m_ExtentsHelper;
        LinesDefs m_linesDefs;
        /// <summary>
        /// There are 14 automatic element colours, and automatic colour indices wrap round this
        /// table.
        /// </summary>
        static Color[] CableColours = new Color[]{
            Colors.Maroon,
            Colors.Green,
            Colors.Olive,
            Colors.Navy,
            Colors.Purple,
            Colors.Teal,
            Colors.Silver,
            Colors.Yellow,
            Colors.Blue,
            Colors.Fuchsia,
            Colors.Aqua,
            Colors.Gray,
            Colors.Red,
            Colors.Lime,
            };
        #endregion

        #region Class Initialisation and Finalisation

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelDescription"/> class.
        /// </summary>
        public ModelDescription()
        {
            m_NodePositions = new Dictionary<int, PhysicalNode>();
            m_ElementsConnectedAtNode = new Dictionary<int, List<PhysicalElement>>();
            m_ElementListLengths = new Dictionary<SetDef, List<double>>();
            m_ElementTotalLength = new Dictionary<SetDef, double>();
            m_Elements = new Dictionary<int, PhysicalElement>();
            m_AuxNodePositions = new Dictionary<int, PhysicalNode>();
            m_AuxElements = new Dictionary<int, PhysicalElement>();
            m_ElemColorIndex = new Dictionary<int, int>();
            m_AuxElemColorIndex = new Dictionary<int, int>();
            m_PanelElements = new Dictionary<int, ModelDescription.PhysicalPanel>();
            m_Cables = new Dictionary<int, ModelDescription.PhysicalCable>();
            m_EquivalentNodes = new Dictionary<int, HashSet<int>>();
            m_BoundaryNodes = new Dictionary<int, ModelDescription.BoundaryNode>();
            m_PointMasses = new HashSet<int>();
            m_PointBuoys = new HashSet<int>();
            m_PointLoads = new HashSet<LoadInfo>();
            m_DistributedLoads = new HashSet<int>();
            m_SetDefinitions = new Dictionary<string, SetDef>(StringComparer.OrdinalIgnoreCase);
            m_NodeLabels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            m_ElemLabels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            m_AuxiliaryBodies = new Dictionary<string, HashSet<int>>(StringComparer.OrdinalIgnoreCase);
            m_PipConnectors = new HashSet<PipConnector>();
            m_AuxiliaryPanelBodies = new Dictionary<int, BRANELORColour>();
            m_GeometricSets = new Dictionary<string, GeometricInfo>(StringComparer.OrdinalIgnoreCase);
            m_HydrodynamicSets = new Dictionary<string, HydrodynamicInfo>(StringComparer.OrdinalIgnoreCase);
            m_InternalFluidSets = new Dictionary<string, InternalFluidInfo>(StringComparer.OrdinalIgnoreCase);
            m_StressProperties = new Dictionary<string, StressPropertyInfo>(StringComparer.OrdinalIgnoreCase);
            m_ElementSetCoatings = new Dictionary<string, List<CoatingInfo>>(StringComparer.OrdinalIgnoreCase);


            m_VesselInfo = new Dictionary<int, PhysicalVessel>();
            m_CurrentInfo = new List<CurrentInfo>();
            m_GuideSurfaces = new List<GuideSurfaceInfo>();

            m_VesselPositionInfoDictionary = new Dictionary<int, VesselPositionInfo>();
            m_BodyPositionInfoDictionary = new Dictionary<int, VesselPositionInfo>();
            m_VesselProfileFiles = new Dictionary<int, ProfileFile.ProfileFile>();
            m_BodyProfileFiles = new Dictionary<int, ProfileFile.ProfileFile>();

            m_ColourNameToValue = new Dictionary<string, int>();
            m_MarkingToColourNameMap = new Dictionary<string, string>();

            m_WaterDepth = null;
            m_WaterDensity = null;
            m_Gravity = null;
            m_SeabedInfo = null;
            m_NumRegWaveHarmonics = null;
            m_RegularHarmonicsInfo = null;
            m_ExtentsHelper = new ExtentsHelper();
            m_InModesDatabase = false;

            m_FirstProfileNode = 0;
            m_FirstProfileElement = 0;
            m_FirstProfilePanel = 0;
            m_UnitSystem = UnitSystem.Unknown;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelDescription"/> class from the 
        /// Keyword file set. 
        /// </summary>
        /// <param name="KeywordFileStore">
        /// An instance of a <see cref="KeywordFileStorage"/> that can be used to 
        /// access the set of Keyword files that describe the model. 
        /// </param>
        /// <param name="keywordFilePath">
        /// The path to the keyword file.
        /// </param>
        public ModelDescription(KeywordFileStorage KeywordFileStore, string keywordFilePath)
            : this()
        {
            // Used to store the total number of nodes, elements and panels
            // which currently exist in the BRANELOR Model.
            ModelCountTracker countTrakcer = new ModelCountTracker(KeywordFileStore);

            // Generate the lines object from the lines keywords.
            this.m_linesDefs = new LinesDefs(KeywordFileStore,countTrakcer);
            FEMeshDef feMesh = new FEMeshDef(KeywordFileStore);

            // ProfileDef stores vessels, profiles and tanks which can construct the model.
            ProfilesDef profileDef = new ProfilesDef(KeywordFileStore, countTrakcer, keywordFilePath);

            //Generate LINES Related Items before generating the FE Mesh Details for the Post Lines Model.
            feMesh.GeneratePreLinesItems(this, keywordFilePath);

            this.m_linesDefs.Generate(this);

            feMesh.Generate(this);
            
            profileDef.Generate(this, ProfileGenOption.Panels);
            // Curve nodes are created only after the mesh, because they need the cables and the
            // positions of their end nodes.
            this.GenerateCurveNodes();
            // Positioning comes after generation so every curve node exists, and after the mesh so
            // ocean and geometric data are available for the cable weight.
            this.PositionCurveNodes();
            this.GenerateAllSet();
            // Set lengths depend on final node positions and on the "@all" set, so this step runs
            // last among the geometry steps.
            this.EstablishSetElementLengthData();
            this.AddUnitSystem(KeywordFileStore.ConstraintHelper.UnitSystem);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelDescription"/> class from the 
        /// model described in a DBM File.
        /// </summary>
        /// <param name="Database">
        /// An opened <see cref="DBMFile"/>, this must be already open for reading.
        /// </param>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the input database file is not opened in the right state.
        /// </exception>
        public ModelDescription(DBMFile Database)
            : this()
        {
            // The header must already have been read. Otherwise the mesh cannot be generated.
            if (!Database.HeaderReadSuccessfully)
            {
                throw new ArgumentException();
            }

            // A modes database tells the display model to hold 3 instead of 1.
            m_InModesDatabase = Database.ModesDatabase;

            DBMMeshDef dbmMesh = new DBMMeshDef(Database);
            dbmMesh.Generate(this);
            // Populate the ElementListLength and ElementTotalLength dictionaries when reading from DBM file.
            this.EstablishSetElementLengthData();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the gravitational acceleration. If the value has not been set the default 
        /// value is returned. The default value is 9.81 (m/s^2) unless the unit system is British 
        /// where the the default is 32.17 (ft/s^2).
        /// </summary>
        public float Gravity
        {
            get
            {
                // A value given with the ocean data takes priority over the unit-system default.
                if (m_Gravity.HasValue)
                {
                    return (float)m_Gravity.Value;
                }
                else
                {
                    switch (m_UnitSystem)
                    {
                        case UnitSystem.British:
                            return 32.17f;
                        default:
                            return 9.81f;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the density of the water. If the value has not been set the default 
        /// value is returned. The default value is 1025 (kg/m^3) unless the unit system is British 
        /// where the the default is 1.988 (slug/ft^3).
        /// </summary>
        public float WaterDensity
        {
            get
            {
                if (m_WaterDensity.HasValue)
                {
                    return (float)m_WaterDensity.Value;
                }
                else
                {
                    switch (m_UnitSystem)
                    {
                        case UnitSystem.British:
                            return 1.988f;
                        default:
                            return 1025f;
                    }
                }
            }
        }
        #endregion
        #region Lines Functions

        /// <summary>
        /// Gets an instance of a <see cref="LineGenerationReport"/> which can be 
        /// used to display a report on information regarding the generation of 
        /// the Lines Items. 
        /// </summary>
        /// <returns>
        /// A new instance of a <see cref="LineGenerationReport"/> which can contain
        /// information about the result of the generation of Lines items.
        /// </returns>
        public LineGenerationReport GetLineGenerationReport()
        {
            return this.m_linesDefs.GetGenerateRport(this);
        }
        #endregion
        #region Model Calculation Functions

        /// <summary>
        /// Defines a new <see cref="BRANELORDynDispModel"/> which contains the 
        /// definition described by this <see cref="ModelDescription"/> instance.
        /// </summary>
        /// <returns>A new instance of a <see cref="BRANELORDynDispModel"/>, null if the model is not valid.</returns>
        public BRANELORDynDispModel CreateBRANELORDynDispModel()
        {
            int NormalNodes = 0;
            int AuxNodes = 0;
            int NormalElements = 0;
            int AuxElems = 0;
            int NumPanels = 0;
            int ProfileAuxElems = 0;
            int ProfilePanels = 0;
            this.GetModelCounts(out NormalNodes, out AuxNodes, out NormalElements, out AuxElems, out NumPanels, out ProfileAuxElems, out ProfilePanels);

            // Only flat and curved guide surfaces are counted, matching the ones AddModelContents
            // adds. Zero-gap surfaces are left out of both.
            int GuideSurfaces = m_GuideSurfaces.Count(info => info.IsFlat() || info.IsCurved());
            BRANELORDynDispModel model = new BRANELORDynDispModel(
                NormalElements + AuxElems,
                NormalNodes + AuxNodes,
                AuxElems,
                AuxNodes,
                m_RegularHarmonicsInfo == null ? 0 : m_RegularHarmonicsInfo.Count,
                m_ActualHarmonicsInfo == null ? 0 : m_ActualHarmonicsInfo.Count,
                m_SetDefinitions.Count,
                m_PointMasses.Count,
                m_PointLoads.Count,
                m_BoundaryNodes.Count,
                m_CurrentInfo.Count,
                NumPanels,
                m_VesselInfo.Count,
                m_InModesDatabase ? 3 : 1,
                m_NodeLabels.Count,
                m_ElemLabels.Count,
                m_VesselProfileFiles.Count,
                m_BodyProfileFiles.Count,
                ProfileAuxElems,
                ProfilePanels,
                GuideSurfaces);

            // An invalid model is dropped and never filled.
            if (!model.IsValidModel)
            {
                model = null;
            }
            else
            {
                this.AddModelContents(model,false);
                if (m_ModelDeleted)
                {
                    model = null;
                }
            }

            return model;
        }

        /// <summary>
        /// Updates the values in the given <see cref="BRANELORDynDispModel"/> with the information
        /// contained in this wrapper. 
        /// <para>
        /// Internally this function resets the contents of the given <see cref="BRANELORDynDispModel"/>
        /// and adds all the items again. 
        /// </para>
        /// </summary>
        /// <param name="model">An instance of <see cref="BRANELORDynDispModel"/> created from a previous 
        /// call to <see cref="CreateBRANELORDynDispModel"/>.</param>
        public void UpdateExistingModel(BRANELORDynDispModel model)
        {
            this.AddModelContents(model,true);
        }
        #endregion
        #region Private Model Creation Functions

        /// <summary>
        /// Fills the <paramref name="DyndispModel"/> with the contents of this model.
        /// </summary>
        /// <param name="DyndispModel">The Dyndisp Model that should be updated.</param>
        /// <param name="updateModel">Set to true to reset the contents of the model first.</param>
        private void AddModelContents(BRANELORDynDispModel DyndispModel,bool updateModel)
        {
            if (updateModel)
            {
                int NormalNodes = 0;
                int AuxNodes = 0;
                int NormalElements = 0;
                int AuxElems = 0;
                int NumPanels = 0;
                int ProfileAuxElems = 0;
                int ProfilePanels = 0;
                this.GetModelCounts(out NormalNodes, out AuxNodes, out NormalElements, out AuxElems, out NumPanels, out ProfileAuxElems, out ProfilePanels);
                int GuideSurfaces = m_GuideSurfaces.Count(info => info.IsFlat() || info.IsCurved());

                // The counts passed here are worked out with the same Is*DefinedA checks used to
                // filter the additions below, so the reserved sizes match what is added.
                DyndispModel.ResetModelContents(
                NormalElements + AuxElems,
                NormalNodes + AuxNodes,
                AuxElems,
                AuxNodes,
                m_RegularHarmonicsInfo == null ? 0 : m_RegularHarmonicsInfo.Count,
                m_ActualHarmonicsInfo == null ? 0 : m_ActualHarmonicsInfo.Count,
                m_SetDefinitions.Count,
                m_PointMasses.Count,
                m_PointLoads.Count,
                m_BoundaryNodes.Count,
                m_CurrentInfo.Count,
                NumPanels,
                m_VesselInfo.Count,
                m_InModesDatabase ? 3 : 1,
                m_NodeLabels.Count,
                m_ElemLabels.Count,
                m_VesselProfileFiles.Count,
                m_BodyProfileFiles.Count,
                ProfileAuxElems,
                ProfilePanels,
                GuideSurfaces);
                // Extents are cleared so that CalculateExtents measures the updated model again.
                m_ExtentsHelper.Reset();
            }

            // A missing water depth is passed as 0.
            DyndispModel.DefineWaterDepth(m_WaterDepth == null ? 0.0f : (float)m_WaterDepth.Value);

            foreach (var nodeDef in m_NodePositions)
            {
                // Nodes without a position, such as curve nodes that were never placed, are
                // skipped.
                if (IsNodeDefinedA(nodeDef.Key))
                {
                    DyndispModel.AddNode(
                        nodeDef.Value.NodeNum,
                        (float)nodeDef.Value.Position.x,
                        (float)nodeDef.Value.Position.y,
                        (float)nodeDef.Value.Position.z,
                        nodeDef.Value.Contact);
                }
            }

            foreach (var nodeLabel in m_NodeLabels)
            {
                DyndispModel.AddNodeLabel(nodeLabel.Key, nodeLabel.Value);
            }
            foreach (var elemLabel in m_ElemLabels)
            {
                DyndispModel.AddElementLabel(elemLabel.Key, elemLabel.Value);
            }

            foreach (var nodeDef in m_AuxNodePositions)
            {
                if (IsAuxNodeDefinedA(nodeDef.Key))
                {
                    DyndispModel.AddAuxNode(
                         nodeDef.Value.NodeNum,
                         (float)nodeDef.Value.Position.x,
                         (float)nodeDef.Value.Position.y,
                         (float)nodeDef.Value.Position.z);
                }
            }

            foreach (var elemDef in m_Elements)
            {
                if (IsElementDefinedA(elemDef.Key))
                {
                    int colour = GetElementColourIndex(elemDef.Value.ElemNum, false);
                    DyndispModel.AddElement(
                        elemDef.Value.ElemNum,
                        elemDef.Value.FirstNode,
                        elemDef.Value.LastNode,
                        (float)GetElementOuterDiameterA(elemDef.Value.ElemNum),
                        colour);
                }
            }
            foreach (var elemDef in m_AuxElements)
            {
                if (IsAuxElementDefinedA(elemDef.Key))
                {
                    int colour = GetElementColourIndex(elemDef.Value.ElemNum, true);
                    DyndispModel.AddAuxElement(
                        elemDef.Value.ElemNum,
                        elemDef.Value.FirstNode,
                        elemDef.Value.LastNode,
                        (float)GetAuxiliaryElementOuterDiameterA(elemDef.Value.ElemNum),
                        colour);
                }
            }

            if (m_RegularHarmonicsInfo != null)
            {
                foreach (WaveHarmonicInfo info in m_RegularHarmonicsInfo)
                {
                    DyndispModel.AddWaveHarmonicEstimated(
                        (float)info.Amplitude,
                        (float)info.Number,
                        (float)info.CircularVelocity,
                        (float)info.Phase,
                        (float)info.Direction);
                }
            }
            if (m_ActualHarmonicsInfo != null)
            {
                foreach (WaveHarmonicInfo info in m_ActualHarmonicsInfo)
                {
                    DyndispModel.AddWaveHarmonicActual(
                        (float)info.Amplitude,
                        (float)info.Number,
                        (float)info.CircularVelocity,
                        (float)info.Phase,
                        (float)info.Direction);
                }
            }
            if (m_DominantWaveDirection != null)
            {
                DyndispModel.DefineWaveDominantDirection((float)m_DominantWaveDirection.Value);
            }
            // set definitions
            foreach (SetDef def in m_SetDefinitions.Values)
            {
                // Set members whose element is not drawn are dropped from the set passed to the
                // display.
                int[] defs = (from element in def.Elements where IsElementDefinedA(element) select element).ToArray();
                DyndispModel.AddElementSet(def.SetName, defs.Length, defs);
            }
            // point masses.
            foreach (var pointMass in m_PointMasses)
            {
                DyndispModel.AddPointMass(pointMass);
            }
            // point loads
            foreach (var pointLoad in m_PointLoads)
            {
                DyndispModel.AddPointLoad(pointLoad.NodeNum, pointLoad.DOF, pointLoad.Sign);
            }
            // boundary condition.
            foreach (var boundary in m_BoundaryNodes.Values)
            {
                DyndispModel.AddBoundaryNode(boundary.NodeNum);
            }
            // current objects
            foreach (var info in m_CurrentInfo)
            {
                DyndispModel.AddCurrentData(
                    (float)info.CurrentDepth,
                    (float)info.CurrentVelocity,
                    (float)info.CurrentDirection);
            }

            // Panel Elements
            foreach (var panel in m_PanelElements.Values)
            {
                if (this.IsPanelDefinedA(panel))
                {
                    // Panels take the colour of the auxiliary panel body they belong to, or dark
                    // gray if they belong to none.
                    BRANELORColour colour = GetAutomaticPanelColour(panel.PanelNum);
                    DyndispModel.AddPanel(
                        panel.PanelNum,
                        panel.FirstNode,
                        panel.SecondNode,
                        panel.ThirdNode,
                        colour.ToInt());
                }
            }
            DyndispModel.SetAuxGenInfo(m_FirstProfileNode, m_FirstProfileElement, m_FirstProfilePanel);

            // Vessels
            foreach (PhysicalVessel vessel in m_VesselInfo.Values)
            {
                DyndispModel.AddVessel(
                    vessel.Name,
                    (float)vessel.Position.X,
                    (float)vessel.Position.Y,
                    (float)vessel.Position.Z,
                    (float)vessel.Yaw,
                    0f,
                    0f);
            }
            
            // Guide Surfaces
            foreach (GuideSurfaceInfo info in m_GuideSurfaces)
            {
                if (!info.IsFlat() && !info.IsCurved())
                {
                    continue;
                }
                // Type code 1 means a flat guide surface and 2 means a curved one.
                int info_type = info.IsFlat() ? 1 : 2;
                float[] start_poisiton = new float[]{
                    (float)info.FrstNodePos.x,
                    (float)info.FrstNodePos.y,
                    (float)info.FrstNodePos.z,
                };
                float[] p = new float[]{
                    (float)info.ScndNodePos.x, (float)info.ScndNodePos.y, (float)info.ScndNodePos.z,
                    (float)info.LastNodePos.x, (float)info.LastNodePos.y, (float)info.LastNodePos.z,    
                };

                DyndispModel.AddGuideSurface(
                    info_type,
                    (float)info.Height,
                    (float)info.Width,
                    (float)info.Thickness,
                    start_poisiton, p,
                    (float)info.StartAngle,
                    (float)info.SubtendedAngle,
                    info.ContactSurfaceInternal);
            }


            // Profile information
            ModelDescription.AddProfileItemsToDyndispModel(DyndispModel, this.m_VesselProfileFiles, 1);
            ModelDescription.AddProfileItemsToDyndispModel(DyndispModel, this.m_BodyProfileFiles, 2);

            List<float> VesselProfileLocations = new List<float>();
            List<float> VesselProfileDirections = new List<float>();
            List<float> BodyProfileLocations = new List<float>();
            List<float> BodyProfileDirections = new List<float>();

            ModelDescription.ExtractProfilePlacementDataIntoLists(
            this.m_VesselPositionInfoDictionary,
            VesselProfileLocations,
            VesselProfileDirections);

            ModelDescription.ExtractProfilePlacementDataIntoLists(
            this.m_BodyPositionInfoDictionary,
            BodyProfileLocations,
            BodyProfileDirections);


            DyndispModel.SetProfilePositions(
            m_VesselProfileFiles.Count,
            VesselProfileLocations.ToArray(),
            VesselProfileDirections.ToArray(),
            m_BodyProfileFiles.Count,
            BodyProfileLocations.ToArray(),
            BodyProfileDirections.ToArray());

            // Determine the extents of the model.
            this.CalculateExtents();

            // Define the seabed visualization.
            this.SeabedProfileGeneration(DyndispModel);

            //Pass the Colour Index information to the BRANELORDynDispImage.
            DyndispModel.SetElementColourTable(m_ColourNameToValue.Values.ToArray());

            //Pass the Unit System Information to the BRANELORDynDispImage.
            DyndispModel.DefineUnitSystem((int)this.m_UnitSystem);

            // If finalising fails, the display model is deleted and the deletion is recorded so
            // the creating caller can return null.
            m_ModelDeleted = false;
            if (!DyndispModel.FinalizeModelDefinition())
            {
                DyndispModel.DeleteModel();
                DyndispModel = null;
                m_ModelDeleted = true;
            }

        }

        /// <summary>
        /// INTERNAL: Determines the extents of the model from the nodes, vessels and
        /// profiles, if they have not been determined yet.
        /// </summary>
        private void CalculateExtents()
        {
            // Extents are worked out once and cached until Reset clears them.
            if (m_ExtentsHelper.HasExtents)
            {
                return;
            }

            foreach (var node in m_NodePositions)
            {
                m_ExtentsHelper.AddNode(node.Value);
            }
            foreach (var node in m_AuxNodePositions)
            {
                m_ExtentsHelper.AddNode(node.Value);
            }
            foreach (var vessel in m_VesselInfo)
            {
                m_ExtentsHelper.AddVessel(vessel.Value);
            }
            foreach (var profile in m_VesselProfileFiles)
            {
                // A profile without a matching position entry does not count towards the extents.
                if (m_VesselPositionInfoDictionary.ContainsKey(profile.Key))
                {
                    m_ExtentsHelper.AddProfile(m_VesselPositionInfoDictionary[profile.Key], profile.Value);
                }
            }
            foreach (var profile in m_BodyProfileFiles)
            {
                if (m_BodyPositionInfoDictionary.ContainsKey(profile.Key))
                {
                    m_ExtentsHelper.AddProfile(m_BodyPositionInfoDictionary[profile.Key], profile.Value);
                }
            }
        }

        /// <summary>
        /// INTERNAL: Adds the seabed visualization to the DyndispModel.
        /// </summary>
        /// <param name="dyndispModel">The dyndisp model to define the seabed in.</param>
        private void SeabedProfileGeneration(BRANELORDynDispModel dyndispModel)
        {
            if (m_SeabedInfo == null)
            {
                return;
            }

            // Every seabed type not handled here is treated as coming from a seabed file.
            switch (m_SeabedInfo.SeabedType)
            {
                case SeabedInfo.SeabedModelType.Flat:
                case SeabedInfo.SeabedModelType.FlatWithDirection:
                    FlatSeabedVisualizationGeneration(dyndispModel);
                    break;
                case SeabedInfo.SeabedModelType.Profile:
                    ProfileSeabedVisualizationGeneration(dyndispModel);
                    break;
                default:
                    FileSeabedVisualizationGeneration(dyndispModel);
                    break;
            }
        }

        /// <summary>
        /// INTERNAL: Defines a flat seabed covering the extents of the model.
        /// </summary>
        /// <param name="dyndispModel">The dyndisp model to define the seabed in.</param>
        private void FlatSeabedVisualizationGeneration(BRANELORDynDispModel dyndispModel)
        {
            if (m_SeabedInfo == null)
            {
                return;
            }

            Extents3D extents = GetSeabedExtents(dyndispModel);

            //Only have to establish 4 points.
            int numPoints = 4;
            int numTriangles = 2;
            int numBoundarySegments = 4;

            Vector3d[] points = new Vector3d[numPoints];
            Vector3d[] normals = new Vector3d[numPoints];

            if (DoubleComparer.AlmostEquals(m_SeabedInfo.SeabedSlopeRad, 0.0))
            {
                // With no slope, the seabed is the X = 0 plane spanning the padded Y and Z
                // extents, with its normal along +X.
                points[0] = new Vector3d(0, extents.MinY, extents.MinZ);
                points[1] = new Vector3d(0, extents.MaxY, extents.MinZ);
                points[2] = new Vector3d(0, extents.MaxY, extents.MaxZ);
                points[3] = new Vector3d(0, extents.MinY, extents.MaxZ);
                for (int c = 0; c < numPoints; c++)
                {
                    normals[c] = new Vector3d(1, 0, 0);
                }
            }
            else
            {
                double tanSlope = Math.Tan(m_SeabedInfo.SeabedSlopeRad);
                // The sloped plane passes through X = 0 at Y = 0, with X = tan(slope) * Y. For
                // example, a 5 degree slope at Y = 100 puts the edge at about X = 8.75. Placing it
                // at the water depth is left to the display engine.
                points[0] = new Vector3d(tanSlope * extents.MinY, extents.MinY, extents.MinZ);
                points[1] = new Vector3d(tanSlope * extents.MaxY, extents.MaxY, extents.MinZ);
                points[2] = new Vector3d(tanSlope * extents.MaxY, extents.MaxY, extents.MaxZ);
                points[3] = new Vector3d(tanSlope * extents.MinY, extents.MinY, extents.MaxZ);
                for (int c = 0; c < numPoints; c++)
                {
                    // On a sloped seabed, every corner gets the same normal, tilted by the slope
                    // angle away from +X in the X-Y plane.
                    normals[c] = new Vector3d(Math.Cos(m_SeabedInfo.SeabedSlopeRad), Math.Sin(m_SeabedInfo.SeabedSlopeRad), 0);
                }
            }

            // The direction is applied as a rotation about X after the slope, so a zero direction
            // leaves the plane unrotated.
            if (!DoubleComparer.AlmostEquals(m_SeabedInfo.SeabedDirectionRad, 0.0))
            {
                for (int c = 0; c < numPoints; c++)
                {
                    points[c] = AxisSystem.Global.RotateX(points[c], Vector3d.Origin, m_SeabedInfo.SeabedDirectionRad);
                    normals[c] = AxisSystem.Global.RotateX(normals[c], Vector3d.Origin, m_SeabedInfo.SeabedDirectionRad);
                }
            }

            int totalPoints = numPoints * 3;
            int numIndexPoints = numTriangles * 3;
            int numBoundaryIndices = numBoundarySegments * 2;
            float[] cartesianPoints = new float[totalPoints];
            float[] cartesianNormals = new float[totalPoints];
            int[] indicies = new int[numIndexPoints];
            int[] boundarySegments = new int[numBoundaryIndices];

            int pointIndex = 0;
            for (int c = 0; c < numPoints; c++)
            {
                cartesianPoints[pointIndex] = (float)points[c].x;
                cartesianPoints[pointIndex + 1] = (float)points[c].y;
                cartesianPoints[pointIndex + 2] = (float)points[c].z;
                cartesianNormals[pointIndex] = (float)normals[c].x;
                cartesianNormals[pointIndex + 1] = (float)normals[c].y;
                cartesianNormals[pointIndex + 2] = (float)normals[c].z;
                pointIndex += 3;
            }

            // Both triangles use the same winding, 0-1-2 then 0-2-3, so the quad faces a single
            // way.
            int index = 0;
            indicies[index] = 0;
            indicies[index + 1] = 1;
            indicies[index + 2] = 2;
            index += 3;
            indicies[index] = 0;
            indicies[index + 1] = 2;
            indicies[index + 2] = 3;
            index += 3;

            // The outline runs round all four corners and back to 0, giving a closed loop of four
            // edges.
            int boundaryIndex = 0;
            boundarySegments[boundaryIndex] = 0;
            boundarySegments[boundaryIndex + 1] = 1;
            boundaryIndex += 2;
            boundarySegments[boundaryIndex] = 1;
            boundarySegments[boundaryIndex + 1] = 2;
            boundaryIndex += 2;
            boundarySegments[boundaryIndex] = 2;
            boundarySegments[boundaryIndex + 1] = 3;
            boundaryIndex += 2;
            boundarySegments[boundaryIndex] = 3;
            boundarySegments[boundaryIndex + 1] = 0;
            boundaryIndex += 2;

            dyndispModel.AddSeabedMesh(numPoints, numTriangles, numBoundarySegments,
                cartesianPoints, cartesianNormals, indicies, boundarySegments);
        }

        /// <summary>
        /// INTERNAL: Defines a seabed from the user defined profile points.
        /// </summary>
        /// <param name="dyndispModel">The dyndisp model to define the seabed in.</param>
        private void ProfileSeabedVisualizationGeneration(BRANELORDynDispModel dyndispModel)
        {
            if (m_SeabedInfo == null)
            {
                return;
            }
            Extents3D extents = GetSeabedExtents(dyndispModel);
            SeabedVisualizationGeneration(dyndispModel, extents, m_SeabedInfo.ProfilePoints,
                m_SeabedInfo.SeabedDirectionRad, true);
        }

        /// <summary>
        /// INTERNAL: Defines a seabed from the points of a seabed file.
        /// </summary>
        /// <param name="dyndispModel">The dyndisp model to define the seabed in.</param>
        private void FileSeabedVisualizationGeneration(BRANELORDynDispModel dyndispModel)
        {
            if (m_SeabedInfo == null || m_SeabedInfo.File == null)
            {
                return;
            }

            switch (m_SeabedInfo.SeabedType)
            {
                case SeabedInfo.SeabedModelType.Linear2D:
                    SeabedVisualizationGeneration(dyndispModel, GetSeabedExtents(dyndispModel),
                        m_SeabedInfo.File.SeabedPoints, m_SeabedInfo.SeabedDirectionRad, false);
                    break;
                case SeabedInfo.SeabedModelType.CubicBessel2D:
                    SeabedVisualizationGeneration(dyndispModel, GetSeabedExtents(dyndispModel),
                        m_SeabedInfo.File.SeabedPointsCubicBessel2D, m_SeabedInfo.SeabedDirectionRad, false);
                    break;
                case SeabedInfo.SeabedModelType.CubicSpline2D:
                    SeabedVisualizationGeneration(dyndispModel, GetSeabedExtents(dyndispModel),
                        m_SeabedInfo.File.SeabedPointsCubicSpline2D, m_SeabedInfo.SeabedDirectionRad, false);
                    break;
                case SeabedInfo.SeabedModelType.Linear3D:
                    NonLinearSeabedVisualizationGeneration(dyndispModel,
                            m_SeabedInfo.File.SeabedPoints,
                            null, m_SeabedInfo.File.IndicesLinear3D);
                    break;
                case SeabedInfo.SeabedModelType.Cubic3D:
                    NonLinearSeabedVisualizationGeneration(dyndispModel,
                            m_SeabedInfo.File.SeabedPointsNL3D,
                            m_SeabedInfo.File.SeabedNormalsNL3D, m_SeabedInfo.File.SeabedIndicesNL3D);
                    break;
            }
        }

        /// <summary>
        /// INTERNAL: Defines the seabed visualization to the DyndispModel from a 2D profile
        /// of points, extruded over the vertical extents of the model.
        /// </summary>
        /// <param name="dyndispModel">The dyndisp model to define the seabed in.</param>
        /// <param name="extents">The extents the seabed should cover.</param>
        /// <param name="pointsDefiningSeabed">The points defining seabed.</param>
        /// <param name="rxSlope">The rotation about the x axis to apply to the seabed.</param>
        /// <param name="yAtFirstPoint">True if the y location is the first column of the points.</param>
        private static void SeabedVisualizationGeneration(
            BRANELORDynDispModel dyndispModel,
            Extents3D extents,
            float[,] pointsDefiningSeabed,
            double rxSlope,
            bool yAtFirstPoint)
        {
            // We can't just draw one mesh, but a series of quads from one side of the model.
            if (dyndispModel == null || extents == null || pointsDefiningSeabed == null)
            {
                return;
            }

            // At least two rows are needed to form one segment, and exactly two columns are
            // expected: a location and a value.
            if (pointsDefiningSeabed.GetLength(0) < 2 || pointsDefiningSeabed.GetLength(1) != 2)
            {
                return;
            }

            // These indices pick which column is the location along Y and which is the coordinate
            // placed in X. Profile points from the keywords store the location first; seabed file
            // points store it second.
            int ptIndex = 0;
            int locationIndex = 1;
            if (yAtFirstPoint)
            {
                ptIndex = 1;
                locationIndex = 0;
            }

            int numSeabedPoints = pointsDefiningSeabed.GetLength(0);

            List<double[]> addPoints = Enumerable.Range(0, numSeabedPoints).Select(
                (i) => new double[2] { pointsDefiningSeabed[i, ptIndex], pointsDefiningSeabed[i, locationIndex] })
                .ToList<double[]>();

            // If the model reaches below the first profile location, the first value is carried
            // flat out to MinY so the seabed still covers the model. The same is done at the far
            // end against MaxY.
            if (extents.MinY < pointsDefiningSeabed[0, locationIndex])
            {
                addPoints.Insert(0, new double[] { pointsDefiningSeabed[0, ptIndex], extents.MinY });
            }

            if (extents.MaxY > pointsDefiningSeabed[numSeabedPoints - 1, locationIndex])
            {
                addPoints.Add(new double[] { pointsDefiningSeabed[numSeabedPoints - 1, ptIndex], extents.MaxY });
            }

            numSeabedPoints = addPoints.Count;
            // Each profile segment owns four vertices of its own; neighbouring segments do not
            // share any. The lower edge goes in the first half of the arrays and the upper edge is
            // offset by vertexToIndex. For 3 profile points this gives 2 segments, 8 vertices,
            // vertexToIndex 4, 4 triangles and 7 boundary edges.
            int numVertices = (numSeabedPoints - 1) * 4;
            int vertexToIndex = numVertices / 2;
            int numTriangles = (numSeabedPoints - 1) * 2;
            // Each segment contributes its lower edge, its left side and its upper edge. Only the
            // last segment adds the closing right side, hence the + 1.
            int numBoundarySegments = (numSeabedPoints - 1) * 3 + 1;

            Vector3d[] tempVertices = new Vector3d[numVertices];
            Vector3d[] tempNormals = new Vector3d[numVertices];

            int[] indicies = new int[numTriangles * 3];
            int[] boundaryDefn = new int[numBoundarySegments * 2];


            int vertexIndex = 0;
            int boundaryIndex = 0;
            for (int c = 0; c < numSeabedPoints - 1; ++c)
            {
                int currentIndex = c * 2;
                int nextIndex = currentIndex + vertexToIndex;
                double x = addPoints[c][0];
                double y = addPoints[c][1];
                double next_x = addPoints[c + 1][0];
                double next_y = addPoints[c + 1][1];

                //Calculate normal direction to the seabed.
                double direction = Math.Atan2(next_x - x, next_y - y);
                double normalX = Math.Cos(direction);
                double normalY = Math.Sin(direction);

                tempVertices[currentIndex] = new Vector3d(x, y, extents.MinZ);
                tempNormals[currentIndex] = new Vector3d(normalX, normalY, 0);

                tempVertices[currentIndex + 1] = new Vector3d(next_x, next_y, extents.MinZ);
                tempNormals[currentIndex + 1] = new Vector3d(normalX, normalY, 0);

                tempVertices[nextIndex] = new Vector3d(x, y, extents.MaxZ);
                tempNormals[nextIndex] = new Vector3d(normalX, normalY, 0);

                tempVertices[nextIndex + 1] = new Vector3d(next_x, next_y, extents.MaxZ);
                tempNormals[nextIndex + 1] = new Vector3d(normalX, normalY, 0);

                vertexIndex = c * 6;
                indicies[vertexIndex] = currentIndex;
                indicies[vertexIndex + 1] = currentIndex + 1;
                indicies[vertexIndex + 2] = nextIndex;
                vertexIndex += 3;
                indicies[vertexIndex] = currentIndex + 1;
                indicies[vertexIndex + 1] = nextIndex + 1;
                indicies[vertexIndex + 2] = nextIndex;

                boundaryIndex = c * 6;
                boundaryDefn[boundaryIndex] = currentIndex;
                boundaryDefn[boundaryIndex + 1] = currentIndex + 1;
                boundaryIndex += 2;
                boundaryDefn[boundaryIndex] = nextIndex;
                boundaryDefn[boundaryIndex + 1] = currentIndex;
                boundaryIndex += 2;
                boundaryDefn[boundaryIndex] = nextIndex;
                boundaryDefn[boundaryIndex + 1] = nextIndex + 1;
                // The closing right-hand edge is written only after the final segment.
                // numBoundarySegments reserves exactly one extra pair for it.
                if (c == numSeabedPoints - 2)
                {
                    boundaryIndex += 2;
                    boundaryDefn[boundaryIndex] = nextIndex + 1;
                    boundaryDefn[boundaryIndex + 1] = currentIndex + 1;
                }

            }

            // No translation of seabed profile points. This is done by Dyndisp engine.
            //Rotate the seabed about the X-Axis
            if (!DoubleComparer.AlmostEquals(rxSlope, 0.0))
            {
                for (int rotIndex = 0; rotIndex < numVertices; ++rotIndex)
                {
                    tempVertices[rotIndex] = AxisSystem.Global.RotateX(tempVertices[rotIndex], Vector3d.Origin, rxSlope);
                    tempNormals[rotIndex] = AxisSystem.Global.RotateX(tempNormals[rotIndex], Vector3d.Origin, rxSlope);
                }
            }

            //Get floats from the double precision points.
            float[] vertices = new float[numVertices * 3];
            float[] normals = new float[numVertices * 3];

            int index = 0;
            for (int c = 0; c < numVertices; ++c)
            {
                vertices[index] = (float)tempVertices[c].x;
                vertices[index + 1] = (float)tempVertices[c].y;
                vertices[index + 2] = (float)tempVertices[c].z;
                normals[index] = (float)tempNormals[c].x;
                normals[index + 1] = (float)tempNormals[c].y;
                normals[index + 2] = (float)tempNormals[c].z;
                index += 3;
            }

            // Vertex counts are passed as counts of points, not of floats. The float arrays hold
            // three values per point.
            dyndispModel.AddSeabedMesh(numVertices, numTriangles, numBoundarySegments,
                vertices, normals, indicies, boundaryDefn);

        }

        /// <summary>
        /// INTERNAL: Defines a triangulated seabed in the DyndispModel.
        /// </summary>
        /// <param name="dyndispModel">The model to describe the seabed in.</param>
        /// <param name="seabedPoints">The points of the seabed.</param>
        /// <param name="seabedNormals">The normals at the points of the seabed, may be null.</param>
        /// <param name="seabedInicies">The one based point indices of each triangle.</param>
        private void NonLinearSeabedVisualizationGeneration(
            BRANELORDynDispModel dyndispModel,
            float[,] seabedPoints,
            float[,] seabedNormals,
            int[,] seabedInicies)
        {
            // Catch bad edge cases where we might get bad seabed information.
            if (dyndispModel == null ||
                seabedPoints == null ||
                seabedInicies == null ||
                seabedPoints.GetLength(0) < 3 ||
                seabedPoints.GetLength(1) != 3 ||
                seabedInicies.GetLength(0) < 1 ||
                seabedInicies.GetLength(1) != 3)
            {
                return;
            }
            // If the length of the normals is incorrect, set it to null and
            // calculate the normals from the triangles.
            if (seabedNormals != null)
            {
                // Normals are used only if there is exactly one per point with three components.
                // Otherwise they are computed per triangle further down.
                if (seabedNormals.GetLength(0) != seabedPoints.GetLength(0) ||
                    seabedNormals.GetLength(1) != 3)
                {
                    seabedNormals = null;
                }
            }

            int numPoints = seabedPoints.GetLength(0);
            int numIndicies = seabedInicies.GetLength(0);

            // Every triangle gets three vertices of its own, so a point shared by several
            // triangles is written once per triangle. With per-triangle normals, this keeps the
            // facets shaded flat.
            int totalVertices = numIndicies * 3;
            int boundaryDefn = numIndicies * 3;

            float[] vertices = new float[totalVertices * 3];
            float[] normals = new float[totalVertices * 3];
            int[] indicies = new int[numIndicies * 3];
            int[] boundary = new int[boundaryDefn * 2];


            int vertexIndex = 0;
            int indexIndex = 0;
            int bndryIndex = 0;
            for (int index = 0; index < numIndicies; ++index)
            {
                // The input indices are one-based and are converted to zero-based here.
                int p1 = seabedInicies[index, 0] - 1;
                int p2 = seabedInicies[index, 1] - 1;
                int p3 = seabedInicies[index, 2] - 1;
                if (p1 < 0 || p1 >= numPoints || p2 < 0 || p2 >= numPoints ||
                    p3 < 0 || p3 >= numPoints)
                {
                    // A single out-of-range index abandons the whole seabed, and nothing is added
                    // to the model.
                    return;
                }
                Vector3d v1 = new Vector3d(seabedPoints[p1, 0], seabedPoints[p1, 1], seabedPoints[p1, 2]);
                Vector3d v2 = new Vector3d(seabedPoints[p2, 0], seabedPoints[p2, 1], seabedPoints[p2, 2]);
                Vector3d v3 = new Vector3d(seabedPoints[p3, 0], seabedPoints[p3, 1], seabedPoints[p3, 2]);

                //Gather the Normals to the visualization;
                Vector3d n1, n2, n3;
                if (seabedNormals != null)
                {
                    n1 = new Vector3d(seabedNormals[p1, 0], seabedNormals[p1, 1], seabedNormals[p1, 2]);
                    n2 = new Vector3d(seabedNormals[p2, 0], seabedNormals[p2, 1], seabedNormals[p2, 2]);
                    n3 = new Vector3d(seabedNormals[p3, 0], seabedNormals[p3, 1], seabedNormals[p3, 2]);
                }
                else
                {
                    // The computed face normal takes its sign from the winding order of the input
                    // triangle.
                    Vector3d v13 = v3 - v1;
                    Vector3d v32 = v2 - v3;
                    n1 = n2 = n3 = v32.CrossProduct(v13).UnitVector();
                }

                int vertOffset = index * 3;


                // these points are already translated so no need to translate again
                vertices[vertexIndex] = (float)v1.x;
                vertices[vertexIndex + 1] = (float)v1.y;
                vertices[vertexIndex + 2] = (float)v1.z;
                normals[vertexIndex] = (float)n1.x;
                normals[vertexIndex + 1] = (float)n1.y;
                normals[vertexIndex + 2] = (float)n1.z;

                vertexIndex += 3;

                vertices[vertexIndex] = (float)v2.x;
                vertices[vertexIndex + 1] = (float)v2.y;
                vertices[vertexIndex + 2] = (float)v2.z;
                normals[vertexIndex] = (float)n2.x;
                normals[vertexIndex + 1] = (float)n2.y;
                normals[vertexIndex + 2] = (float)n2.z;

                vertexIndex += 3;

                vertices[vertexIndex] = (float)v3.x;
                vertices[vertexIndex + 1] = (float)v3.y;
                vertices[vertexIndex + 2] = (float)v3.z;
                normals[vertexIndex] = (float)n3.x;
                normals[vertexIndex + 1] = (float)n3.y;
                normals[vertexIndex + 2] = (float)n3.z;

                vertexIndex += 3;

                indicies[indexIndex] = vertOffset;
                indicies[indexIndex + 1] = vertOffset + 1;
                indicies[indexIndex + 2] = vertOffset + 2;
                indexIndex += 3;

                // Every triangle outline is written as three edges, so interior edges appear once
                // for each triangle that uses them.
                boundary[bndryIndex] = vertOffset;
                boundary[bndryIndex + 1] = vertOffset + 1;
                bndryIndex += 2;
                boundary[bndryIndex] = vertOffset + 1;
                boundary[bndryIndex + 1] = vertOffset + 2;
                bndryIndex += 2;
                boundary[bndryIndex] = vertOffset + 2;
                boundary[bndryIndex + 1] = vertOffset;
                bndryIndex += 2;

            }

            // The boundary count equals three edges per triangle, matching the size of the
            // boundary array.
            dyndispModel.AddSeabedMesh(totalVertices, numIndicies, boundaryDefn,
                vertices, normals, indicies, boundary);
        }

        /// <summary>
        /// INTERNAL: Determines the extents a seabed should cover, giving the model a
        /// little extra 'buffer' around its edge.
        /// </summary>
        /// <param name="DyndispModel">The dyndisp model.</param>
        /// <returns>The extents of the seabed.</returns>
        private Extents3D GetSeabedExtents(BRANELORDynDispModel DyndispModel)
        {
            // The three 2D seabed types are extruded profiles and need deeper vertical padding
            // than the others.
            bool is2DSeabed = m_SeabedInfo.SeabedType == SeabedInfo.SeabedModelType.Linear2D ||
                m_SeabedInfo.SeabedType == SeabedInfo.SeabedModelType.CubicBessel2D ||
                m_SeabedInfo.SeabedType == SeabedInfo.SeabedModelType.CubicSpline2D;

            // A margin of at least 100 model units keeps a very small model from getting a seabed
            // no bigger than itself.
            double MIN_OFFSET = 100;
            double HORIZONTAL_OFFSET_PERCENT = 0.25;
            double OFFSET_FACTOR = 0.5;

            double offset = 0.0;
            if (is2DSeabed)
            {
                // A 2D seabed is padded only by the vertical range, with at least 100 units. A 3D
                // seabed is also widened by a quarter of the X range and by the Y range.
                offset = Math.Max(MIN_OFFSET, m_ExtentsHelper.ZRange);
            }
            else
            {
                offset = Math.Max(HORIZONTAL_OFFSET_PERCENT * m_ExtentsHelper.XRange,
                                    Math.Max(MIN_OFFSET,
                                    Math.Max(m_ExtentsHelper.YRange, m_ExtentsHelper.ZRange)));
            }

            double horizontalDistance = m_ExtentsHelper.YRange * OFFSET_FACTOR / 2.0;
            if (offset > m_ExtentsHelper.YRange)
            {
                // When the margin exceeds the model's own Y span, the margins are sized so the
                // total width becomes offset * 1.5. For example, with YRange 40 and offset 100,
                // each side gets (150 - 40) / 2 = 55, so the seabed spans 150. Otherwise each side
                // gets a quarter of the span: YRange 300 gives 75 per side, for a total width of
                // 450.
                horizontalDistance = (offset * (OFFSET_FACTOR + 1.0) - m_ExtentsHelper.YRange) / 2.0;
            }

            double minY = m_ExtentsHelper.MinY - horizontalDistance;
            double maxY = m_ExtentsHelper.MaxY + horizontalDistance;

            double verticalDistance = m_ExtentsHelper.ZRange * OFFSET_FACTOR / 2.0;
            if (offset > m_ExtentsHelper.ZRange)
            {
                verticalDistance = (offset * (OFFSET_FACTOR + 1.0) - m_ExtentsHelper.ZRange) / 2.0;
            }
            if (is2DSeabed)
            {
                // A 2D seabed is extruded over Z, so it is made at least as deep on each side as
                // it is wide. This keeps the strip from looking thin next to a long horizontal
                // model.
                verticalDistance = Math.Max(horizontalDistance, verticalDistance);
            }

            double minZ = m_ExtentsHelper.MinZ - verticalDistance;
            double maxZ = m_ExtentsHelper.MaxZ + verticalDistance;

            // Only the Y and Z bounds are read by the seabed generators, so X is left at zero
            // here.
            return new Extents3D(0.0, 0.0, minY, maxY, minZ, maxZ);
        }

        /// <summary>
        /// INTERNAL: Extracts the profile placement information into seperate float lists,
        /// <c>x,y,z</c> locations and <c>x0x,x0y,x0z,x1x -> x3z</c> cosines.
        /// </summary>
        /// <param name="dictionary">The dictionary containing the profile information.</param>
        /// <param name="profilePointLocations">The profile point locations.</param>
        /// <param name="profileDirections">The profile directions.</param>
        private static void ExtractProfilePlacementDataIntoLists(
            Dictionary<int, VesselPositionInfo> dictionary,
            List<float> profilePointLocations,
            List<float> profileDirections)
        {
            foreach (var profilePair in dictionary)
            {
                VesselPositionInfo profileInfo = profilePair.Value;
                // Each entry adds 3 location floats and 9 direction cosines, with axis 0 first.
                profilePointLocations.Add((float)profileInfo.CentreOfProfileOrigin.x);
                profilePointLocations.Add((float)profileInfo.CentreOfProfileOrigin.y);
                profilePointLocations.Add((float)profileInfo.CentreOfProfileOrigin.z);
                profileDirections.Add((float)profileInfo.Orientation[0].x);
                profileDirections.Add((float)profileInfo.Orientation[0].y);
                profileDirections.Add((float)profileInfo.Orientation[0].z);
                profileDirections.Add((float)profileInfo.Orientation[1].x);
                profileDirections.Add((float)profileInfo.Orientation[1].y);
                profileDirections.Add((float)profileInfo.Orientation[1].z);
                profileDirections.Add((float)profileInfo.Orientation[2].x);
                profileDirections.Add((float)profileInfo.Orientation[2].y);
                profileDirections.Add((float)profileInfo.Orientation[2].z);
            }
        }

        /// <summary>
        /// Adds the lines and polygons of the profile items to the given dyndisp model.
        /// </summary>
        /// <param name="dyndispModel">The model to update.</param>
        /// <param name="profilesDictionary">The profile files to add.</param>
        /// <param name="profileType">The type of the profiles, 1 for vessels and 2 for bodies.</param>
        private static void AddProfileItemsToDyndispModel(BRANELORDynDispModel dyndispModel,
            Dictionary<int, ProfileFile.ProfileFile> profilesDictionary, int profileType)
        {
            foreach (var profilePairs in profilesDictionary)
            {
                if (profilePairs.Value == null)
                {
                    continue;
                }

                //Verify AuxiliarySection of Profile File
                AuxiliaryInfo auxInfo = profilePairs.Value.AuxiliaryInfo;
                if (auxInfo == null)
                {
                    continue;
                }

                // Profile lines and polygons use the aux node coordinates as stored, and their
                // placement is passed separately through SetProfilePositions.
                foreach (var auxElement in auxInfo.AuxElems)
                {
                    AuxiliaryInfo.AuxNodeInfo startNode = auxInfo.AuxNodes[auxElement.Value.Node1];
                    AuxiliaryInfo.AuxNodeInfo endNode = auxInfo.AuxNodes[auxElement.Value.Node2];
                    dyndispModel.AddProfileLine(profileType, profilePairs.Key,
                        (float)startNode.Location.X, (float)startNode.Location.Y, (float)startNode.Location.Z,
                        (float)endNode.Location.X, (float)endNode.Location.Y, (float)endNode.Location.Z,
                        auxElement.Value.Colour.ToInt());
                }

                foreach (var auxPanel in auxInfo.AuxPanels)
                {
                    AuxiliaryInfo.AuxNodeInfo node1 = auxInfo.AuxNodes[auxPanel.Value.Node1];
                    AuxiliaryInfo.AuxNodeInfo node2 = auxInfo.AuxNodes[auxPanel.Value.Node2];
                    AuxiliaryInfo.AuxNodeInfo node3 = auxInfo.AuxNodes[auxPanel.Value.Node3];
                    dyndispModel.AddProfilePoly(profileType, profilePairs.Key,
                    (float)node1.Location.X, (float)node1.Location.Y, (float)node1.Location.Z,
                    (float)node2.Location.X, (float)node2.Location.Y, (float)node2.Location.Z,
                    (float)node3.Location.X, (float)node3.Location.Y, (float)node3.Location.Z,
                    auxPanel.Value.Colour.ToInt());
                }
            }
        }
        #endregion
        #region Definition checks

        /// <summary>
        /// INTERNAL: Determines if a node, given it's number, is defined.
        /// </summary>
        /// <param name="NodeNum">The node number to check</param>
        /// <returns>True if the node is defined, false otherwise</returns>
        private bool IsNodeDefinedA(int NodeNum)
        {
            // A node counts as defined only if it exists and has a position.
            return m_NodePositions != null &&
                m_NodePositions.ContainsKey(NodeNum) &&
                IsNodeDefinedA(m_NodePositions[NodeNum]);
        }

        /// <summary>
        /// INTERNAL: Determines if a given node is defined
        /// </summary>
        /// <param name="node">The node to check.</param>
        /// <returns>True if the node contains a valid position vector,
        /// false otherwise</returns>
        private static bool IsNodeDefinedA(PhysicalNode node)
        {
            return node != null && node.Position != null;
        }

        /// <summary>
        /// INTERNAL: Determines if an element is defined, given the element number.
        /// </summary>
        /// <param name="ElemNum">The element number to check for definition</param>
        /// <returns>True if the element is defined, else false</returns>
        private bool IsElementDefinedA(int ElemNum)
        {
            return m_Elements != null &&
                m_Elements.ContainsKey(ElemNum) &&
                IsElementDefinedA(m_Elements[ElemNum]);
        }

        /// <summary>
        /// INTERNAL: Determines if the given element is defined.
        /// </summary>
        /// <param name="element">The element to test.</param>
        /// <returns>If both nodes connected to the element are defined
        /// then true is returned else false.</returns>
        private bool IsElementDefinedA(PhysicalElement element)
        {
            if (element == null)
            {
                return false;
            }
            return this.IsNodeDefinedA(element.FirstNode) &&
                this.IsNodeDefinedA(element.LastNode);
        }

        /// <summary>
        /// INTERNAL: Determines if an aux node is defined, given it's number
        /// </summary>
        /// <param name="NodeNum">The aux node number to test</param>
        /// <returns>True if the node is defined, false otherwise</returns>
        private bool IsAuxNodeDefinedA(int NodeNum)
        {
            return m_AuxNodePositions != null &&
                m_AuxNodePositions.ContainsKey(NodeNum) &&
                IsAuxNodeDefinedA(m_AuxNodePositions[NodeNum]);
        }

        /// <summary>
        /// INTERNAL: Determines if a given Aux Node is defined
        /// </summary>
        /// <param name="node">The aux node to test</param>
        /// <returns>True if the node contains a valid position vector,
        /// false otherwise</returns>
        private bool IsAuxNodeDefinedA(PhysicalNode node)
        {
            return node != null && node.Position != null;
        }

        /// <summary>
        /// INTERNAL: Determines if an aux element is defined, given the element number.
        /// </summary>
        /// <param name="ElemNum">the number of the aux element to test</param>
        /// <returns>True if both nodes are defined in the aux element</returns>
        private bool IsAuxElementDefinedA(int ElemNum)
        {
            return m_AuxElements != null &&
                m_AuxElements.ContainsKey(ElemNum) &&
                IsAuxElementDefinedA(m_AuxElements[ElemNum]);
        }

        /// <summary>
        /// INTERNAL: Determines if a given aux element is defined.
        /// </summary>
        /// <param name="element">The element to test.</param>
        /// <returns>If both nodes connected to the element are defined
        /// then true is returned else false.</returns>
        private bool IsAuxElementDefinedA(PhysicalElement element)
        {
            if (element == null)
            {
                return false;
            }
            return this.IsAuxNodeDefinedA(element.FirstNode) &&
                this.IsAuxNodeDefinedA(element.LastNode);

        }

        /// <summary>
        /// INTERNAL: Determines if a panel is defined, given the panel number.
        /// </summary>
        /// <param name="PanelNum">The number of the panel to test</param>
        /// <returns>If the panel is defined</returns>
        private bool IsPanelDefinedA(int PanelNum)
        {
            return m_PanelElements != null &&
                m_PanelElements.ContainsKey(PanelNum) &&
                IsPanelDefinedA(m_PanelElements[PanelNum]);
        }

        /// <summary>
        /// INTERNAL: Determines if a given panel element is defined
        /// </summary>
        /// <param name="elem">The element to test</param>
        /// <returns>If the element is defined</returns>
        private bool IsPanelDefinedA(PhysicalPanel elem)
        {
            // Panels refer to aux node numbers, so they are checked against the aux nodes.
            return elem == null
                ? false
                : this.IsAuxNodeDefinedA(elem.FirstNode) &&
                this.IsAuxNodeDefinedA(elem.SecondNode) &&
                this.IsAuxNodeDefinedA(elem.ThirdNode);
        }
        #endregion
        #region Item lookups

        /// <summary>
        /// INTERNAL: A helper method to get a node, or one of the nodes which is 
        /// equivalent to it.
        /// </summary>
        /// <param name="nodeNum">The node num to check for an equivalent node</param>
        /// <returns>The node or one of the nodes which are equivalent, null if none
        /// exists.</returns>
        private PhysicalNode GetEquivalenceNodeA(int nodeNum)
        {
            // The node itself is tried first and then its direct equivalents. Equivalences of
            // equivalents are not followed.
            PhysicalNode retNode = this.m_NodePositions.ContainsKey(nodeNum)
                ? this.m_NodePositions[nodeNum]
                : null;
            if (retNode != null)
            {
                return retNode;
            }
            HashSet<int> equivalentNodes = this.GetEquivalentNodesA(nodeNum);
            if (equivalentNodes == null)
            {
                return null;
            }
            foreach (int num in equivalentNodes)
            {
                if (num != nodeNum)
                {
                    retNode = this.m_NodePositions.ContainsKey(num) ? this.m_NodePositions[num] : null;
                    if (retNode != null)
                    {
                        return retNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// INTERNAL: Gets an element of a given element number.
        /// </summary>
        /// <param name="ElemNum">THe number of the element to get</param>
        /// <returns>THe <see cref="PhysicalElement"/> requested, null if the element
        /// does not exist in the model.</returns>
        private PhysicalElement GetElementA(int ElemNum)
        {
            return this.m_Elements.ContainsKey(ElemNum) ? this.m_Elements[ElemNum] : null;
        }

        /// <summary>
        /// INTERNAL: A helper method to get an aux element from an aux element number.
        /// </summary>
        /// <param name="AuxElemNum">The aux element to return</param>
        /// <returns>The aux element that was requested, null if the element num
        /// does not exist.</returns>
        private PhysicalElement GetAuxiliaryElementA(int AuxElemNum)
        {
            return this.m_AuxElements.ContainsKey(AuxElemNum)
                ? this.m_AuxElements[AuxElemNum]
                : null;
        }

        /// <summary>
        /// INTERNAL: Gets the element connected to the node <paramref name="firstNode"/>
        /// which also connects to the node <paramref name="secondNode"/>.
        /// </summary>
        /// <param name="firstNode">The first node of the element.</param>
        /// <param name="secondNode">The second node of the element.</param>
        /// <returns>The element that meets the given criteria, null if not found.</returns>
        private PhysicalElement GetElementFromNodesA(int firstNode, int secondNode)
        {
            if (!this.m_ElementsConnectedAtNode.ContainsKey(firstNode))
            {
                return null;
            }
            // The element may join the two nodes in either direction.
            return this.m_ElementsConnectedAtNode[firstNode].FirstOrDefault(
                element => element.FirstNode == secondNode || element.LastNode == secondNode);
        }

        /// <summary>
        /// INTERNAL: Gets the panel of a given panel number.
        /// </summary>
        /// <param name="PanelNum">The number of the panel.</param>
        /// <returns>The panel, null if it does not exist.</returns>
        private object GetPanelA(int PanelNum)
        {
            if (!this.m_PanelElements.ContainsKey(PanelNum))
            {
                return null;
            }
            return this.m_PanelElements[PanelNum];
        }

        /// <summary>
        /// INTERNAL: Gets the cable of a given cable number.
        /// </summary>
        /// <param name="CableNum">The number of the cable.</param>
        /// <returns>The cable, null if it does not exist.</returns>
        private PhysicalCable GetPileOrCableA(int CableNum)
        {
            if (!this.m_Cables.ContainsKey(CableNum))
            {
                return null;
            }
            return this.m_Cables[CableNum];
        }

        /// <summary>
        /// INTERNAL: Gets the nodes which are equivalent to the given node.
        /// </summary>
        /// <param name="NodeNum">The node number.</param>
        /// <returns>The equivalent nodes, null if there are none.</returns>
        private HashSet<int> GetEquivalentNodesA(int NodeNum)
        {
            if (this.m_EquivalentNodes.ContainsKey(NodeNum))
            {
                return this.m_EquivalentNodes[NodeNum];
            }
            return null;
        }
        #endregion
        #region Generic Set Support

        /// <summary>
        /// Finds the set which COULD be an element geom set. This means that <see cref="GeometricInfo"/>
        /// is associated with that set.
        /// </summary>
        /// <param name="ElementNumber">The element number to find</param>
        /// <returns>the SetDef that could give the element its props.</returns>
        public SetDef FindGeomSetFromElement(int ElementNumber)
        {
            // Only sets that have geometric data are searched, and the first containing the
            // element is returned.
            return this.m_SetDefinitions.Values.Where(a => this.GeomSetExists(a.SetName)).FirstOrDefault(a => a.Elements.Contains(ElementNumber));
        }

        /// <summary>
        /// Finds the set which COULD be an element hydro set. This means that <see cref="HydrodynamicInfo"/>
        /// is associated with that set.
        /// </summary>
        /// <param name="ElementNumber">The element number to find</param>
        /// <returns>the SetDef that could give the element its props.</returns>
        public SetDef FindHydroSetFromElement(int ElementNumber)
        {
            return this.m_SetDefinitions.Values.Where(a => this.HydrodynamicSetExists(a.SetName)).FirstOrDefault(a => a.Elements.Contains(ElementNumber));
        }

        /// <summary>
        /// Finds the set which COULD be an element internal fluid set. This means that <see cref="InternalFluidInfo"/>
        /// is associated with that set.
        /// </summary>
        /// <param name="ElementNumber">The element number to find</param>
        /// <returns>the SetDef that could give the element its props.</returns>
        public SetDef FindInternalFluidSetFromElement(int ElementNumber)
        {
            return this.m_SetDefinitions.Values.Where(a => this.InternalFluidSetExists(a.SetName)).FirstOrDefault(a => a.Elements.Contains(ElementNumber));
        }

        /// <summary>
        /// Finds the first set which contains the given number as an element.
        /// </summary>
        /// <param name="node">The number to find.</param>
        /// <returns>The first set found, null if none.</returns>
        private SetDef FindSetFromNode(int node)
        {
            return this.m_SetDefinitions.Values.FirstOrDefault(a => a.Elements.Contains(node));
        }

        /// <summary>
        /// Finds the sets that a given element is contained in.
        /// </summary>
        /// <param name="element">The element number.</param>
        /// <returns>The sets containing the element.</returns>
        private IEnumerable<SetDef> FindSetFromElement(int element)
        {
            return this.m_SetDefinitions.Values.Where(a => a.Elements.Contains(element));
        }

        /// <summary>
        /// A helper method to get possible geometric info required between two nodes
        /// of a cable.
        /// </summary>
        /// <param name="possibleSets">The list of possible geometric sets that the element could be</param>
        /// <returns>the first instance of <see cref="GeometricInfo"/> which is associated with a set
        /// that the element could be in</returns>
        private GeometricInfo FirstPossibleGeomInfoFromSets(HashSet<string> possibleSets)
        {
            FindAllRelatedSet(possibleSets);

            foreach (string setName in possibleSets)
            {
                string cleanSetName = SetBase.CleanSetName(setName);
                if (m_GeometricSets.ContainsKey(cleanSetName))
                {
                    return m_GeometricSets[cleanSetName];
                }
            }
            return null;
        }

        /// <summary>
        /// A helper method to get possible internal fluid info required between two nodes
        /// of a cable.
        /// </summary>
        /// <param name="possibleSets">The list of possible internal fluid sets that the element could be</param>
        /// <returns>the first instance of <see cref="InternalFluidInfo"/> which is associated with a set
        /// that the element could be in</returns>
        private InternalFluidInfo FirstPossibleInternalFluidInfoFromSets(HashSet<string> possibleSets)
        {
            FindAllRelatedSet(possibleSets);

            foreach (string setName in possibleSets)
            {
                string cleanSetName = SetBase.CleanSetName(setName);
                if (m_InternalFluidSets.ContainsKey(cleanSetName))
                {
                    return m_InternalFluidSets[cleanSetName];
                }
            }
            return null;
        }
        #endregion
        #region Colours and diameters

        /// <summary>
        /// Gets the automatic colour index of an element from the set colours, 
        /// or from the geometric set it is in.
        /// </summary>
        /// <param name="ElementNum">The element number.</param>
        /// <returns>The colour index.</returns>
        private int GetAutomaticElementColourIndiceA(int ElementNum)
        {
            // The marking map is walked backwards, so an entry later in enumeration order
            // overrides an earlier one that holds the same element. A match returns a negative
            // index from the named colour table.
            for (int index = m_MarkingToColourNameMap.Count() - 1; index >= 0; index--)
            {
                string setName = m_MarkingToColourNameMap.ElementAt(index).Key;
                if (m_SetDefinitions.ContainsKey(setName) && m_SetDefinitions[setName].Elements.Contains(ElementNum))
                {
                    return GetColourIndexFromName(m_MarkingToColourNameMap[setName]);
                }
            }
            // When no marking applies, the position of the element's geometric set among all
            // geometric sets becomes a non-negative automatic colour index. An element in no
            // geometric set gets 0.
            for (int index = m_GeometricSets.Count() - 1; index >= 0; index--)
            {
                string setName = m_GeometricSets.ElementAt(index).Key;
                if (m_SetDefinitions.ContainsKey(setName) && m_SetDefinitions[setName].Elements.Contains(ElementNum))
                {
                    return index;
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the colour table index of a named colour as a negative one based index.
        /// </summary>
        /// <param name="colourName">The name of the colour.</param>
        /// <returns>The negative one based index of the colour, 0 if not found.</returns>
        private int GetColourIndexFromName(string colourName)
        {
            colourName = ColourNamer.GetStandardColourName(colourName);
            for (int index = 0; index < m_ColourNameToValue.Count(); index++)
            {
                if (m_ColourNameToValue.ElementAt(index).Key.Equals(colourName, StringComparison.OrdinalIgnoreCase))
                {
                    // Named colours are returned as negative one-based indices so they cannot be
                    // confused with automatic indices: the third entry gives -3. Zero means not
                    // found, which reads the same as automatic colour 0.
                    return (index + 1) * -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the automatic colour of the panel.
        /// </summary>
        /// <param name="panelNumber">The panel number.</param>
        /// <returns>The colour of the panel.</returns>
        private BRANELORColour GetAutomaticPanelColour(int panelNumber)
        {
            if (m_AuxiliaryPanelBodies.ContainsKey(panelNumber))
            {
                return m_AuxiliaryPanelBodies[panelNumber];
            }
            return BRANELORColours.DarkGray;
        }

        /// <summary>
        /// Gets the colour index for a given element
        /// </summary>
        /// <param name="ElemNum">The element number.</param>
        /// <param name="Aux">True if the element is an aux element.</param>
        /// <returns>The index of the element colour</returns>
        private int GetElementColourIndex(int ElemNum, bool Aux)
        {
            // An explicit index from the input always beats the automatic colour. For an aux
            // element, the normal-element table is still checked when the aux table has no entry.
            if (Aux && m_AuxElemColorIndex.ContainsKey(ElemNum))
            {
                return m_AuxElemColorIndex[ElemNum];
            }
            if (m_ElemColorIndex.ContainsKey(ElemNum))
            {
                return m_ElemColorIndex[ElemNum];
            }
            int colorIndex = GetAutomaticElementColourIndiceA(ElemNum);
            // Only automatic (non-negative) indices wrap round the 14 cable colours, so index 15
            // becomes 1. Negative named indices are passed through unchanged.
            if (colorIndex >= 0)
                colorIndex = colorIndex % ModelDescription.CableColours.GetLength(0);
            return colorIndex;
        }

        /// <summary>
        /// The outer diameter of an element.
        /// </summary>
        /// <param name="ElemNum">Element number</param>
        /// <returns>The outer diameter.</returns>
        private double GetElementOuterDiameterA(int ElemNum)
        {
            return GetOuterDiameterA(ElemNum, false);
        }

        /// <summary>
        /// The outer diameter of an aux element
        /// </summary>
        /// <param name="ElemNum">The number of the aux element</param>
        /// <returns>the outer diameter.</returns>
        private double GetAuxiliaryElementOuterDiameterA(int ElemNum)
        {
            return GetOuterDiameterA(ElemNum, true);
        }

        /// <summary>
        /// The outer diameter of an element or aux element, no less than 0.1.
        /// </summary>
        /// <param name="ElemNum">The element number.</param>
        /// <param name="Aux">True if the element is an aux element.</param>
        /// <returns>The outer diameter.</returns>
        private double GetOuterDiameterA(int ElemNum, bool Aux)
        {
            PhysicalElement ele = Aux ? GetAuxiliaryElementA(ElemNum) : GetElementA(ElemNum);
            if (ele != null && ele.Diaful.HasValue)
            {
                return ele.Diaful.Value;
            }
            // If we don't have a specific diameter for this element, we need to calculate it
            // from the GeometricsSet.
            SetDef def = Aux ? null : this.FindGeomSetFromElement(ElemNum);
            if (def == null)
            {
                return 0.1;
            }
            GeometricInfo geomInfo = this.GetGeometryInfo(def);
            if (geomInfo == null)
            {
                return 0.1;
            }
            double dia = 0;
            if (geomInfo.DistanceVaryingProps)
            {
                // Tapered properties are sampled at the middle of the element, measured as a
                // fraction of the whole set length.
                float pos = GetPosIn2NodeSet(def, ElemNum, SegPos.Middle);
                dia = geomInfo.GetContactDiameter(pos);
            }
            else
            {
                dia = geomInfo.ContactDiameter;
            }
            // Diameters below 0.1 are raised to 0.1 so that very thin or zero-diameter elements
            // still show up.
            if (dia < 0.1)
                return 0.1;
            return dia;
        }
        #endregion
        #region Cable curves

        /// <summary>
        /// INTERNAL: Generates the nodes along the cables from the curve generations
        /// that were defined.
        /// </summary>
        private void GenerateCurveNodes()
        {
            foreach (PhysicalCable cable in m_Cables.Values)
            {
                foreach (PhysicalCable.CurveGeneration generation in cable.CurveGenerations)
                {
                    int startNode = generation.StartNode;
                    int endNode = generation.EndNode;
                    int increment = generation.Increment;
                    double startDistance = cable.GetDistanceOfNode(startNode);
                    double endDistance = cable.GetDistanceOfNode(endNode);
                    int node = startNode + increment;
                    // Only increasing runs generate nodes here. The end node itself is excluded
                    // because its distance is already known.
                    while (node < endNode)
                    {
                        // Generated nodes are spaced along the cable in proportion to their node
                        // numbers. For example, with start node 100 at distance 0, end node 110 at
                        // distance 50 and increment 2, node 102 lands at 10 and node 108 at 40.
                        double distance = (double)(node - startNode) / (double)(endNode - startNode) * (endDistance - startDistance);
                        AddNodeCurvDirect(node, cable.CableNum, distance + startDistance);
                        node += increment;
                    }
                }
            }
        }

        /// <summary>
        /// INTERNAL: Positions the nodes defined along the cables, using the cable
        /// profile, or a straight line if the profile could not be determined.
        /// </summary>
        private void PositionCurveNodes()
        {
            foreach (PhysicalCable cable in m_Cables.Values)
            {
                PhysicalNode start = GetEquivalenceNodeA(cable.StartNode);
                PhysicalNode end = GetEquivalenceNodeA(cable.EndNode);
                double weight = GetCableApparentWeight(cable.CableNum);
                // A seabed counts as flat for the cable profile only when it has no profile
                // points. Profile and file seabeds are treated as no seabed.
                bool flatSeabed = m_SeabedInfo != null && m_SeabedInfo.ProfilePoints == null;
                double slope = 0.0;
                double direction = 0.0;
                if (flatSeabed)
                {
                    slope = m_SeabedInfo.SeabedSlopeRad;
                    direction = m_SeabedInfo.SeabedDirectionRad;
                }

                if (start == null || end == null || start.Position == null || end.Position == null)
                {
                    continue;
                }
                // A zero weight is replaced by 1 so the catenary profile can still be computed.
                // This happens whenever ocean or geometric data is missing, because the section
                // weight is then 0.
                if (DoubleComparer.AlmostEquals(weight, 0.0))
                {
                    weight = 1.0;
                }

                SingleCableProfile profile = new SingleCableProfile(start.Position, end.Position, weight,
                    cable.TotalLength, flatSeabed, slope, direction, 0.0);
                // Nodes go on the catenary only when the profile solved cleanly. Otherwise they
                // fall back to the straight line below.
                if (profile.Problem == SingleCableProfile.ProfileProblem.None)
                {
                    foreach (var curveNode in cable.DefinedCurveFromNodes)
                    {
                        int nodeNum = curveNode.Value;
                        Vector3d position = profile.Position(curveNode.Key);
                        // The curve node was stored with a null position by AddNodeCurvDirect, and
                        // this step gives it one.
                        PhysicalNode node = m_NodePositions[nodeNum];
                        if (node != null)
                        {
                            node.Position = position;
                        }
                    }
                    continue;
                }

                // Place the nodes on a straight line between the end points.
                double straightLength = start.Position.Distance(end.Position);
                foreach (var curveNode in cable.DefinedCurveFromNodes)
                {
                    int nodeNum = curveNode.Value;
                    // The cable length is scaled onto the straight chord. For example, a 100-long
                    // cable with an 80-long chord puts a node at cable distance 25 at 20 along the
                    // chord.
                    double distance = curveNode.Key / cable.TotalLength * straightLength;
                    Vector3d position = start.Position.PointTowards(end.Position, distance);
                    PhysicalNode node = m_NodePositions[nodeNum];
                    if (node != null)
                    {
                        node.Position = position;
                    }
                }
            }
        }

        /// <summary>
        /// INTERNAL: Determines the apparent weight of a whole cable, from the elements
        /// between its defined nodes.
        /// </summary>
        /// <param name="CableNum">The cable number.</param>
        /// <returns>The apparent weight of the cable, 0 if the cable does not exist.</returns>
        private double GetCableApparentWeight(int CableNum)
        {
            PhysicalCable cable = GetPileOrCableA(CableNum);
            if (cable == null)
            {
                return 0.0;
            }
            double weight = 0.0;
            PhysicalElement element = null;
            double segmentLength;
            double lastDistance = 0.0;
            int node;
            int lastNode = cable.StartNode;
            // Distances are sorted so that consecutive entries give the cable segments in order
            // from the start node.
            List<double> distances = new List<double>(cable.DefinedCurveFromNodes.Keys);
            distances.Sort();
            foreach (double distance in distances)
            {
                segmentLength = distance - lastDistance;
                node = cable.DefinedCurveFromNodes[distance];
                // Only segments joined by a single element add weight. A segment without a
                // connecting element contributes nothing.
                element = GetElementFromNodesA(lastNode, node);
                if (element != null)
                {
                    weight += GetApparentCableSectionWeight(element.ElemNum, segmentLength);
                }
                lastNode = node;
                lastDistance = distance;
            }
            // The last stored node is joined to the cable end node over the remaining length.
            segmentLength = cable.TotalLength - lastDistance;
            node = cable.EndNode;
            element = GetElementFromNodesA(lastNode, node);
            if (element != null)
            {
                weight += GetApparentCableSectionWeight(element.ElemNum, segmentLength);
            }
            return weight;
        }

        /// <summary>
        /// Determines the apparent weight of a given section of a cable
        /// </summary>
        /// <param name="elementNum">The element to use to determine the 
        /// geometric information needed for the calculation.</param>
        /// <param name="length">The length of the segment</param>
        /// <returns>The apparent weight of the section.</returns>
        private double GetApparentCableSectionWeight(int elementNum, double length)
        {
            if (length <= 0)
            {
                return 0.0;
            }

            // if we have not defined the ocean yet... return 0.
            if (m_WaterDepth == null || m_WaterDensity == null || m_Gravity == null)
            {
                return 0.0;
            }
            SetDef geomSet = FindGeomSetFromElement(elementNum);
            SetDef fluidSet = FindInternalFluidSetFromElement(elementNum);

            if (geomSet == null)
            {
                return 0.0;
            }
            GeometricInfo geom = GetGeometryInfo(geomSet);
            InternalFluidInfo fluid = fluidSet == null ? null : GetInternalFluidInfo(fluidSet);

            if (geom == null)
            {
                return 0.0;
            }

            float di = 0;
            float db = 0;
            float mi = 0;
            if (geom.DistanceVaryingProps)
            {
                float pos = GetPosIn2NodeSet(geomSet, elementNum, SegPos.Middle);

                di = geom.GetInternalDiameter(pos);
                db = geom.GetBuoyancyDiameter(pos);
                mi = geom.GetMassPerUnitLength(pos);
            }
            else
            {
                di = geom.InternalDiameter;
                db = geom.BuoyancyDiameter;
                mi = geom.MassPerUnitLength;
            }

            // This is the displaced water mass per unit length, pi * (Db/2)^2 * density. For
            // example, Db 0.5 with density 1025 gives about 201.3 kg/m.
            double GpB = (Math.PI * Math.Pow(db / 2, 2) * m_WaterDensity.Value);
            double qi = fluid == null ? 0.0 : fluid.GetInternalFluidMassPerUnitLength(di);

            // The result is (structural mass + internal fluid - displaced mass) * length *
            // gravity. A negative result means the section is buoyant.
            return ((mi + qi - GpB) * length * m_Gravity.Value);
        }

        /// <summary>
        /// Retrieves the number of normal and aux objects in use by the model.
        /// </summary>
        /// <param name="NormalNodes">Receives the total number of normal nodes</param>
        /// <param name="AuxNodes">Receives the total number of auxiliary nodes</param>
        /// <param name="NormalElements">Receives the total number of normal elements</param>
        /// <param name="AuxElems">Receives the total number of auxiliary elements</param>
        /// <param name="NumPanels">Receives the total number of panels</param>
        /// <param name="ProfileAuxElems">Receives the total number of profile elements</param>
        /// <param name="ProfilePanels">Receives the total number of profile panels</param>
        void GetModelCounts(
            out int NormalNodes,
            out int AuxNodes,
            out int NormalElements,
            out int AuxElems,
            out int NumPanels,
            out int ProfileAuxElems,
            out int ProfilePanels)
        {
            NormalNodes = 0;
            AuxNodes = 0;
            NormalElements = 0;
            AuxElems = 0;
            NumPanels = 0;
            ProfileAuxElems = 0;
            ProfilePanels = 0;
            foreach (var item in m_NodePositions.Values)
            {
                if (IsNodeDefinedA(item))
                {
                    NormalNodes++;
                }
            }
            foreach (var item in m_AuxNodePositions.Values)
            {
                if (IsAuxNodeDefinedA(item))
                {
                    AuxNodes++;
                }
            }

            foreach (var item in m_Elements.Values)
            {
                if (IsElementDefinedA(item))
                {
                    NormalElements++;
                }
            }
            foreach (var item in m_AuxElements.Values)
            {
                if (IsAuxElementDefinedA(item))
                {
                    AuxElems++;
                }
            }
            foreach (var item in m_PanelElements.Values)
            {
                if (IsPanelDefinedA(item))
                {
                    NumPanels++;
                }
            }

            foreach (var file in m_VesselProfileFiles.Keys)
            {
                // Profiles without auxiliary data add nothing. This matches
                // AddProfileItemsToDyndispModel, which skips them too.
                if (m_VesselProfileFiles[file] != null && m_VesselProfileFiles[file].AuxiliaryInfo != null)
                {
                    ProfileAuxElems += m_VesselProfileFiles[file].AuxiliaryInfo.AuxElems.Count;
                    ProfilePanels += m_VesselProfileFiles[file].AuxiliaryInfo.AuxPanels.Count;
                }
            }
            foreach (var file in m_BodyProfileFiles.Keys)
            {
                if (m_BodyProfileFiles[file] != null && m_BodyProfileFiles[file].AuxiliaryInfo != null)
                {
                    ProfileAuxElems += m_BodyProfileFiles[file].AuxiliaryInfo.AuxElems.Count;
                    ProfilePanels += m_BodyProfileFiles[file].AuxiliaryInfo.AuxPanels.Count;
                }
            }

        }
        #endregion
        #region IModelDescription Members

        /// <summary>
        /// Adds a node to the model description. This marks a single node that is
        /// to be used in this model.
        /// </summary>
        /// <param name="NodeNum">
        /// The number of the node that is used to identify this node for later use.
        /// </param>
        /// <param name="X">The 'X' value of this node.</param>
        /// <param name="Y">The 'Y' value of this node..</param>
        /// <param name="Z">The 'Z' value of this node.</param>
        /// <param name="Contact">Contact.</param>
        public void AddNodeDirect(int NodeNum, double X, double? Y, double? Z, int Contact)
        {
            this.m_NodePositions[NodeNum] = new PhysicalNode(NodeNum, X, Y ?? 0.0, Z ?? 0.0, Contact);
        }

        /// <summary>
        /// Adds an aux node directly to the model description. This is a node that can be used 
        /// in a profile object.
        /// </summary>
        /// <param name="NodeNum">The number of the aux node.</param>
        /// <param name="X">The 'X' value of this node.</param>
        /// <param name="Y">The 'Y' value of this node.</param>
        /// <param name="Z">The 'Z' value of this node.</param>
        public void AddNodeAuxDirect(int NodeNum, double X, double? Y, double? Z)
        {
            this.m_AuxNodePositions[NodeNum] = new PhysicalNode(NodeNum, X, Y ?? 0.0, Z ?? 0.0, 0);
        }

        /// <summary>
        /// Adds nodes to the model generated on a straight line between two nodes.
        /// </summary>
        /// <param name="StartNode">The number of the node to start generating at.</param>
        /// <param name="EndNode">The node to end generating at.</param>
        /// <param name="Increment">How far after each generated node to increment the node number</param>
        public void AddNodesGenerate(int StartNode, int EndNode, int? Increment)
        {
            PhysicalNode start = this.GetEquivalenceNodeA(StartNode);
            PhysicalNode end = this.GetEquivalenceNodeA(EndNode);
            // Both end nodes must already have positions, possibly through an equivalent node,
            // before any nodes can be placed between them.
            if (start == null || end == null ||
                start.Position == null || end.Position == null)
            {
                return;
            }
            // A zero increment would never advance, so the request is ignored.
            if (Increment != null && Increment == 0)
            {
                return;
            }
            // With no increment given, the step follows the direction from start to end: +1 going
            // up, -1 going down.
            int inc = Increment == null ? (StartNode < EndNode) ? 1 : -1 : Increment.Value;

            // A positive step cannot reach a lower end node, so that combination is dropped.
            if (inc > 0 && StartNode > EndNode)
            {
                return;
            }

            // The integer division counts the increments that fit. The count is reduced by one
            // when the last step would reach or pass the end node, so the end node itself is never
            // regenerated. For example, 10 to 20 by 2 gives nodes 12, 14, 16 and 18, spaced one
            // fifth of the distance apart.
            int numNodes = (EndNode - StartNode) / inc;
            if (inc > 0 ? (StartNode + (numNodes * inc)) >= EndNode : (StartNode + (numNodes * inc)) <= EndNode)
            {
                numNodes--;
            }

            double distanceBetweenNodes = start.Position.Distance(end.Position) / (numNodes + 1);
            for (int dex = 1; dex <= numNodes; dex++)
            {
                int currentNode = StartNode + (inc * dex);
                double distance = distanceBetweenNodes * dex;
                Vector3d Point = (start.Position.PointTowards(end.Position, distance));
                AddNodeDirect(currentNode, Point.x, Point.y, Point.z, 0);
            }
        }

        /// <summary>
        /// Adds a node at a given distance along a cable.
        /// </summary>
        /// <param name="NodeNum">The number of the node</param>
        /// <param name="CableNum">The cable number that the node is contained on</param>
        /// <param name="Distance">The distance of the node along the cable</param>
        public void AddNodeCurvDirect(int NodeNum, int CableNum, double Distance)
        {
            PhysicalCable cable = GetPileOrCableA(CableNum);
            // if our distance is close enough to the distance of the end points
            // then just use the end points.
            if (DoubleComparer.AlmostEquals(Distance, 0.0, 0.01))
            {
                Distance = 0.0;
            }
            else if (cable != null && DoubleComparer.AlmostEquals(Distance, cable.TotalLength, 0.01))
            {
                Distance = cable.TotalLength;
            }

            // if we have no cable or we are outside the limits of the cable just exit.
            if (cable == null || Distance < 0.0 || Distance > cable.TotalLength)
            {
                return;
            }

            // The map is keyed by distance, so a second node at the same distance replaces the
            // first on this cable.
            cable.DefinedCurveFromNodes[Distance] = NodeNum;
            // The node is registered without a position. It is placed later by PositionCurveNodes
            // and is skipped by the Is*DefinedA checks until then.
            m_NodePositions[NodeNum] = new PhysicalNode(NodeNum, (Vector3d)null);
        }

        /// <summary>
        /// Registers the generation of nodes along a curve of a cable.
        /// </summary>
        /// <param name="StartNode">The first node of the generation.</param>
        /// <param name="EndNode">The last node of the generation.</param>
        /// <param name="CableNum">The cable number to generate the curve for.</param>
        /// <param name="Increment">The amount to increment each node generated.
        /// This can not be <c>0</c></param>
        public void AddNodeCurvGenerate(int StartNode, int EndNode, int CableNum, int? Increment)
        {
            PhysicalNode start = GetEquivalenceNodeA(StartNode);
            PhysicalNode end = GetEquivalenceNodeA(EndNode);

            PhysicalCable cable = GetPileOrCableA(CableNum);

            if (start == null || end == null || cable == null)
            {
                return;
            }
            if (Increment != null && Increment == 0)
            {
                return;
            }
            int inc = Increment == null ? (StartNode < EndNode) ? 1 : -1 : Increment.Value;

            if (inc > 0 && StartNode > EndNode)
            {
                return;
            }

            // The generation is only recorded here. The nodes are created in GenerateCurveNodes,
            // once every explicit curve node is known.
            cable.AddCurveGeneration(StartNode, EndNode, inc);
        }

        /// <summary>
        /// Adds an equivalence between two nodes. This marks two nodes as
        /// being in the same location.
        /// </summary>
        /// <param name="Node1">The first node to be marked as being equivalent to the 2nd node.</param>
        /// <param name="Node2">The second node to be marked as being equivalent to the 1st node</param>
        public void AddNodeEquivalent(int Node1, int Node2)
        {
            if (!this.m_EquivalentNodes.ContainsKey(Node1))
            {
                this.m_EquivalentNodes[Node1] = new HashSet<int>();
            }
            // The equivalence is recorded in both directions, so a lookup works from either node.
            this.m_EquivalentNodes[Node1].Add(Node2);

            if (!this.m_EquivalentNodes.ContainsKey(Node2))
            {
                this.m_EquivalentNodes[Node2] = new HashSet<int>();
            }
            this.m_EquivalentNodes[Node2].Add(Node1);
        }

        /// <summary>
        /// Adds a node label.
        /// </summary>
        /// <param name="Label">The node Label.</param>
        /// <param name="NodeNum">The node number.</param>
        public void AddNodeLabel(string Label, int NodeNum)
        {
            m_NodeLabels[Label] = NodeNum;
        }

        /// <summary>
        /// Adds an element label.
        /// </summary>
        /// <param name="Label">The Label.</param>
        /// <param name="ElemNum">The element number.</param>
        public void AddElementLabel(string Label, int ElemNum)
        {
            m_ElemLabels[Label] = ElemNum;
        }

        /// <summary>
        /// Sets the position of a node, this is a callback used in the LINES model generation.
        /// </summary>
        /// <param name="NodeNum">The number of the node.</param>
        /// <param name="X">the X position of the node.</param>
        /// <param name="Y">THe Y Position of the node.</param>
        /// <param name="Z">The Z position of the node.</param>
        public void SetNodePosition(int NodeNum, double X, double Y, double Z)
        {
            PhysicalNode node = this.GetEquivalenceNodeA(NodeNum);
            if (node != null)
            {
                node.Position = new Vector3d(X, Y, Z);
            }
        }

        /// <summary>
        /// Adds a single element position.
        /// </summary>
        /// <param name="ElementNum">The number of the element this position is defined for</param>
        /// <param name="FirstNode">The first index of the element, the low node</param>
        /// <param name="LastNode">The second index of the element, the high node</param>
        public void AddElementDirect(int ElementNum, int FirstNode, int LastNode)
        {
            AddElementDirect(ElementNum, FirstNode, LastNode, null);
        }

        /// <summary>
        /// Adds an element to the list of elements.
        /// </summary>
        /// <param name="ElementNum">the number to label this element with.</param>
        /// <param name="FirstNode">The number of the lower node connected to this element</param>
        /// <param name="LastNode">The number of the higher node connect to this element.</param>
        /// <param name="Do">The outer diameter of the element being added</param>
        public void AddElementDirect(int ElementNum, int FirstNode, int LastNode, double? Do)
        {
            AddElementDirect(ElementNum, FirstNode, LastNode, Do, null, null, null, null, null, null);
        }

        /// <summary>
        /// Adds an element to the list of elements, note: the V1,V2,V3,W1,W2 and W3 
        /// values are not used.
        /// </summary>
        /// <param name="ElementNum">the number to label this element with.</param>
        /// <param name="FirstNode">The number of the lower node connected to this element</param>
        /// <param name="LastNode">The number of the higher node connect to this element.</param>
        /// <param name="Do">The outer diameter of the element being added</param>
        /// <param name="V1">Not used.</param>
        /// <param name="V2">Not used.</param>
        /// <param name="V3">Not used.</param>
        /// <param name="W1">Not used.</param>
        /// <param name="W2">Not used.</param>
        /// <param name="W3">Not used.</param>
        public void AddElementDirect(int ElementNum, int FirstNode, int LastNode, double? Do,
            double? V1, double? V2, double? V3, double? W1, double? W2, double? W3)
        {
            var element = new PhysicalElement(ElementNum, FirstNode, LastNode, Do);
            // Redefining an element number replaces the stored element. The node-to-element lookup
            // below still gains another entry.
            this.m_Elements[ElementNum] = element;
            AddElementToDictionaryOfNodes(element);
        }


        /// <summary>
        /// INTERNAL: Adds the element to a lookup dictionary. This is to speed up
        /// element lookups.
        /// </summary>
        /// <param name="element">The element to add to the dictionary</param>
        private void AddElementToDictionaryOfNodes(PhysicalElement element)
        {
            List<PhysicalElement> elem1 = null;
            List<PhysicalElement> elem2 = null;

            if (this.m_ElementsConnectedAtNode.ContainsKey(element.FirstNode))
            {
                elem1 = this.m_ElementsConnectedAtNode[element.FirstNode];
            }
            else
            {
                elem1 = new List<PhysicalElement>();
                this.m_ElementsConnectedAtNode.Add(element.FirstNode, elem1);
            }
            elem1.Add(element);

            if (this.m_ElementsConnectedAtNode.ContainsKey(element.LastNode))
            {
                elem2 = this.m_ElementsConnectedAtNode[element.LastNode];
            }
            else
            {
                elem2 = new List<PhysicalElement>();
                this.m_ElementsConnectedAtNode.Add(element.LastNode, elem2);
            }
            elem2.Add(element);
        }

        /// <summary>
        /// Adds a single auxiliary element to the BRANELOR Model.
        /// </summary>
        /// <param name="ElementNum">The number the element is going to be known as.</param>
        /// <param name="FirstNode">THe low node attached to this aux element</param>
        /// <param name="LastNode">The high node attached to this aux element.</param>
        public void AddElementAuxDirect(int ElementNum, int FirstNode, int LastNode)
        {
            AddElementAuxDirect(ElementNum, FirstNode, LastNode, null);
        }

        /// <summary>
        /// Adds an auxiliary element to the BRANELOR Model.
        /// </summary>
        /// <param name="ElementNum">The number the element is going to be known as.</param>
        /// <param name="FirstNode">THe low node attached to this aux element</param>
        /// <param name="LastNode">The high node attached to this aux element.</param>
        /// <param name="Do">The outer diameter of the element.</param>
        public void AddElementAuxDirect(int ElementNum, int FirstNode, int LastNode, double? Do)
        {
            PhysicalElement element = new PhysicalElement(ElementNum, FirstNode, LastNode, Do);
            this.m_AuxElements[ElementNum] = element;
        }

        /// <summary>
        /// Adds elements to the list of elements in generated form
        /// </summary>
        /// <remarks>Must follow an explicit element definition which defines where the
        /// elements are generated from</remarks>
        /// <param name="MasterElem">THe element number to use to generate the next element number</param>
        /// <param name="NumberElem">THe total number of elements</param>
        /// <param name="Increment">The Increment of element numbers between each element</param>
        public void AddElementsGenerate(int MasterElem, int NumberElem, int? Increment)
        {
            PhysicalElement element = GetElementA(MasterElem);
            if (element == null)
            {
                return;
            }

            int fNode = element.FirstNode;
            int lNode = element.LastNode;
            // Each generated element starts where the previous one ended and keeps the master
            // element's node step. For example, master element 1 on nodes 1 to 2 with NumberElem 3
            // adds element 2 on nodes 2 to 3 and element 3 on nodes 3 to 4.
            int inc = lNode - fNode;
            int increment = Increment == null ? 1 : Increment.Value;
            // An increment below 1 would reuse or go back over element numbers, so the request is
            // ignored.
            if (increment < 1)
            {
                return;
            }

            int elem = MasterElem;
            // add the 'total number of elements'
            for (int index = 1; (index < NumberElem); ++index)
            {
                elem += increment;
                fNode = lNode;
                lNode += inc;

                AddElementDirect(elem, fNode, lNode);
            }
        }

        /// <summary>
        /// Adds an element color index
        /// </summary>
        /// <param name="ElementNum">The number of the element</param>
        /// <param name="ColourIndex">The colour index of the element.</param>
        /// <param name="Auxiliary">True if the element is an aux element,
        /// false otherwise.</param>
        public void AddElementColorIndex(int ElementNum, int ColourIndex, bool Auxiliary)
        {
            if (Auxiliary)
            {
                this.m_AuxElemColorIndex[ElementNum] = ColourIndex;
            }
            else
            {
                this.m_ElemColorIndex[ElementNum] = ColourIndex;
            }
        }

        /// <summary>
        /// Adds a new panel element to the model description.
        /// </summary>
        /// <param name="PanelNum">The number of the panel.</param>
        /// <param name="FirstNode">The first nodal index.</param>
        /// <param name="SecondNode">The second nodal index.</param>
        /// <param name="ThirdNode">The third nodal index.</param>
        public void AddPanel(int PanelNum, int FirstNode, int SecondNode, int ThirdNode)
        {
            var panel = new PhysicalPanel(PanelNum, FirstNode, SecondNode, ThirdNode);
            this.m_PanelElements[PanelNum] = panel;
        }

        public void AddUserAuxGenInfo(int firstProfileNode, int firstProfileElem, int firstProfilePanel)
        {
            m_FirstProfileNode = firstProfileNode;
            m_FirstProfileElement = firstProfileElem;
            m_FirstProfilePanel = firstProfilePanel;
        }

        public void AddCable(int CableNum, int StartNode, int EndNode, double Length)
        {
            m_Cables[CableNum] = new PhysicalCable(CableNum, StartNode, EndNode, Length);
        }

        public void AddCableBundle(IEnumerable<int> CableNums)
        {
        }

        #endregion
        #region Sets

        /// <summary>
        /// Adds or updates a set definition.
        /// </summary>
        /// <param name="SetName">The name of the set</param>
        /// <param name="Element">THe element number to add to the set.</param>
        public void AddOrUpdateSetDefinition(string SetName, int Element)
        {
            this.FetchSet(SetName).Add(Element);
        }

        /// <summary>
        /// Adds or updates a set definition.
        /// </summary>
        /// <param name="SetName">The name of the set</param>
        /// <param name="StartElem">The first element to start at.</param>
        /// <param name="EndElem">The second element to end at.</param>
        public void AddOrUpdateSetDefinition(string SetName, int StartElem, int EndElem)
        {
            AddOrUpdateSetDefinition(SetName, StartElem, EndElem, 1);
        }

        /// <summary>
        /// Adds or updates a set definition.
        /// </summary>
        /// <param name="SetName">The name of the set</param>
        /// <param name="StartElem">The first element to start at.</param>
        /// <param name="EndElem">The second element to end at.</param>
        /// <param name="Increment">The increment between subsequent elements.</param>
        public void AddOrUpdateSetDefinition(string SetName, int StartElem, int EndElem, int Increment)
        {
            FetchSet(SetName).Add(StartElem, EndElem, Increment);
        }

        /// <summary>
        /// Adds or updates a set definition.
        /// </summary>
        /// <param name="SetName">The name of the set</param>
        /// <param name="SubSet">The name of a set that is to be a sub set of this set</param>
        public void AddOrUpdateSetDefinition(string SetName, string SubSet)
        {
            this.FetchSet(SetName).Add(SubSet);
        }

        /// <summary>
        /// A helper method to get a set from the given name
        /// The set is created if it does not exist
        /// </summary>
        /// <param name="name">the name of the set to fetch</param>
        /// <returns>The set required.</returns>
        private SetDef FetchSet(string name)
        {
            if (this.m_SetDefinitions.ContainsKey(name))
            {
                return this.m_SetDefinitions[name];
            }
            // Set names are matched case-insensitively through the dictionary comparer. A set is
            // created on its first mention, whether it is being filled or used as a sub-set.
            SetDef ret = new SetDef(name);
            this.m_SetDefinitions[name] = ret;
            return ret;
        }

        /// <summary>
        /// Resolves the set definitions, this needs to be called after all the sets and elements 
        /// have been defined.
        /// </summary>
        public void ResolveSetDefinitions()
        {
            SetDef.ResolveSetDefinitions(this.m_SetDefinitions.Values, GetElementLabels());
        }

        /// <summary>
        /// Extends the given sets with all the sets which contain them as sub sets.
        /// </summary>
        /// <param name="possibleSets">The sets to extend.</param>
        private void FindAllRelatedSet(HashSet<string> possibleSets)
        {
            // The loop repeats until a pass finds no new super-set, so indirect parents are
            // included too. The set passed in is extended in place, and the loop ends because only
            // names not already present are added.
            HashSet<string> allsets = new HashSet<string>(possibleSets);
            bool moreSets = true;

            while (moreSets)
            {
                List<string> newSets = new List<string>(allsets);
                allsets.Clear();
                moreSets = false;

                foreach (string setname in newSets)
                {
                    foreach (string subSet in this.FindRelatedSets(setname))
                    {
                        // if this is a new set then add it and loop again.
                        if (!possibleSets.Contains(subSet))
                        {
                            allsets.Add(subSet);
                            possibleSets.Add(subSet);
                            moreSets = true;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Gets the sets which contain the given set as a sub set.
        /// </summary>
        /// <param name="possibleSuperSet">the name of the set to fetch the related sets for.</param>
        /// <returns>The names of the related sets.</returns>
        private HashSet<string> FindRelatedSets(string possibleSuperSet)
        {
            HashSet<string> allSets = new HashSet<string>();
            foreach (SetDef def in this.m_SetDefinitions.Values)
            {
                if (def.HasSubSet(possibleSuperSet, null))
                {
                    allSets.Add(def.SetName);
                }
            }
            return allSets;
        }

        /// <summary>
        /// Generates the 'all' set rather than determining it externally as this
        /// is internal information and so the user does not need to know about it.
        /// </summary>
        public void GenerateAllSet()
        {
            // The "@all" set holds every element defined so far. It is built after the mesh and
            // curve nodes and before the set lengths are worked out.
            const string all = "@all";
            foreach (var ele in m_Elements.Keys)
            {
                AddOrUpdateSetDefinition(all, ele);
            }
        }

        /// <summary>
        /// A helper function to establish the length data of element sets
        /// so it is not calculated every time it is needed.
        /// </summary>
        public void EstablishSetElementLengthData()
        {
            foreach (SetDef def in m_SetDefinitions.Values)
            {
                List<double> lengths = new List<double>();
                double totalLength = 0.0;
                // The lengths are stored in the same order as def.Elements. GetDistanceIn2NodeSet
                // depends on that index match, so this step must be rerun whenever set contents or
                // node positions change.
                foreach (int ele in def.Elements)
                {
                    double len = GetElementLength(ele);
                    lengths.Add(len);
                    totalLength += len;
                }

                m_ElementListLengths[def] = lengths;
                m_ElementTotalLength[def] = totalLength;
            }
        }
        #endregion
        #region EXTENTIONS TO IModelDescrition FUNCTION

        /// <summary>
        /// Adds or updates an Auxiliary Contact Body by adding another element to it.
        /// </summary>
        /// <param name="BodyName">The name of the body.</param>
        /// <param name="Element">The element to add to the body.</param>
        public void AddOrUpdateAuxiliaryBody(string BodyName, int Element)
        {
            if (!this.m_AuxiliaryBodies.ContainsKey(BodyName))
            {
                this.m_AuxiliaryBodies[BodyName] = new HashSet<int>();
            }
            this.m_AuxiliaryBodies[BodyName].Add(Element);
        }

        /// <summary>
        /// Adds or updates an Auxiliary Contact Body by adding another set of element to it.
        /// </summary>
        /// <param name="BodyName">THe name of the body.</param>
        /// <param name="StartElem">The first element to be added.</param>
        /// <param name="EndElem">The element to stop before.</param>
        public void AddOrUpdateAuxiliaryBody(string BodyName, int StartElem, int EndElem)
        {
            AddOrUpdateAuxiliaryBody(BodyName, StartElem, EndElem, 1);
        }

        /// <summary>
        /// Adds or updates an Auxiliary Contact Body by adding another set of element to it.
        /// </summary>
        /// <param name="BodyName">THe name of the body.</param>
        /// <param name="StartElem">The first element to be added.</param>
        /// <param name="EndElem">The element to stop before.</param>
        /// <param name="Increment">The number to increment with.</param>
        public void AddOrUpdateAuxiliaryBody(string BodyName, int StartElem, int EndElem, int Increment)
        {
            if (!this.m_AuxiliaryBodies.ContainsKey(BodyName))
            {
                this.m_AuxiliaryBodies[BodyName] = new HashSet<int>();
            }

            // The end element is exclusive here, while the panel-body range below includes its end
            // panel.
            for (int index = StartElem; index < EndElem; index += Increment)
            {
                this.m_AuxiliaryBodies[BodyName].Add(index);
            }
        }

        /// <summary>
        /// Adds or updates an auxiliary panel body.
        /// </summary>
        /// <param name="BodyName">THe name of the body to update or add to.</param>
        /// <param name="Colour">The colour of the body.</param>
        /// <param name="Panel">The panel to add to the body.</param>
        public void AddOrUpdateAuxiliaryPanelBody(string BodyName, string Colour, int Panel)
        {
            BRANELORColour actualColour = ConvertStringToColor(Colour);

            if (this.m_AuxiliaryPanelBodies.ContainsKey(Panel))
            {
                this.m_AuxiliaryPanelBodies[Panel] = actualColour;
            }
            else
            {
                this.m_AuxiliaryPanelBodies.Add(Panel, actualColour);
            }
        }

        /// <summary>
        /// Adds or updates an auxiliary panel body.
        /// </summary>
        /// <param name="BodyName">THe name of the body to update or add to.</param>
        /// <param name="Colour">The colour of the body.</param>
        /// <param name="Panel">The panel to add to the body.</param>
        public void AddOrUpdateAuxiliaryPanelBody(string BodyName, BRANELORColour Colour, int Panel)
        {
            if (this.m_AuxiliaryPanelBodies.ContainsKey(Panel))
            {
                this.m_AuxiliaryPanelBodies[Panel] = Colour;
            }
            else
            {
                this.m_AuxiliaryPanelBodies.Add(Panel, Colour);
            }
        }

        /// <summary>
        /// Adds or Updates an Aux Panel body with a set of panels.
        /// </summary>
        /// <param name="BodyName">The name of the body.</param>
        /// <param name="Colour">The colour to use for this body.</param>
        /// <param name="StartPanel">The start panel index.</param>
        /// <param name="EndPanel">The end panel index</param>
        public void AddOrUpdateAuxiliaryPanelBody(string BodyName, string Colour, int StartPanel, int EndPanel)
        {
            AddOrUpdateAuxiliaryPanelBody(BodyName, Colour, StartPanel, EndPanel, 1);
        }

        /// <summary>
        /// Adds or Updates an Aux Panel body with a set of panels.
        /// </summary>
        /// <param name="BodyName">The name of the body.</param>
        /// <param name="Colour">The colour to use for this body.</param>
        /// <param name="StartPanel">The start panel index.</param>
        /// <param name="EndPanel">The end panel index</param>
        /// <param name="Increment">The increment between the panels</param>
        public void AddOrUpdateAuxiliaryPanelBody(string BodyName, string Colour, int StartPanel, int EndPanel, int Increment)
        {
            // convert the string to colour colour.
            BRANELORColour acolour = ConvertStringToColor(Colour);

            // The panel range includes EndPanel.
            for (int index = StartPanel; index <= EndPanel; index += Increment)
            {
                AddOrUpdateAuxiliaryPanelBody(BodyName, acolour, index);
            }
        }

        /// <summary>
        /// INTERNAL: A helper function to convert a string representation of a 
        /// colour to it's colour object version.
        /// </summary>
        /// <param name="colour">The string colour to convert.</param>
        /// <returns>The colour, dark gray if it could not be converted.</returns>
        private BRANELORColour ConvertStringToColor(string colour)
        {
            BRANELORColour actualColour = BRANELORColours.DarkGray;   // grey to be on the safe side.
            int colorIndex;

            //old files used auto colors.
            //we just need to convert them back.
            if (Int32.TryParse(colour, out colorIndex))
            {
                colour = ColourNamer.AutoColourName + colorIndex.ToString(ColourNamer.AutoColourNumberFormat);
            }
            try
            {
                actualColour = BRANELORColour.FromString(colour);
            }
            catch { }

            return actualColour;
        }

        /// <summary>
        /// Adds a PIP section. This is not used for the visualization.
        /// </summary>
        /// <param name="OuterSet">The outer set.</param>
        /// <param name="InnerSet">The inner set.</param>
        public void AddPIPSection(string OuterSet, string InnerSet)
        {
        }

        /// <summary>
        /// Adds a linear PIP connection. This is not used for the visualization.
        /// </summary>
        /// <param name="OuterNode">The number of the Outer node.</param>
        /// <param name="InnerNode">The number of the Inner node.</param>
        /// <param name="Stiffness">The PIP Connector stiffness.</param>
        public void AddPIPConnectionLinear(int OuterNode, int InnerNode, string Stiffness)
        {
        }

        /// <summary>
        /// Adds a non-linear PIP connection. This is not used for the visualization.
        /// </summary>
        /// <param name="OuterNode">The number of the Outer node.</param>
        /// <param name="InnerNode">The number of the Inner node.</param>
        /// <param name="Stiffness">The PIP Connector stiffness.</param>
        public void AddPIPConnectionNonLinear(int OuterNode, int InnerNode, string Stiffness)
        {
        }
        #endregion
        #region Geometry, Hydrodynamic, Internal Fluid and Coating Sets

        /// <summary>
        /// Determines if a given geometric properties set is defined
        /// </summary>
        /// <param name="SetName">The name of the set</param>
        /// <returns>True if set is defined false otherwise.</returns>
        public bool GeomSetExists(string SetName)
        {
            return m_GeometricSets.ContainsKey(SetBase.CleanSetName(SetName));
        }

        /// <summary>
        /// Adds a new geometric set.
        /// </summary>
        /// <param name="SetName">The name of the set.</param>
        /// <param name="GeometricInfo">The Geometric Info associated with the set.</param>
        public void AddGeometricSet(string SetName, GeometricInfo GeometricInfo)
        {
            m_GeometricSets[SetBase.CleanSetName(SetName)] = GeometricInfo;
        }

        /// <summary>
        /// Determines if a given hydrodynamic set is defined
        /// </summary>
        /// <param name="SetName">The name of the set</param>
        /// <returns>True if set is defined false otherwise.</returns>
        public bool HydrodynamicSetExists(string SetName)
        {
            return m_HydrodynamicSets.ContainsKey(SetBase.CleanSetName(SetName));
        }

        /// <summary>
        /// Adds a new hydrodynamic force set.
        /// </summary>
        /// <param name="SetName">The name of the set.</param>
        /// <param name="HydroInfo">The Hydrodynamic Info associated with the set.</param>
        public void AddHydrodynamicSet(string SetName, HydrodynamicInfo HydroInfo)
        {
            m_HydrodynamicSets[SetBase.CleanSetName(SetName)] = HydroInfo;
        }

        /// <summary>
        /// Determines if a given internal fluid set is defined
        /// </summary>
        /// <param name="SetName">The name of the set</param>
        /// <returns>True if set is defined false otherwise.</returns>
        public bool InternalFluidSetExists(string SetName)
        {
            return m_InternalFluidSets.ContainsKey(SetBase.CleanSetName(SetName));
        }

        /// <summary>
        /// Adds a new internal fluid set.
        /// </summary>
        /// <param name="SetName">The name of the set.</param>
        /// <param name="FluidInfo">The Internal Fluid Info associated with the set.</param>
        public void AddInternalFluid(string SetName, InternalFluidInfo FluidInfo)
        {
            m_InternalFluidSets[SetBase.CleanSetName(SetName)] = FluidInfo;
        }

        /// <summary>
        /// Adds a new stress property set
        /// </summary>
        /// <param name="SetName">The name of the set.</param>
        /// <param name="StressProps">The stress properties for the set.</param>
        public void AddStressProperty(string SetName, StressPropertyInfo StressProps)
        {
            m_StressProperties[SetBase.CleanSetName(SetName)] = StressProps;
        }

        /// <summary>
        /// Adds a new Coating set definition
        /// </summary>
        /// <param name="SetName">The name of the set.</param>
        /// <param name="Coating">The coating to be applied</param>
        public void AddElementSetCoating(string SetName, CoatingInfo Coating)
        {
            List<CoatingInfo> infoCol = null;
            if (m_ElementSetCoatings.ContainsKey(SetName))
            {
                infoCol = m_ElementSetCoatings[SetName];
            }
            else
            {

                infoCol = new List<CoatingInfo>();
                m_ElementSetCoatings.Add(SetBase.CleanSetName(SetName), infoCol);
            }

            infoCol.Add(Coating);
        }

        /// <summary>
        /// Determines the apparent weight of a section of cable which could be in
        /// any of the given sets.
        /// </summary>
        /// <param name="possibleSets">The sets the section could be in.</param>
        /// <param name="length">The length of the section.</param>
        /// <returns>The apparent weight of the section.</returns>
        public double GetApparentCableSectionWeight(HashSet<string> possibleSets, double length)
        {
            if (length <= 0)
            {
                return 0.0;
            }

            // if we have not defined the ocean yet... return 0.
            if (m_WaterDepth == null || m_WaterDensity == null || m_Gravity == null)
            {
                return 0.0;
            }
            GeometricInfo geom = FirstPossibleGeomInfoFromSets(possibleSets);
            InternalFluidInfo fluid = FirstPossibleInternalFluidInfoFromSets(possibleSets);

            if (geom == null)
            {
                return 0.0;
            }

            float di = 0;
            float db = 0;
            float mi = 0;
            if (geom.DistanceVaryingProps)
            {
                // With no single element to locate, tapered properties are read halfway along the
                // set.
                const float SEGHALFWAY = 0.5f;

                di = geom.GetInternalDiameter(SEGHALFWAY);
                db = geom.GetBuoyancyDiameter(SEGHALFWAY);
                mi = geom.GetMassPerUnitLength(SEGHALFWAY);
            }
            else
            {
                di = geom.InternalDiameter;
                db = geom.BuoyancyDiameter;
                mi = geom.MassPerUnitLength;
            }

            double GpB = (Math.PI * Math.Pow(db / 2, 2) * m_WaterDensity.Value);
            double qi = fluid == null ? 0.0 : fluid.GetInternalFluidMassPerUnitLength(di);

            return ((mi + qi - GpB) * length * m_Gravity.Value);
        }

        #endregion
        #region Ocean Data

        public void AddOceanInfo(double Depth, double WaterDensity, double Gravity)
        {
            this.m_WaterDepth = Depth;
            this.m_WaterDensity = WaterDensity;
            this.m_Gravity = Gravity;
        }

        public void AddWaveInfoEstimated(int NumHarmonics, float[,] WaveData)
        {
            this.m_NumRegWaveHarmonics = NumHarmonics;

            m_RegularHarmonicsInfo = new List<WaveHarmonicInfo>();
            // WaveData must have at least NumHarmonics rows, each with five columns: amplitude,
            // number, circular velocity, phase and direction.
            for (int c = 0; c < NumHarmonics; c++)
            {
                m_RegularHarmonicsInfo.Add(
                    new WaveHarmonicInfo(WaveData[c, 0],
                    WaveData[c, 1], WaveData[c, 2],
                    WaveData[c, 3], WaveData[c, 4]));
            }
        }

        public void AddWaveInfoActual(int NumHarmonics, float[,] WaveData)
        {
            this.m_NumActWaveHarmonics = NumHarmonics;

            m_ActualHarmonicsInfo = new List<WaveHarmonicInfo>();
            for (int c = 0; c < NumHarmonics; c++)
            {
                m_ActualHarmonicsInfo.Add(
                    new WaveHarmonicInfo(WaveData[c, 0],
                    WaveData[c, 1], WaveData[c, 2],
                    WaveData[c, 3], WaveData[c, 4]));
            }
        }

        public void AddWaveDominantDirection(double DominantDirection)
        {
            this.m_DominantWaveDirection = DominantDirection;
        }

        public void AddCurrentInfo(double Depth, double Velocity, double Angle)
        {
            CurrentInfo ci = new CurrentInfo(Depth, Velocity, Angle);
            m_CurrentInfo.Add(ci);
        }

        public void AddSeabed()
        {
            m_SeabedInfo = new SeabedInfo();
        }

        public void AddSeabed(double SlopeDegrees, double DirectionDegrees)
        {
            m_SeabedInfo = new SeabedInfo(
                AngleConversion.DegreesToRadians(SlopeDegrees),
                AngleConversion.DegreesToRadians(DirectionDegrees));
        }

        public void AddSeabed(float[,] Profile)
        {
            m_SeabedInfo = new SeabedInfo(Profile);
        }

        public void AddSeabedLinear2D(object SeabedFile, double DirectionDegrees)
        {
            SeabedFile file = SeabedFile as SeabedFile;
            if (file == null)
            {
                return;
            }
            m_SeabedInfo = new SeabedInfo(
                file,
                SeabedInfo.SeabedModelType.Linear2D,
                AngleConversion.DegreesToRadians(DirectionDegrees));
        }

        public void AddSeabedCubicBessel2D(object SeabedFile, double DirectionDegrees)
        {
            SeabedFile file = SeabedFile as SeabedFile;
            if (file == null)
            {
                return;
            }
            m_SeabedInfo = new SeabedInfo(
                file,
                SeabedInfo.SeabedModelType.CubicBessel2D,
                AngleConversion.DegreesToRadians(DirectionDegrees));
        }

        public void AddSeabedCubicSpline2D(object SeabedFile, double DirectionDegrees)
        {
            SeabedFile file = SeabedFile as SeabedFile;
            if (file == null)
            {
                return;
            }
            m_SeabedInfo = new SeabedInfo(
                file,
                SeabedInfo.SeabedModelType.CubicSpline2D,
                AngleConversion.DegreesToRadians(DirectionDegrees));
        }

        public void AddSeabedLinear3D(object SeabedFile, double DirectionDegrees)
        {
            SeabedFile file = SeabedFile as SeabedFile;
            if (file == null)
            {
                return;
            }
            m_SeabedInfo = new SeabedInfo(
                file, SeabedInfo.SeabedModelType.Linear3D,
                AngleConversion.DegreesToRadians(DirectionDegrees));
        }

        public void AddSeabedCubic3D(object SeabedFile, double DirectionDegrees)
        {
            SeabedFile file = SeabedFile as SeabedFile;
            if (file == null)
            {
                return;
            }
            m_SeabedInfo = new SeabedInfo(
                file, SeabedInfo.SeabedModelType.Cubic3D,
                AngleConversion.DegreesToRadians(DirectionDegrees));
        }

        public bool HaveSeabed(out double SlopeRadians, out double DirectionRadians)
        {
            // When there is no seabed, the outputs are left at zero and false is returned.
            SlopeRadians = 0.0;
            DirectionRadians = 0.0;

            if (m_SeabedInfo == null)
            {
                return false;
            }
            SlopeRadians = m_SeabedInfo.SeabedSlopeRad;
            DirectionRadians = m_SeabedInfo.SeabedDirectionRad;
            return true;
        }

        /// <summary>
        /// Adds a new flat guide surface off the given vessel.
        /// </summary>
        /// <param name="Number">The number of the guide surface</param>
        /// <param name="Vessel">The vessel to attach the guide surface to</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="x2">Vector: P-X</param>
        /// <param name="y2">y-coordinate</param>
        /// <param name="z2">z-coordinate</param>
        /// <param name="Height">Height of the guide surface</param>
        /// <param name="Width">Width of the guide surface</param>
        /// <param name="Thickness">The thickness of the guide surface.</param>
        public void AddGuideSurfaceFlat(int Number, string Vessel,
            double x0, double y0, double z0,
            double x1, double y1, double z1,
            double x2, double y2, double z2,
            double Height, double Width, double Thickness)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, Vessel, x0, y0, z0,
                x1, y1, z1, x2, y2, z2, Height, Width, Thickness));
        }

        /// <summary>
        /// Adds a new flat guide surface off the given node.
        /// </summary>
        /// <param name="Number">The number of the guide surface</param>
        /// <param name="Node">the node to assign the guide surface with</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="x2">Vector: P-X</param>
        /// <param name="y2">y-coordinate</param>
        /// <param name="z2">z-coordinate</param>
        /// <param name="Height">Height of the guide surface</param>
        /// <param name="Width">Width of the guide surface</param>
        /// <param name="Thickness">The thickness of the guide surface.</param>
        public void AddGuideSurfaceFlat(int Number, int Node, double x0, double y0, double z0,
            double x1, double y1, double z1,
            double x2, double y2, double z2,
            double Height, double Width, double Thickness)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, Node, x0, y0, z0,
                x1, y1, z1, x2, y2, z2, Height, Width, Thickness));
        }

        /// <summary>
        /// Adds a new flat guide surface without attaching it to a node or vessel.
        /// </summary>
        /// <param name="Number">The number of the guide surface to identify it as.</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="x2">Vector: P-X</param>
        /// <param name="y2">y-coordinate</param>
        /// <param name="z2">z-coordinate</param>
        /// <param name="Height">Height of the guide surface</param>
        /// <param name="Width">Width of the guide surface</param>
        /// <param name="Thickness">The thickness of the guide surface.</param>
        public void AddGuideSurfaceFlat(int Number, double x0, double y0, double z0,
            double x1, double y1, double z1,
            double x2, double y2, double z2,
            double Height, double Width, double Thickness)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, x0, y0, z0,
                x1, y1, z1, x2, y2, z2, Height, Width, Thickness));
        }

        /// <summary>
        /// Adds a new curved guide surface off the given vessel.
        /// </summary>
        /// <param name="Number">The number of the guide surface</param>
        /// <param name="Vessel">the vessel to assign the guide surface with</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="x2">Vector: P-X</param>
        /// <param name="y2">y-coordinate</param>
        /// <param name="z2">z-coordinate</param>
        /// <param name="Length">Length of the curved guide surface</param>
        /// <param name="Radius">The radius of the curved guide surface.</param>
        /// <param name="Thickness">The thickness of the guide surface.</param>
        /// <param name="StartAngle">The angle the guide surface should be placed at.</param>
        /// <param name="SubtendedAngle">The angle the guide surface should cover.</param>
        /// <param name="ContactSurfaceInternal">if this guide surface is on the inner 
        /// or outer of the two cylinders defining the gap the surface lives in.</param>
        public void AddGuideSurfaceCurved(int Number, string Vessel,
            double x0, double y0, double z0,
            double x1, double y1, double z1,
            double x2, double y2, double z2,
            double Length, double Radius, double Thickness,
            double StartAngle, double SubtendedAngle, bool ContactSurfaceInternal)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, Vessel, x0, y0, z0,
                x1, y1, z1, x2, y2, z2, Length, Radius, Thickness, StartAngle,
                SubtendedAngle, ContactSurfaceInternal));
        }

        /// <summary>
        /// Adds a new curved guide surface off the given node.
        /// </summary>
        /// <param name="Number">The number of the guide surface</param>
        /// <param name="Node">the node to assign the guide surface with</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="x2">Vector: P-X</param>
        /// <param name="y2">y-coordinate</param>
        /// <param name="z2">z-coordinate</param>
        /// <param name="Length">Length of the curved guide surface</param>
        /// <param name="Radius">The radius of the curved guide surface.</param>
        /// <param name="Thickness">The thickness of the guide surface.</param>
        /// <param name="StartAngle">The angle the guide surface should be placed at.</param>
        /// <param name="SubtendedAngle">The angle the guide surface should cover.</param>
        /// <param name="ContactSurfaceInternal">if this guide surface is on the inner 
        /// or outer of the two cylinders defining the gap the surface lives in.</param>
        public void AddGuideSurfaceCurved(int Number, int Node,
            double x0, double y0, double z0,
            double x1, double y1, double z1,
            double x2, double y2, double z2,
            double Length, double Radius, double Thickness,
            double StartAngle, double SubtendedAngle, bool ContactSurfaceInternal)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, Node, x0, y0, z0,
                x1, y1, z1, x2, y2, z2, Length, Radius, Thickness, StartAngle,
                SubtendedAngle, ContactSurfaceInternal));
        }

        /// <summary>
        /// Adds a new curved guide surface without attaching it to a node or vessel.
        /// </summary>
        /// <param name="Number">The number of the guide surface to identify it as.</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="x2">Vector: P-X</param>
        /// <param name="y2">y-coordinate</param>
        /// <param name="z2">z-coordinate</param>
        /// <param name="Length">Length of the curved guide surface</param>
        /// <param name="Radius">The radius of the curved guide surface.</param>
        /// <param name="Thickness">The thickness of the guide surface.</param>
        /// <param name="StartAngle">The angle the guide surface should be placed at.</param>
        /// <param name="SubtendedAngle">The angle the guide surface should cover.</param>
        /// <param name="ContactSurfaceInternal">if this guide surface is on the inner 
        /// or outer of the two cylinders defining the gap the surface lives in.</param>
        public void AddGuideSurfaceCurved(int Number,
            double x0, double y0, double z0,
            double x1, double y1, double z1,
            double x2, double y2, double z2,
            double Length, double Radius, double Thickness,
            double StartAngle, double SubtendedAngle, bool ContactSurfaceInternal)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, x0, y0, z0,
                x1, y1, z1, x2, y2, z2, Length, Radius, Thickness, StartAngle,
                SubtendedAngle, ContactSurfaceInternal));
        }

        /// <summary>
        /// Adds a new 'Zero Gap' guide surface off the given vessel.
        /// </summary>
        /// <param name="Number">The number of the guide surface</param>
        /// <param name="Vessel">The vessel to attach the guide surface to</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="Height">Height of the guide surface</param>
        public void AddGuideSurfaceZeroGap(int Number, string Vessel,
            double x0, double y0, double z0,
            double x1, double y1, double z1, double Height)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, Vessel, x0, y0, z0,
                x1, y1, z1, Height));
        }

        /// <summary>
        /// Adds a new 'Zero Gap' guide surface without attaching it to a vessel.
        /// </summary>
        /// <param name="Number">The number of the guide surface to identify it as.</param>
        /// <param name="x0">x-coordinate</param>
        /// <param name="y0">Y-Coordinate</param>
        /// <param name="z0">Z-Coordinate</param>
        /// <param name="x1">Vector W-X</param>
        /// <param name="y1">Vector W-Y</param>
        /// <param name="z1">Vector W-Z</param>
        /// <param name="Height">Height of the guide surface</param>
        public void AddGuideSurfaceZeroGap(int Number,
            double x0, double y0, double z0,
            double x1, double y1, double z1, double Height)
        {
            m_GuideSurfaces.Add(new GuideSurfaceInfo(Number, x0, y0, z0,
                x1, y1, z1, Height));
        }
        #endregion


        #region Pre Vessels

        public void AddVesselInfo(int Number, string Name, double x, double y, double z, double yaw)
        {
            this.m_VesselInfo[Number] = new PhysicalVessel(Name, new System.Windows.Media.Media3D.Point3D(x, y, z), yaw);
        }
        #endregion

        #region Pre Boundary Conditions

        /// <summary>
        /// Adds a new boundary condition to the model.
        /// </summary>
        /// <param name="NodeNum">THe node number this boundary condition applies to</param>
        public void AddBoundaryCondition(int NodeNum)
        {
            // Repeated boundary conditions on the same node are kept only once.
            if (!this.m_BoundaryNodes.ContainsKey(NodeNum))
            {
                this.m_BoundaryNodes[NodeNum] = new BoundaryNode(NodeNum);
            }
        }
        #endregion

        #region Pre Point Masses and Loads

        /// <summary>
        /// Adds a new point mass
        /// </summary>
        /// <param name="NodeNum">The node number the point mass applies to.</param>
        public void AddPointMass(int NodeNum)
        {
            m_PointMasses.Add(NodeNum);
        }

        /// <summary>
        /// Adds a new point buoy
        /// </summary>
        /// <param name="NodeNum">The node number the point buoy applies to.</param>
        public void AddPointBuoy(int NodeNum)
        {
            m_PointBuoys.Add(NodeNum);
        }

        /// <summary>
        /// Adds a new point load
        /// </summary>
        /// <param name="NodeNum">The node number the point load applies to.</param>
        /// <param name="Dof">The degree of freedom the load should be applied to.</param>
        /// <param name="Sign">The sign of the point load</param>
        public void AddPointLoad(int NodeNum, int Dof, bool Sign)
        {
            LoadInfo info = new LoadInfo(NodeNum, Dof, Sign);
            // LoadInfo does not override equality, so repeated identical loads are each kept.
            m_PointLoads.Add(info);
        }

        /// <summary>
        /// Adds a new distributed load
        /// </summary>
        /// <param name="StartElem">The start element to apply the load to</param>
        /// <param name="EndElem">the end element to apply the load to</param>
        public void AddDistributedLoad(int StartElem, int EndElem)
        {
            // The range is reordered so it works in either direction, and both ends are included.
            int start = StartElem < EndElem ? StartElem : EndElem;
            int end = StartElem < EndElem ? EndElem : StartElem;
            for (int dex = start; dex <= end; dex++)
            {
                m_DistributedLoads.Add(dex);
            }
        }

        #endregion

        #region Profiles
        /// <summary>
        /// Adds the position in space of the vessel profile locations. This defines where the profile
        /// is going to be drawn on the screen. These get matched by the id with the profile
        /// files added via <see cref="AddProfileFile(int,int,byte[],float,float,float)"/>.
        /// </summary>
        /// <param name="Id">THe id of the profile object these profile positions are located for.</param>
        /// <param name="CopX">The x location of the profile</param>
        /// <param name="CopY">The y location of the profile</param>
        /// <param name="CopZ">The z location of the profile</param>
        /// <param name="Axis0x">The x cosine of axis zero</param>
        /// <param name="Axis0y">The y cosine of axis zero</param>
        /// <param name="Axis0z">The z cosine of axis zero</param>
        /// <param name="Axis1x">The x cosine of axis one</param>
        /// <param name="Axis1y">The y cosine of axis one</param>
        /// <param name="Axis1z">The z cosine of axis one</param>
        /// <param name="Axis2x">The x cosine of axis two</param>
        /// <param name="Axis2y">The y cosine of axis two</param>
        /// <param name="Axis2z">The z cosine of axis two</param>
        public void AddVesselProfilePosition(int Id, float CopX, float CopY, float CopZ,
            float Axis0x, float Axis0y, float Axis0z,
            float Axis1x, float Axis1y, float Axis1z,
            float Axis2x, float Axis2y, float Axis2z)
        {
            VesselPositionInfo pos = new VesselPositionInfo(
                new Vector3d(CopX, CopY, CopZ),
                new Vector3d[]{
                    new Vector3d(Axis0x,Axis0y,Axis0z), 
                    new Vector3d(Axis1x,Axis1y,Axis1z), 
                    new Vector3d(Axis2x,Axis2y,Axis2z)});
            // Dictionary.Add throws if the same Id is registered twice.
            m_VesselPositionInfoDictionary.Add(Id, pos);
        }

        /// <summary>
        /// Adds the position in space of the body profile locations. This defines where the profile
        /// is going to be drawn on the screen. These get matched by the id with the profile
        /// files added via <see cref="AddProfileFile(int,int,byte[],float,float,float)"/>
        /// and are of type body.
        /// </summary>
        /// <param name="Id">THe id of the profile object these profile positions are located for.</param>
        /// <param name="CopX">The x location of the profile</param>
        /// <param name="CopY">The y location of the profile</param>
        /// <param name="CopZ">The z location of the profile</param>
        /// <param name="Axis0x">The x cosine of axis zero</param>
        /// <param name="Axis0y">The y cosine of axis zero</param>
        /// <param name="Axis0z">The z cosine of axis zero</param>
        /// <param name="Axis1x">The x cosine of axis one</param>
        /// <param name="Axis1y">The y cosine of axis one</param>
        /// <param name="Axis1z">The z cosine of axis one</param>
        /// <param name="Axis2x">The x cosine of axis two</param>
        /// <param name="Axis2y">The y cosine of axis two</param>
        /// <param name="Axis2z">The z cosine of axis two</param>
        public void AddBodyProfilePosition(int Id, float CopX, float CopY, float CopZ,
            float Axis0x, float Axis0y, float Axis0z,
            float Axis1x, float Axis1y, float Axis1z,
            float Axis2x, float Axis2y, float Axis2z)
        {
            VesselPositionInfo pos = new VesselPositionInfo(
                new Vector3d(CopX, CopY, CopZ),
                new Vector3d[]{
                    new Vector3d(Axis0x,Axis0y,Axis0z), 
                    new Vector3d(Axis1x,Axis1y,Axis1z), 
                    new Vector3d(Axis2x,Axis2y,Axis2z)});
            m_BodyPositionInfoDictionary.Add(Id, pos);
        }

        /// <summary>
        /// Adds the profile file which contains the information of the visualization
        /// for a given Id. This should have a matching position object defined using
        /// <c>AddBodyProfilePosition</c> and <c>AddVesselProfilePosition</c> respectively.
        /// </summary>
        /// <param name="Type">The type of the profile, 1 for a vessel and 2 for a body.</param>
        /// <param name="Id">The id this profile object is going to be bound to.</param>
        /// <param name="ProfileData">The profile data object.</param>
        /// <param name="height">THe height of the profile, used in case of aux menu overrides</param>
        /// <param name="length">the length of the profile, used in case of aux menu overrides</param>
        /// <param name="width">the width of the profile, used in case of aux menu overrides</param>
        public void AddProfileFile(int Type, int Id, byte[] ProfileData, float height, float length, float width)
        {
            // Only type 1 (vessel) and type 2 (body) are accepted.
            if (Type != 1 && Type != 2) return;
            var profile = ProfileFile.ProfileFile.Decompile(ProfileData);

            if (profile == null) return;

            // The size override is applied only when all three dimensions are positive, so passing
            // zeros keeps the size from the profile data.
            if (height > 0 && length > 0 && width > 0)
                profile.AuxiliaryInfo.SetSize(height, length, width);

            if (Type == 1)
                this.m_VesselProfileFiles.Add(Id, profile);
            else
                this.m_BodyProfileFiles.Add(Id, profile);
        }
        #endregion

        #region Colours

        /// <summary>
        /// Adds a new colour that this description uses.
        /// </summary>
        /// <param name="name">The name of the colour.</param>
        /// <param name="colourValue">The colour value.</param>
        public void AddColourDefinition(string name, int colourValue)
        {
            string set = SetBase.CleanSetName(name);
            // The first definition of a colour name wins. The position of each colour in this
            // dictionary is the index GetColourIndexFromName returns, so it must stay in step with
            // the table passed to the display.
            if (!this.m_ColourNameToValue.ContainsKey(set))
            {
                this.m_ColourNameToValue.Add(SetBase.CleanSetName(name), colourValue);
            }
        }

        /// <summary>
        /// Adds a new colour, where if the element is an element in this set, it is 
        /// given this colour.
        /// </summary>
        /// <param name="SetName">Set name.</param>
        /// <param name="ColourName">Colour name.</param>
        public void AddSetColour(string SetName, string ColourName)
        {
            string set = SetBase.CleanSetName(SetName);
            string colour = SetBase.CleanSetName(ColourName);
            // Only the first colour given to a set is kept.
            if (!this.m_MarkingToColourNameMap.ContainsKey(set))
            {
                this.m_MarkingToColourNameMap.Add(set, colour);
            }
        }

        #endregion
        #region Unit Data
        public void AddUnitSystem(UnitSystem unitSystem)
        {
            this.m_UnitSystem = unitSystem;
        }

        public UnitSystem GetUnitSystem()
        {
            return this.m_UnitSystem;
        }
        #endregion

        #region Node, Element, and Set data requests

        public Dictionary<string, HashSet<int>> GetNonOverlappingSets()
        {
            Dictionary<string, HashSet<int>> ret = new Dictionary<string, HashSet<int>>();
            var defs = this.m_SetDefinitions.Values;
            for (int outerDex = 0; outerDex < defs.Count; outerDex++)
            {
                // this set from outer loop.
                string setname = defs.ElementAt(outerDex).SetName;
                HashSet<int> theseElements = new HashSet<int>(defs.ElementAt(outerDex).Elements);
                bool found = false;
                for (int innerDex = 0; (innerDex < defs.Count) && found == false; innerDex++)
                {
                    if (innerDex == outerDex)
                    {
                        continue;
                    }
                    // get the elements from a different set.
                    HashSet<int> otherElements = new HashSet<int>(defs.ElementAt(innerDex).Elements);

                    // are any of them overlapping?
                    found = theseElements.Overlaps(otherElements);
                }

                // if it is unique add it to the return list.
                if (!found)
                {
                    ret[setname] = theseElements;
                }
            }
            return ret;
        }

        public bool IsNodeLabel(string PossibleLabel)
        {
            if (!string.IsNullOrEmpty(PossibleLabel))
                if (PossibleLabel[0] == '{' && PossibleLabel[PossibleLabel.Length - 1] == '}')
                    return true;

            return false;
        }

        public int GetNodeFromLabel(string Label)
        {
            // Labels must be wrapped in braces. The braces are removed before lookup, and the
            // lookup ignores case.
            if (!IsNodeLabel(Label))
                return -1;

            // remove the surrounding {}
            string dx = Label.Trim(new char[] { '{', '}' });

            // look it up and return it.
            if (this.m_NodeLabels.ContainsKey(dx))
                return this.m_NodeLabels[dx];

            return -1;
        }

        public bool IsElementLabel(string PossibleLabel)
        {
            if (!string.IsNullOrEmpty(PossibleLabel))
                if (PossibleLabel[0] == '{' && PossibleLabel[PossibleLabel.Length - 1] == '}')
                {
                    return true;
                }

            return false;
        }

        public int GetElementFromLabel(string Label)
        {
            if (!IsElementLabel(Label))
                return -1;

            // remove the surrounding {}
            string dx = Label.Trim(new char[] { '{', '}' }).ToLower();

            // look it up and return it.
            if (this.m_ElemLabels.ContainsKey(dx))
            {
                return this.m_ElemLabels[dx];
            }
            return -1;
        }

        public Dictionary<string, int> GetNodeLabels()
        {
            return new Dictionary<string, int>(this.m_NodeLabels, StringComparer.OrdinalIgnoreCase);
        }
        public Dictionary<string, int> GetElementLabels()
        {
            return new Dictionary<string, int>(this.m_ElemLabels, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets a node label given node number.
        /// </summary>
        /// <param name="nodeNum">The node number.</param>
        /// <returns>The label of the node, empty if it has none.</returns>
        public string GetNodeLabel(int nodeNum)
        {
            string ret = string.Empty;
            if (IsNodeDefined(nodeNum) && this.m_NodeLabels.ContainsValue(nodeNum))
            {
                foreach (var item in this.m_NodeLabels)
                {
                    if (item.Value == nodeNum)
                    {
                        ret = item.Key;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the node location.
        /// </summary>
        /// <param name="nodeNum">The node num.</param>
        /// <returns>The location of the node, null if not known.</returns>
        public Vector3d GetNodeLocation(int nodeNum)
        {
            var node = GetEquivalenceNodeA(nodeNum);
            return node != null ? node.Position : null;
        }

        public int GetElementStartNode(int elementNumber)
        {
            int stNode = -1;
            if (IsElementDefined(elementNumber))
            {
                stNode = this.m_Elements[elementNumber].FirstNode;
            }
            return stNode;
        }

        public int GetElementEndNode(int elementNumber)
        {
            int endNode = -1;
            if (IsElementDefined(elementNumber))
            {
                endNode = this.m_Elements[elementNumber].LastNode;
            }
            return endNode;
        }

        /// <summary>
        /// Gets the number of the first element defined.
        /// </summary>
        /// <returns>The number of the first element, null if there are no elements.</returns>
        public int? GetFirstElementNumber()
        {
            int? first = null;
            if (this.m_Elements.Count > 0)
            {
                // This is the first element in dictionary enumeration order, which is not
                // necessarily the lowest number.
                first = this.m_Elements.FirstOrDefault().Key;
            }
            return first;
        }

        /// <summary>
        /// Determines if a node is defined in the model.
        /// </summary>
        /// <param name="nodeNumber">The number of the node to test.</param>
        /// <returns>True if the node is defined, false otherwise.</returns>
        public bool IsNodeDefined(int nodeNumber)
        {
            return GetEquivalenceNodeA(nodeNumber) != null;
        }

        /// <summary>
        /// Determines if an element is defined in the model.
        /// </summary>
        /// <param name="nodeNumber">The number of the element to test.</param>
        /// <returns>True if the element is defined, false otherwise.</returns>
        public bool IsElementDefined(int nodeNumber)
        {
            return GetElementA(nodeNumber) != null;
        }

        /// <summary>
        /// Gets the length of the specified element.
        /// </summary>
        /// <param name="elementNumber">The element number to find the length for.</param>
        /// <returns>The length of the element, 0 if it can not be determined.</returns>
        public double GetElementLength(int elementNumber)
        {
            double length = 0.0;
            PhysicalElement ele = GetElementA(elementNumber);
            if (ele != null)
            {
                if ((this.m_NodePositions.ContainsKey(ele.FirstNode)) &&
                    (this.m_NodePositions.ContainsKey(ele.LastNode)))
                {
                    PhysicalNode n1 = this.m_NodePositions[ele.FirstNode];
                    PhysicalNode n2 = this.m_NodePositions[ele.LastNode];
                    if ((n1 != null && n2 != null) &&
                        (n1.Position != null && n2.Position != null))
                    {
                        length = n1.Position.Distance(n2.Position);
                    }
                }
            }

            return length;
        }

        /// <summary>
        /// Gets the geometric information for an element.
        /// </summary>
        /// <param name="elementNum">The element to get the geometric information for.</param>
        /// <returns>An instance of <see cref="GeometricInfo"/> which defines the geometry
        /// for the <paramref name="elementNum"/>, null if none.</returns>
        public GeometricInfo GetElementGeometricInfo(int elementNum)
        {
            GeometricInfo ret = null;
            SetDef def = this.FindGeomSetFromElement(elementNum);
            if (def != null)
            {
                ret = this.GetGeometryInfo(def);
            }

            return ret;
        }

        /// <summary>
        /// Gets the <see cref="CoatingInfo"/>s for a given element number.
        /// </summary>
        /// <param name="elementNum">The element number.</param>
        /// <returns>A list of <see cref="CoatingInfo"/> attached to the given element number
        /// in any set.</returns>
        public List<CoatingInfo> GetElementCoatingsInfo(int elementNum)
        {
            List<CoatingInfo> ret = new List<CoatingInfo>();
            foreach (SetDef def in FindSetFromElement(elementNum))
            {
                if (this.m_ElementSetCoatings.ContainsKey(def.SetName.ToUpper()))
                {
                    ret.AddRange(this.m_ElementSetCoatings[def.SetName]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the Stress Property information for the given element number
        /// </summary>
        /// <param name="elementNum">The element number to get the information for</param>
        /// <returns>An instance of <see cref="StressPropertyInfo"/> combining the stress
        /// properties of the sets the element is in.</returns>
        public StressPropertyInfo GetElementStressPropertyInfo(int elementNum)
        {
            StressPropertyInfo ret = null;
            IEnumerable<SetDef> def = FindSetFromElement(elementNum);
            if (def != null)
            {
                ret = GetStressProperty(def);
            }
            return ret;
        }

        /// <summary>
        /// Gets the <see cref="HydrodynamicInfo"/> information for the given element
        /// number
        /// </summary>
        /// <param name="elementNum">THe element number to get the information for</param>
        /// <returns>An instance of <see cref="HydrodynamicInfo"/> or null if it 
        /// does not exist.</returns>
        public HydrodynamicInfo GetElementHydrodynamicInfo(int elementNum)
        {
            HydrodynamicInfo ret = null;
            SetDef def = this.FindHydroSetFromElement(elementNum);
            if (def != null)
            {
                ret = GetHydrodynamicInfo(def);
            }
            return ret;
        }

        /// <summary>
        /// Gets the <see cref="InternalFluidInfo"/> information for the given element
        /// number
        /// </summary>
        /// <param name="elementNum">The element number to get the information for</param>
        /// <returns>An instance of <see cref="InternalFluidInfo"/> or null if it does not
        /// exist.</returns>
        public InternalFluidInfo GetElementInternalFluidInfo(int elementNum)
        {
            InternalFluidInfo ret = null;
            SetDef def = this.FindInternalFluidSetFromElement(elementNum);
            if (def != null)
            {
                ret = GetInternalFluidInfo(def);
            }
            return ret;
        }

        /// <summary>
        /// Called to add a binary item from a DBM file. Nothing is stored.
        /// </summary>
        /// <param name="type">The type of the binary item</param>
        /// <param name="key">The key of the item</param>
        /// <param name="p">The binary data.</param>
        public void AddBinaryData(int type, int key, byte[] p)
        {
        }

        /// <summary>
        /// Gets the calculated diameters of the given element.
        /// Dos: Outer Diameter at the start of the element
        /// Doe: Outer Diameter at the end of the element
        /// Dis: Inner Diameter at the start of the element
        /// Die: Inner Diameter at the end of the element
        /// Dbs: Buoyancy Diameter at the start of the element
        /// Dbe: Buoyancy Diameter at the end of the element
        /// </summary>
        /// <param name="elementNumber">The element number.</param>
        /// <param name="geomInfo">The geometric information of the element.</param>
        /// <returns>True if the diameters could be determined.</returns>
        public bool GetDiameters(int elementNumber, GeometricInfo geomInfo,
            out float Dos, out float Doe,
            out float Dis, out float Die,
            out float Dbs, out float Dbe)
        {
            Dos = Doe = Dis = Die = Dbs = Dbe = 0.0f;

            if (geomInfo == null)
            {
                return false;
            }

            // if constant geom props.
            if (!(geomInfo is TaperGeometricInfo))
            {
                // Constant properties are read at the middle, so the start and end values are the
                // same.
                Dos = Doe = geomInfo.GetOuterDiameter(0.5f);
                Dis = Die = geomInfo.GetInternalDiameter(0.5f);
                Dbs = Dbe = geomInfo.GetBuoyancyDiameter(0.5f);
                return true;
            }

            // a taper set.
            SetDef def = this.FindGeomSetFromElement(elementNumber);
            if (def == null)
            {
                return false;
            }
            // Tapered properties are read at the element's start and end fractions along its
            // geometric set.
            float s = this.GetPosIn2NodeSet(def, elementNumber, SegPos.Start);
            float e = this.GetPosIn2NodeSet(def, elementNumber, SegPos.End);
            Dos = geomInfo.GetOuterDiameter(s);
            Doe = geomInfo.GetOuterDiameter(e);
            Dis = geomInfo.GetInternalDiameter(s);
            Die = geomInfo.GetInternalDiameter(e);
            Dbs = geomInfo.GetBuoyancyDiameter(s);
            Dbe = geomInfo.GetBuoyancyDiameter(e);
            return true;
        }
        #endregion
        #region Private set information functions

        /// <summary>
        /// Gets the <see cref="GeometricInfo"/> associated with the given set.
        /// </summary>
        /// <param name="def">The set to determine the <see cref="GeometricInfo"/> for.</param>
        /// <returns>The <see cref="GeometricInfo"/> associated with the given <paramref name="def"/>.</returns>
        private GeometricInfo GetGeometryInfo(SetDef def)
        {
            GeometricInfo geomInfo = this.m_GeometricSets.
                FirstOrDefault(a => def.DoesSetMatch(a.Key)).Value;
            return geomInfo;
        }

        /// <summary>
        /// Combines the stress properties of the given sets into one <see cref="StressPropertyInfo"/>,
        /// the values of later sets taking precedence.
        /// </summary>
        /// <param name="def">The sets to determine the <see cref="StressPropertyInfo"/> for.</param>
        /// <returns>The combined <see cref="StressPropertyInfo"/>.</returns>
        private StressPropertyInfo GetStressProperty(IEnumerable<SetDef> def)
        {
            float? AllowableStress = null;
            float? ULSStressFactor = null;
            float? SLSStressFactor = null;
            float? FLSStressFactor = null;
            float? FatigueSCF = null;
            float? TimePeriodOfInterest = null;

            // The matching sets are walked in reverse and each value keeps the first non-null it
            // meets, so a value from a later set takes precedence.
            foreach (var currentInfo in m_StressProperties.Where(a => def.Select(b => b.SetName.ToUpper()).Contains(a.Key)).Select(a => a.Value).Reverse())
            {
                float? currentAllowableStress;
                float? currentULSStressFactor;
                float? currentSLSStressFactor;
                float? currentFLSStressFactor;
                float? currentFatigueSCF;
                float? currentTimePeriodOfInterest;

                currentInfo.RetrieveNullableStressValues(out currentAllowableStress, out currentULSStressFactor, out currentSLSStressFactor, out currentFLSStressFactor, out currentFatigueSCF, out currentTimePeriodOfInterest);

                AllowableStress = AllowableStress ?? currentAllowableStress;
                ULSStressFactor = ULSStressFactor ?? currentULSStressFactor;
                SLSStressFactor = SLSStressFactor ?? currentSLSStressFactor;
                FLSStressFactor = FLSStressFactor ?? currentFLSStressFactor;
                FatigueSCF = FatigueSCF ?? currentFatigueSCF;
                TimePeriodOfInterest = TimePeriodOfInterest ?? currentTimePeriodOfInterest;
            }

            return new StressPropertyInfo(AllowableStress, ULSStressFactor, SLSStressFactor, FLSStressFactor, FatigueSCF, TimePeriodOfInterest);
        }

        /// <summary>
        /// Gets the <see cref="HydrodynamicInfo"/> associated with the given set.
        /// </summary>
        /// <param name="def">The set to determine the <see cref="HydrodynamicInfo"/> for.</param>
        /// <returns>The <see cref="HydrodynamicInfo"/> associated with the given <paramref name="def"/>.</returns>
        private HydrodynamicInfo GetHydrodynamicInfo(SetDef def)
        {
            HydrodynamicInfo hydroInfo = this.m_HydrodynamicSets.
                FirstOrDefault(a => def.DoesSetMatch(a.Key)).Value;
            return hydroInfo;
        }

        /// <summary>
        /// Gets the <see cref="InternalFluidInfo"/> associated with the given set.
        /// </summary>
        /// <param name="def">The set to determine the <see cref="InternalFluidInfo"/> for.</param>
        /// <returns>The <see cref="InternalFluidInfo"/> associated with the given <paramref name="def"/>.</returns>
        private InternalFluidInfo GetInternalFluidInfo(SetDef def)
        {
            SetDef loopSet = def;
            InternalFluidInfo fluidInfo = this.m_InternalFluidSets.
                FirstOrDefault(a => loopSet.DoesSetMatch(a.Key)).Value;
            return fluidInfo;
        }

        /// <summary>
        /// An element position which defines where the start/mid/end of the 
        /// element resides relative to the sets.
        /// </summary>
        internal enum SegPos
        {
            /// <summary>
            /// The start of the element in the set.
            /// </summary>
            Start,

            /// <summary>
            /// The middle of the element in the set.
            /// </summary>
            Middle,

            /// <summary>
            /// The end of the element in the set.
            /// </summary>
            End
        }

        /// <summary>
        /// gets the position of an element in the set. This is a fraction in the interval
        /// [0.0,1.0] where 0. is at the 'start' and 1. is at the end.
        /// </summary>
        /// <param name="def">The set to get the element position from.</param>
        /// <param name="ElemNum">The element to use to get the position for.</param>
        /// <param name="dLoc">The element segment position to get the data for.</param>
        /// <returns>The fraction of the set length at the position.</returns>
        internal float GetPosIn2NodeSet(SetDef def, int ElemNum, SegPos dLoc)
        {
            if (!this.m_ElementTotalLength.ContainsKey(def))
            {
                return 0;
            }

            // For example, element lengths 10, 20 and 30 give a total of 60, and the middle of the
            // second element is (10 + 10) / 60, about 0.33.
            return (float)(GetDistanceIn2NodeSet(def, ElemNum, dLoc) / this.m_ElementTotalLength[def]);
        }

        /// <summary>
        /// gets the distance of an element position along the set.
        /// </summary>
        /// <param name="def">The set to get the element position from.</param>
        /// <param name="ElemNum">The element to use to get the position for.</param>
        /// <param name="dLoc">The element segment position to get the data for.</param>
        /// <returns>The distance along the set.</returns>
        internal double GetDistanceIn2NodeSet(SetDef def, int ElemNum, SegPos dLoc)
        {
            if (!this.m_ElementListLengths.ContainsKey(def))
            {
                return 0.0;
            }

            // grab the lengths
            List<double> sets = this.m_ElementListLengths[def];
            double curPos = 0;

            // Element positions in the set are matched by index against the stored length list, so
            // both must come from the same state of the set.
            for (int index = 0; index < def.Elements.Count(); index++)
            {
                int num = def.Elements.ElementAtOrDefault(index);
                double length = sets[index];
                // if it is the right element, then return the appropriate position.
                if (num == ElemNum)
                {
                    if (dLoc == SegPos.End)
                    {
                        curPos += length;
                    }
                    else if (dLoc == SegPos.Middle)
                    {
                        curPos += length / 2.0;
                    }
                    break;
                }
                // otherwise keep counting.
                curPos += length;
            }
            return curPos;
        }
        #endregion

        #region Nested types

        /// <summary>
        /// A cable between two nodes, with the nodes defined along it.
        /// </summary>
        private sealed class PhysicalCable
        {
            public int CableNum;
            public int StartNode;
            public int EndNode;
            public double TotalLength;
            // Key is the distance along the cable, value is the node number.
            public Dictionary<double, int> DefinedCurveFromNodes;
            public List<PhysicalCable.CurveGeneration> CurveGenerations;

            public PhysicalCable(int cableNum, int startNode, int endNode, double totalLength)
            {
                CableNum = cableNum;
                StartNode = startNode;
                EndNode = endNode;
                TotalLength = totalLength;
                DefinedCurveFromNodes = new Dictionary<double, int>();
                CurveGenerations = new List<PhysicalCable.CurveGeneration>();
            }

            internal void AddCurveGeneration(int startNode, int endNode, int increment)
            {
                CurveGeneration generation = new CurveGeneration(startNode, endNode, increment);
                CurveGenerations.Add(generation);
            }

            /// <summary>
            /// Gets the distance of a node along the cable.
            /// </summary>
            /// <param name="node">The node number.</param>
            /// <returns>The distance of the node, 0 if not known.</returns>
            public double GetDistanceOfNode(int node)
            {
                if (node == StartNode)
                {
                    return 0.0;
                }
                if (node == EndNode)
                {
                    return TotalLength;
                }
                foreach (double distance in DefinedCurveFromNodes.Keys)
                {
                    if (DefinedCurveFromNodes[distance] == node)
                    {
                        return distance;
                    }
                }
                // An unknown node gives 0, the same as the start node.
                return 0.0;
            }

            /// <summary>
            /// A generation of nodes along the cable.
            /// </summary>
            public sealed class CurveGeneration
            {
                public int StartNode;
                public int EndNode;
                public int Increment;

                public CurveGeneration(int startNode, int endNode, int increment)
                {
                    StartNode = startNode;
                    EndNode = endNode;
                    Increment = increment;
                }
            }
        }

        private struct CurrentInfo
        {
            public double CurrentDepth;
            public double CurrentVelocity;
            public double CurrentDirection;

            public CurrentInfo(double depth, double velocity, double direction)
            {
                CurrentDepth = depth;
                CurrentVelocity = velocity;
                CurrentDirection = direction;
            }
        }

        private sealed class PhysicalPanel
        {
            public int PanelNum;
            public int FirstNode;
            public int SecondNode;
            public int ThirdNode;

            public PhysicalPanel(int panelNum, int firstNode, int secondNode, int thirdNode)
            {
                PanelNum = panelNum;
                FirstNode = firstNode;
                SecondNode = secondNode;
                ThirdNode = thirdNode;
            }
        }

        private sealed class BoundaryNode
        {
            public int NodeNum;

            public BoundaryNode(int nodeNum)
            {
                NodeNum = nodeNum;
            }
        }

        private sealed class PhysicalVessel
        {
            public string Name;
            public Point3D Position;
            public double Yaw;

            public PhysicalVessel(string name, Point3D position, double yaw)
            {
                Name = name;
                Position = position;
                Yaw = yaw;
            }
        }

        private sealed class LoadInfo
        {
            public int NodeNum;
            public int DOF;
            public bool Sign;

            public LoadInfo(int nodeNum, int dof, bool sign)
            {
                NodeNum = nodeNum;
                DOF = dof;
                Sign = sign;
            }
        }

        private sealed class PhysicalElement
        {
            public int ElemNum;
            public int FirstNode;
            public int LastNode;
            public double? Diaful;

            public PhysicalElement(int elemNum, int firstNode, int lastNode, double? diaful)
            {
                ElemNum = elemNum;
                FirstNode = firstNode;
                LastNode = lastNode;
                Diaful = diaful;
            }
        }

        /// <summary>
        /// Keeps track of the extents of the items of the model.
        /// </summary>
        private sealed class ExtentsHelper
        {
            public ExtentsHelper()
            {
                HasExtents = false;
            }

            public bool HasExtents { get; private set; }
            public double MinX { get; private set; }
            public double MaxX { get; private set; }
            public double MinY { get; private set; }
            public double MaxY { get; private set; }
            public double MinZ { get; private set; }
            public double MaxZ { get; private set; }

            public double XRange
            {
                get { return MaxX - MinX; }
            }

            public double YRange
            {
                get { return MaxY - MinY; }
            }

            public double ZRange
            {
                get { return MaxZ - MinZ; }
            }

            public void Reset()
            {
                MinX = MaxX = 0.0;
                MinY = MaxY = 0.0;
                MinZ = MaxZ = 0.0;
                HasExtents = false;
            }

            public void AddNode(PhysicalNode node)
            {
                // Nodes without a position do not change the extents.
                if (!ModelDescription.IsNodeDefinedA(node))
                {
                    return;
                }
                AddPoint(node.Position.x, node.Position.y, node.Position.z);
            }

            public void AddVessel(PhysicalVessel vessel)
            {
                AddPoint(vessel.Position.X, vessel.Position.Y, vessel.Position.Z);
            }

            public void AddProfile(VesselPositionInfo position, ProfileFile.ProfileFile profile)
            {
                if (profile.AuxiliaryInfo == null)
                {
                    return;
                }
                foreach (var node in profile.AuxiliaryInfo.AuxNodes)
                {
                    // Each aux node is added both plus and minus its offset from the profile
                    // origin. This gives a symmetric bound that does not depend on the profile's
                    // orientation.
                    AddPoint(position.CentreOfProfileOrigin.x + node.Value.Location.X,
                        position.CentreOfProfileOrigin.y + node.Value.Location.Y,
                        position.CentreOfProfileOrigin.z + node.Value.Location.Z);
                    AddPoint(position.CentreOfProfileOrigin.x - node.Value.Location.X,
                        position.CentreOfProfileOrigin.y - node.Value.Location.Y,
                        position.CentreOfProfileOrigin.z - node.Value.Location.Z);
                }
            }

            private void AddPoint(double x, double y, double z)
            {
                // The first point sets the bounds, and later points only widen them.
                if (!HasExtents)
                {
                    MinX = MaxX = 0.0;
                    MinY = MaxY = y;
                    MinZ = MaxZ = z;
                    HasExtents = true;
                    return;
                }
                MinX = Math.Min(MinX, x);
                MaxX = Math.Max(MaxX, x);
                MinY = Math.Min(MinY, y);
                MaxY = Math.Max(MaxY, y);
                MinZ = Math.Min(MinZ, z);
                MaxZ = Math.Max(MaxZ, z);
            }
        }

        private sealed class PipConnector
        {
            public string Name;
            public Color Colour;

            public PipConnector(string name, Color colour)
            {
                Name = name;
                Colour = colour;
            }

            public override bool Equals(object obj)
            {
                PipConnector other = obj as PipConnector;
                if (other == null)
                {
                    return false;
                }
                if (!other.Name.Equals(Name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                if (!other.Colour.Equals(Colour))
                {
                    return false;
                }
                return true;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        private sealed class VesselPositionInfo
        {
            public Vector3d CentreOfProfileOrigin;
            public Vector3d[] Orientation;

            public VesselPositionInfo(Vector3d centreOfProfileOrigin, Vector3d[] orientation)
            {
                CentreOfProfileOrigin = centreOfProfileOrigin;
                Orientation = orientation;
            }
        }

        private sealed class PhysicalNode
        {
            public int NodeNum;
            public Vector3d Position;
            public int Contact;

            public PhysicalNode(int nodeNum, double x, double y, double z, int contact = 0)
            {
                NodeNum = nodeNum;
                Position = new Vector3d(x, y, z);
                Contact = contact;
            }

            public PhysicalNode(int nodeNum, Vector3d position)
            {
                NodeNum = nodeNum;
                Position = position;
                Contact = 0;
            }
        }

        private sealed class SeabedInfo
        {
            public enum SeabedModelType
            {
                Flat,
                FlatWithDirection,
                Profile,
                Linear2D,
                CubicBessel2D,
                CubicSpline2D,
                Linear3D,
                Cubic3D
            }

            public SeabedModelType SeabedType;
            public double SeabedSlopeRad;
            public double SeabedDirectionRad;
            public SeabedFile File;
            public float[,] ProfilePoints;

            public SeabedInfo()
            {
                // The default seabed is flat, with no slope or direction.
                SeabedType = SeabedModelType.Flat;
                SeabedDirectionRad = 0.0;
                SeabedSlopeRad = 0.0;
                File = null;
                ProfilePoints = null;
            }

            public SeabedInfo(double slopeRad, double directionRad)
                : this()
            {
                SeabedType = SeabedModelType.FlatWithDirection;
                SeabedSlopeRad = slopeRad;
                SeabedDirectionRad = directionRad;
            }

            public SeabedInfo(float[,] profilePoints)
                : this()
            {
                SeabedType = SeabedModelType.Profile;
                ProfilePoints = profilePoints;
            }

            public SeabedInfo(SeabedFile file, SeabedModelType type, double directionRad)
                : this()
            {
                File = file;
                SeabedType = type;
                SeabedDirectionRad = directionRad;
            }
        }

        private sealed class GuideSurfaceInfo
        {
            public enum GuideSurfaceType
            {
                FlatVessel,
                FlatNode,
                Flat,
                CurvedVessel,
                CurvedNode,
                Curved,
                ZeroGapVessel,
                ZeroGap
            }

            public GuideSurfaceType Type;
            public int Number;
            public string Vessel;
            public int Node;
            public Vector3d FrstNodePos;
            public Vector3d ScndNodePos;
            public Vector3d LastNodePos;
            public double Height;
            public double Width;
            public double Thickness;
            public double StartAngle;
            public double SubtendedAngle;
            public bool ContactSurfaceInternal;

            public GuideSurfaceInfo(int number, double x0, double y0, double z0,
                double x1, double y1, double z1,
                double x2, double y2, double z2,
                double height, double width, double thickness)
            {
                Type = GuideSurfaceType.Flat;
                Number = number;
                FrstNodePos = new Vector3d(x0, y0, z0);
                ScndNodePos = new Vector3d(x1, y1, z1);
                LastNodePos = new Vector3d(x2, y2, z2);
                Height = height;
                Width = width;
                Thickness = thickness;
                StartAngle = 0.0;
                SubtendedAngle = 0.0;
                ContactSurfaceInternal = false;
            }

            public GuideSurfaceInfo(int number, string vessel, double x0, double y0, double z0,
                double x1, double y1, double z1,
                double x2, double y2, double z2,
                double height, double width, double thickness)
                : this(number, x0, y0, z0, x1, y1, z1, x2, y2, z2, height, width, thickness)
            {
                Type = GuideSurfaceType.FlatVessel;
                Vessel = vessel;
            }

            public GuideSurfaceInfo(int number, int node, double x0, double y0, double z0,
                double x1, double y1, double z1,
                double x2, double y2, double z2,
                double height, double width, double thickness)
                : this(number, x0, y0, z0, x1, y1, z1, x2, y2, z2, height, width, thickness)
            {
                Type = GuideSurfaceType.FlatNode;
                Node = node;
            }

            public GuideSurfaceInfo(int number, double x0, double y0, double z0,
                double x1, double y1, double z1,
                double x2, double y2, double z2,
                double length, double radius, double thickness,
                double startAngle, double subtendedAngle, bool contactSurfaceInternal)
            {
                Type = GuideSurfaceType.Curved;
                Number = number;
                FrstNodePos = new Vector3d(x0, y0, z0);
                ScndNodePos = new Vector3d(x1, y1, z1);
                LastNodePos = new Vector3d(x2, y2, z2);
                // Curved surfaces reuse Height for the length and Width for the radius.
                Height = length;
                Width = radius;
                Thickness = thickness;
                StartAngle = startAngle;
                SubtendedAngle = subtendedAngle;
                ContactSurfaceInternal = contactSurfaceInternal;
            }

            public GuideSurfaceInfo(int number, string vessel, double x0, double y0, double z0,
                double x1, double y1, double z1,
                double x2, double y2, double z2,
                double length, double radius, double thickness,
                double startAngle, double subtendedAngle, bool contactSurfaceInternal)
                : this(number, x0, y0, z0, x1, y1, z1, x2, y2, z2, length, radius, thickness,
                startAngle, subtendedAngle, contactSurfaceInternal)
            {
                Type = GuideSurfaceType.CurvedVessel;
                Vessel = vessel;
            }

            public GuideSurfaceInfo(int number, int node, double x0, double y0, double z0,
                double x1, double y1, double z1,
                double x2, double y2, double z2,
                double length, double radius, double thickness,
                double startAngle, double subtendedAngle, bool contactSurfaceInternal)
                : this(number, x0, y0, z0, x1, y1, z1, x2, y2, z2, length, radius, thickness,
                startAngle, subtendedAngle, contactSurfaceInternal)
            {
                Type = GuideSurfaceType.CurvedNode;
                Node = node;
            }

            public GuideSurfaceInfo(int number, string vessel, double x0, double y0, double z0,
                double x1, double y1, double z1, double height)
            {
                Type = GuideSurfaceType.ZeroGapVessel;
                Number = number;
                Vessel = vessel;
                FrstNodePos = new Vector3d(x0, y0, z0);
                ScndNodePos = new Vector3d(x1, y1, z1);
                Height = height;
                Width = 0.0;
                Thickness = 0.0;
                StartAngle = 0.0;
                SubtendedAngle = 0.0;
            }

            public GuideSurfaceInfo(int number, double x0, double y0, double z0,
                double x1, double y1, double z1, double height)
            {
                Type = GuideSurfaceType.ZeroGap;
                Number = number;
                FrstNodePos = new Vector3d(x0, y0, z0);
                ScndNodePos = new Vector3d(x1, y1, z1);
                Height = height;
                Width = 0.0;
                Thickness = 0.0;
            }

            public bool IsFlat()
            {
                // Only flat and curved surfaces are drawn. Zero-gap surfaces belong to neither
                // group.
                return Type == GuideSurfaceType.FlatVessel || Type == GuideSurfaceType.FlatNode || Type == GuideSurfaceType.Flat;
            }

            public bool IsCurved()
            {
                return Type == GuideSurfaceType.CurvedVessel || Type == GuideSurfaceType.CurvedNode || Type == GuideSurfaceType.Curved;
            }
        }

        public class WaveHarmonicInfo
        {
            public double Amplitude;
            public double Number;
            public double CircularVelocity;
            public double Phase;
            public double Direction;

            public WaveHarmonicInfo(double Amp, double Num, double CircVel, double PhaseAngle, double Drn)
            {
                Amplitude = Amp;
                Number = Num;
                CircularVelocity = CircVel;
                Phase = PhaseAngle;
                Direction = Drn;
            }
        }
        #endregion
    }
}
