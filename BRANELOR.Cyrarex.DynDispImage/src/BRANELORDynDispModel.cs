/*
 * Wraps a native display model, held as an integer handle, so that each instance method passes
 * that handle to a matching DynDispInterop call and returns its result. A caller first sizes the
 * model (with the counted constructor or with ResetModelContents), then adds its contents with the
 * Add and Set methods, then calls FinalizeModelDefinition. After that, positions for each frame go
 * through SetFrameInfo, which flattens ModelPositionalUpdate objects into the float and int arrays
 * the interop call takes. The handle value -1 means there is no model: the default constructor
 * sets it, a successful DeleteModel restores it, and IsValidModel tests for it.
 */
using System;
using System.Linq;

namespace BRANELOR.Cyrarex.DynDispImage
{
	/// <summary>
	/// The BRANELORDynDispModel class is the C# wrapper for an MultiCodasDynDisp model
	/// </summary>
	/// <remarks>
	/// The BRANELORDynDispModel class is a managed C# wrapper around a collection of native classes.
	/// Instances of the class must be created, populated with input data, and deleted using the
	/// supplied member functions. A non-default constructor is supplied to create and populate
	/// a new BRANELORDynDispModel in a single operation.
	/// 
	/// The BRANELORDynDispPanel class allows callers to create an instance of an "BRANELORDynDispModel" 
	/// and to populate that model with all the various data it needs to draw and animate itself.
	/// 
	/// Defining the base model geometry is a 3 step process:
	/// 
	/// 1. Create the model "shell" using a new instance of BRANELORDynDispModel specifying the total
	///    number of each of the core components which will comprise the model, this will create
	/// 	a model with no actual data defining the geometry it is simply allocating the space
	/// 	for the constituent components that will make up that geometry:
	/// 
	/// 	- nos. of Nodes and Elements defining the model
	/// 	- nos. of Auxiliary Nodes and Elements defining the model
	/// 	- nos. of Wave Harmonics Estimated & Actual
	/// 	- nos. of Element Sets
	/// 	- nos. of Added Masses, Point Loads, Boundary Nodes, Current data
	///     - nos. of Panels defining the graphical representation of the model
	/// 	- nos. of Vessels, Stored Positions, Node Labels, Element Labels
	/// 	- nos. of Profile items, both stand-alone and associated with Vessels and Bodies
	/// 
	/// 2. Populate the model "shell" using the instance methods supplied. Load each of the
	///	constituent components one at a time using the relevant "Add" function in the interface
	/// 
	/// 3. Finalize the definition by calling the "FinalizeModelDefinition" member function
	/// </remarks>
	public class BRANELORDynDispModel
	{
		/// <summary>
		/// Handle to the native model. Every interop call gets it as its first argument, and -1
		/// marks that no model is attached.
		/// </summary>
		private int modelId;

		/// <summary>The flag last given to DefineUnitSystem, for the distance suffix.</summary>
		private int unitSystem;

		/// <summary>
		/// Leaves the wrapper with no native model, so IsValidModel is false until ModelId is
		/// assigned.
		/// </summary>
		public BRANELORDynDispModel() => ModelId = -1;

		/// <summary>
		/// Allocates the native model with room for each count given and keeps the returned handle.
		/// No geometry is added here, so the Add methods and FinalizeModelDefinition must still
		/// follow.
		/// </summary>
		public BRANELORDynDispModel (int TotalElems, int TotalNodes, int AuxElems, int AuxNodes, int WaveHarmsEst, int WaveHarmsAct, int ElemSets, int AddedMasses, int PointLoads, int BoundNodes, int CurrentPts, int Panels, int Vessels, int PositionsStored, int TotalNodeLabels, int TotalElementLabels, int VesselProfiles, int BodyProfiles, int ProfileLines, int ProfilePolys, int FlatGuides) => ModelId = DynDispInterop.SafeCreateNewModel(TotalElems, TotalNodes, AuxElems, AuxNodes, WaveHarmsEst, WaveHarmsAct, ElemSets, AddedMasses, PointLoads, BoundNodes, CurrentPts, Panels, Vessels, PositionsStored, TotalNodeLabels, TotalElementLabels, VesselProfiles, BodyProfiles, ProfileLines, ProfilePolys, FlatGuides);

        /// <summary>
        /// The setter is public, so a caller can attach this wrapper to a handle made elsewhere.
        /// The finalizer will then delete that model as well.
        /// </summary>
        public int ModelId { get => modelId; set => modelId = value; }
        /// <summary>
        /// Only compares against -1 and does not ask the native side whether the handle is still
        /// live.
        /// </summary>
        public bool IsValidModel => (ModelId != -1);
        public bool IsModelDefinitionFinalised
        {
            get
            {
                // Returns early for -1 so that no native call is made when there is no model.
                if (ModelId == -1) return false;
                return DynDispInterop.SafeIsFinalized(ModelId);
            }
        }

		/// <summary>
		/// Runs on the finalizer thread when the wrapper is collected. If an explicit DeleteModel
		/// already succeeded, ModelId is -1 by then, so this call passes -1.
		/// </summary>
		~BRANELORDynDispModel() => DeleteModel();

        /// <summary>
        /// ModelId is cleared only when the native delete reports success. On failure the handle is
        /// kept, so IsValidModel stays true and the call can be repeated.
        /// </summary>
        public bool DeleteModel()
        {
            if (DynDispInterop.SafeDeleteModel(ModelId))
            {
                ModelId = -1;
                return true;
            }
            return false;
        }

		/// <summary>
		/// Re-sizes the existing model in place with the same set of counts the constructor takes.
		/// ModelId is not changed, so the wrapper keeps the same handle.
		/// </summary>
		public bool ResetModelContents (int TotalElems, int TotalNodes, int AuxElems, int AuxNodes, int WaveHarmsEst, int WaveHarmsAct, int ElemSets, int AddedMasses, int PointLoads, int BoundNodes, int CurrentPts, int Panels, int Vesels, int PositionsStored, int TotalNodeLabels, int TotalElementLabels, int VesselProfiles, int BodyProfiles, int ProfileLines, int ProfilePolys, int Guides)
         => DynDispInterop.SafeResetModel(ModelId, TotalElems, TotalNodes, AuxElems, AuxNodes, WaveHarmsEst, WaveHarmsAct, ElemSets, AddedMasses, PointLoads, BoundNodes, CurrentPts, Panels, Vesels, PositionsStored, TotalNodeLabels, TotalElementLabels, VesselProfiles, BodyProfiles, ProfileLines, ProfilePolys, Guides);

        /// <summary>
        /// Ends the population phase. IsModelDefinitionFinalised reads the resulting state back
        /// from the native side.
        /// </summary>
        public bool FinalizeModelDefinition() => DynDispInterop.SafeFinalizeModelDefinition(ModelId);

        /// <summary>
        /// Returns the native int result for a view of the given width and height on this model.
        /// </summary>
        public int CreateNewModelView(int Width, int Height) => DynDispInterop.SafeCreateNewModelView(ModelId, Width, Height);
        public bool DefineWaterDepth(float Depth) => DynDispInterop.SafeDefineWaterDepth(ModelId, Depth);
        /// <summary>
        /// Node numbers given here are the ones that AddElement, AddPanel, the labels and the
        /// point, load and boundary methods refer to afterwards.
        /// </summary>
        public bool AddNode(int NodeNum, float X, float Y, float Z, int nContactFlag) => DynDispInterop.SafeAddNode(ModelId, NodeNum, X, Y, Z, nContactFlag);
        public bool AddNodeLabel(string NodeLabel, int NodeNum) => DynDispInterop.SafeAddNodeLabel(ModelId, NodeLabel, NodeNum);
        public bool AddElementLabel(string ElementLabel, int ElementNum) => DynDispInterop.SafeAddElementLabel(ModelId, ElementLabel, ElementNum);
        /// <summary>
        /// Node1Index and Node2Index are passed through unchanged. Nothing here checks them against
        /// the nodes already added.
        /// </summary>
        public bool AddElement(int ElemNum, int Node1Index, int Node2Index, float Do, int Colour) => DynDispInterop.SafeAddElement(ModelId, ElemNum, Node1Index, Node2Index, Do, Colour);
        public bool AddAuxNode(int NodeNum, float X, float Y, float Z) => DynDispInterop.SafeAddAuxNode(ModelId, NodeNum, X, Y, Z);
        public bool AddAuxElement(int ElemNum, int Node1Index, int Node2Index, float Do, int Colour) => DynDispInterop.SafeAddAuxElement(ModelId, ElemNum, Node1Index, Node2Index, Do, Colour);
        /// <summary>
        /// The counts travel separately from the arrays, and nothing here checks them against the
        /// array lengths.
        /// </summary>
        public bool AddSeabedMesh(int nVerts, int nPolys, int nLines, float[] vertCoords, float[] vertNorms, int[] polyIndices, int[] lineIndices) => DynDispInterop.SafeAddSeabedMesh(ModelId, nVerts, nPolys, nLines, vertCoords, vertNorms, polyIndices, lineIndices);
        public void DefineWaveDominantDirection(float DomDrn) => DynDispInterop.SafeDefineWaveDominantDirection(ModelId, DomDrn);
        public bool AddWaveHarmonicEstimated(float Amp, float Num, float Freq, float Phase, float Dirn) => DynDispInterop.SafeAddWaveHarmonicEstimated(ModelId, Amp, Num, Freq, Phase, Dirn);
        public bool AddWaveHarmonicActual(float Amp, float Num, float Freq, float Phase, float Dirn) => DynDispInterop.SafeAddWaveHarmonicActual(ModelId, Amp, Num, Freq, Phase, Dirn);
        /// <summary>
        /// NumElems is passed alongside ElemList without being compared to its length.
        /// </summary>
        public bool AddElementSet(string SetName, int NumElems, int[] ElemList) => DynDispInterop.SafeAddElementSet(ModelId, SetName, NumElems, ElemList);
        public bool AddPointMass(int NodeNum) => DynDispInterop.SafeAddPointMass(ModelId, NodeNum);
        public bool AddPointLoad(int NodeNum, int DOF, bool Sign) => DynDispInterop.SafeAddPointLoad(ModelId, NodeNum, DOF, Sign);
        public bool AddBoundaryNode(int NodeNum) => DynDispInterop.SafeAddBoundaryNode(ModelId, NodeNum);

        public bool AddCurrentData(float Depth, float Velocity, float DirectionDegs) => DynDispInterop.SafeAddCurrentData(ModelId, Depth, Velocity, DirectionDegs);

        public bool AddPanel(int PanelNumber, int Node1Index, int Node2Index, int Node3Index, int Colour) => DynDispInterop.SafeAddPanel(ModelId, PanelNumber, Node1Index, Node2Index, Node3Index, Colour);
        public bool SetAuxGenInfo(int FirstProfileNode, int FirstProfileElem, int FirstProfilePanel) => DynDispInterop.SafeSetAuxGenInfo(ModelId, FirstProfileNode, FirstProfileElem, FirstProfilePanel);
        public bool AddVessel(string Name, float X, float Y, float Z, float Yaw, float Roll, float Pitch) => DynDispInterop.SafeAddVessel(ModelId, Name, X, Y, Z, Yaw, Roll, Pitch);
        public bool AddProfileLine(int ItemType, int ItemId, float p1x, float p1y, float p1z, float p2x, float p2y, float p2z, int Colour) => DynDispInterop.SafeAddProfileLine(ModelId, ItemType, ItemId, p1x, p1y, p1z, p2x, p2y, p2z, Colour);
        public bool AddProfilePoly(int ItemType, int ItemId, float p1x, float p1y, float p1z, float p2x, float p2y, float p2z, float p3x, float p3y, float p3z, int Colour) => DynDispInterop.SafeAddProfilePoly(ModelId, ItemType, ItemId, p1x, p1y, p1z, p2x, p2y, p2z, p3x, p3y, p3z, Colour);
        /// <summary>
        /// Each vessel and body profile position takes three floats in the COP array and nine
        /// floats in the orientation array, the same layout SetFrameInfo builds.
        /// </summary>
        public bool SetProfilePositions(int NumVesselProfs, float[] VesselProfCOPs, float[] VesselProfOrients, int NumBodyProfs, float[] BodyProfCOPs, float[] BodyProfOrients) => DynDispInterop.SafeSetProfilePositions(ModelId, NumVesselProfs, VesselProfCOPs, VesselProfOrients, NumBodyProfs, BodyProfCOPs, BodyProfOrients);
        public bool AddGuideSurface (int type, float Height, float Width, float Thickness, float[] GuideOrigin, float[] GuideAxes, float StartAngle, float SubtendedAngle, bool InternalContactSurface) => DynDispInterop.SafeAddGuideSurface(ModelId, type, Height, Width, Thickness, GuideOrigin, GuideAxes, StartAngle, SubtendedAngle, InternalContactSurface);
        public void SetSelectedElement(int ElementNum, bool DrawSelected) => DynDispInterop.SafeSetSelectedElement(ModelId, ElementNum, DrawSelected);
        /// <summary>
        /// The assignment inside the argument list stores the flag before the native call runs. So
        /// unitSystem, which GetDistanceDimensionSuffix reads, changes even when this call returns
        /// false; before the first call it is 0.
        /// </summary>
        public bool DefineUnitSystem(int unitSystemFlag) => DynDispInterop.SafeDefineUnitSystem(ModelId, unitSystem = unitSystemFlag);

        /// <summary>
        /// Sends one or more frames to the native model in a single call. Node and auxiliary-node
        /// coordinates are packed for every frame. Contact flags, vessel poses, aux element
        /// colours, profile and guide positions, and the time values are taken from mpi[0] only.
        /// </summary>
        public void SetFrameInfo(ModelPositionalUpdate[] mpi, int frameCopies)
        {
            // A null array, or a null among the first frameCopies entries, ends the call without
            // sending anything to the native side.
            if (mpi == null)
                return;

            int numNodes, numAuxNodes, numVessels, numAuxElemColours, numVesselProfilePositions, numBodyProfilePositions, numGuidePositions;
            float[] nodeLocations, vesselLocations;
            int[] auxElemColours, nodeContactFlags;
            float[] vesselProfPoss, vesselProfOrients;
            float[] bodyProfPoss, bodyProfOrients;
            float[] guideCOPs, guideAxes;
            int i, j, k, l, m, n, p, q, r, s, t, u;

            for (i = 0; i < frameCopies; i++)
            {
                if (mpi[i] == null)
                    return;
            }

            // All buffer sizes come from frame 0's counts. Each later frame must therefore have no
            // more nodes and aux nodes than frame 0, or the writes run past the end of
            // nodeLocations.
            numNodes = mpi[0].Nodes.Count;
            numAuxNodes = mpi[0].AuxNodes.Count;
            numVessels = mpi[0].Vessels.Count;
            numAuxElemColours = mpi[0].AuxElemColours.Count;
            numVesselProfilePositions = mpi[0].VesselProfilePositions.Count;
            numBodyProfilePositions = mpi[0].BodyProfilePositions.Count;
            numGuidePositions = mpi[0].GuidePositions.Count;
            // Holds one block per frame, and each block is laid out as x, y, z for every node
            // followed by every aux node. For example, 2 nodes, 1 aux node and frameCopies 2 give
            // 3 * 3 * 2 = 18 floats: frame 0 uses indices 0 to 8 and frame 1 uses 9 to 17.
            nodeLocations = new float[(numNodes + numAuxNodes) * 3 * frameCopies];
            // Six floats per vessel: origin x, y, z followed by orientation x, y, z.
            vesselLocations = new float[numVessels * 6];
            vesselProfPoss = new float[numVesselProfilePositions*3];
            vesselProfOrients = new float[numVesselProfilePositions*9];
            bodyProfPoss = new float[numBodyProfilePositions*3];
            bodyProfOrients = new float[numBodyProfilePositions*9];
            guideCOPs = new float[numGuidePositions * 3];
            guideAxes = new float[numGuidePositions * 6];
            // Stored as pairs of element number and colour, so the array is twice
            // numAuxElemColours. The count passed on is the number of pairs.
            auxElemColours = new int[numAuxElemColours * 2];
            // One flag per node and aux node, for a single frame only and not multiplied by
            // frameCopies.
            nodeContactFlags = new int[numNodes + numAuxNodes];
            k = 0;
            l = 0;
            m = 0;
            n = 0;
            p = 0;
            q = 0;
            r = 0;
            s = 0;
            t = 0;
            u = 0;

            // k and t keep running into the aux-node loop, so aux nodes sit directly after the
            // main nodes in both arrays.
            foreach (ModelPositionalUpdate.NodeInfo ni in mpi[0].Nodes)
            {
                nodeLocations[k + 0] = (float)ni.Location.X;
                nodeLocations[k + 1] = (float)ni.Location.Y;
                nodeLocations[k + 2] = (float)ni.Location.Z;
                k += 3;
                nodeContactFlags[t] = ni.ContactNode;
                t++;
            }

            foreach (ModelPositionalUpdate.NodeInfo ni in mpi[0].AuxNodes)
            {
                nodeLocations[k + 0] = (float)ni.Location.X;
                nodeLocations[k + 1] = (float)ni.Location.Y;
                nodeLocations[k + 2] = (float)ni.Location.Z;
                k += 3;
                // Aux nodes always get contact flag 0, because only main nodes carry a ContactNode
                // value.
                nodeContactFlags[t] = 0;
                t++;
            }

            // Later frames are appended from where frame 0 left k. Only coordinates are written
            // for them, because contact flags and every other array describe frame 0 alone.
            for (j = 1; j < frameCopies; j++)
            {
                foreach (ModelPositionalUpdate.NodeInfo ni in mpi[j].Nodes)
                {
                    nodeLocations[k + 0] = (float)ni.Location.X;
                    nodeLocations[k + 1] = (float)ni.Location.Y;
                    nodeLocations[k + 2] = (float)ni.Location.Z;
                    k += 3;
                }

                foreach (ModelPositionalUpdate.NodeInfo ni in mpi[j].AuxNodes)
                {
                    nodeLocations[k + 0] = (float)ni.Location.X;
                    nodeLocations[k + 1] = (float)ni.Location.Y;
                    nodeLocations[k + 2] = (float)ni.Location.Z;
                    k += 3;
                }
            }

			foreach (ModelPositionalUpdate.VesselInfo vi in mpi[0].Vessels)
			{
				vesselLocations[l + 0] = (float)vi.Origin.X;
				vesselLocations[l + 1] = (float)vi.Origin.Y;
				vesselLocations[l + 2] = (float)vi.Origin.Z;
				vesselLocations[l + 3] = (float)vi.Orientation.X;
				vesselLocations[l + 4] = (float)vi.Orientation.Y;
				vesselLocations[l + 5] = (float)vi.Orientation.Z;
				l += 6;
			}

            // m advances twice per entry, so entry i fills indices 2i and 2i+1.
            foreach (ModelPositionalUpdate.AuxElemColourInfo aeci in mpi[0].AuxElemColours)
            {
                auxElemColours[m] = aeci.Number;
                m++;
                auxElemColours[m] = aeci.Colour;
                m++;
            }

			// n advances by 3 and p by 9 for each profile, so profile i's centre starts at 3i and
			// its three axes start at 9i.
			foreach (ModelPositionalUpdate.ProfilePosition pp in mpi[0].VesselProfilePositions)
			{
                vesselProfPoss[n + 0] = (float)pp.COPLocation.X;
                vesselProfPoss[n + 1] = (float)pp.COPLocation.Y;
                vesselProfPoss[n + 2] = (float)pp.COPLocation.Z;
                n += 3;
                vesselProfOrients[p + 0] = (float)pp.Axis0.X;
                vesselProfOrients[p + 1] = (float)pp.Axis0.Y;
                vesselProfOrients[p + 2] = (float)pp.Axis0.Z;
                vesselProfOrients[p + 3] = (float)pp.Axis1.X;
                vesselProfOrients[p + 4] = (float)pp.Axis1.Y;
                vesselProfOrients[p + 5] = (float)pp.Axis1.Z;
                vesselProfOrients[p + 6] = (float)pp.Axis2.X;
                vesselProfOrients[p + 7] = (float)pp.Axis2.Y;
                vesselProfOrients[p + 8] = (float)pp.Axis2.Z;
                p += 9;  //9 floats per OrientationMatrix
			}

			foreach (ModelPositionalUpdate.ProfilePosition pp in mpi[0].BodyProfilePositions)
			{
				bodyProfPoss[q + 0] = (float)pp.COPLocation.X;
				bodyProfPoss[q + 1] = (float)pp.COPLocation.Y;
				bodyProfPoss[q + 2] = (float)pp.COPLocation.Z;
				q += 3;
				bodyProfOrients[r + 0] = (float)pp.Axis0.X;
				bodyProfOrients[r + 1] = (float)pp.Axis0.Y;
				bodyProfOrients[r + 2] = (float)pp.Axis0.Z;
				bodyProfOrients[r + 3] = (float)pp.Axis1.X;
				bodyProfOrients[r + 4] = (float)pp.Axis1.Y;
				bodyProfOrients[r + 5] = (float)pp.Axis1.Z;
				bodyProfOrients[r + 6] = (float)pp.Axis2.X;
				bodyProfOrients[r + 7] = (float)pp.Axis2.Y;
				bodyProfOrients[r + 8] = (float)pp.Axis2.Z;
				r += 9;  //9 floats per OrientationMatrix
			}

			// V0 goes into the centre array. V1 and V2 are packed into the axes array at six
			// floats per guide.
			foreach (ModelPositionalUpdate.GuideInfo gi in mpi[0].GuidePositions)
			{
				guideCOPs[s + 0] = (float)gi.V0.X;
				guideCOPs[s + 1] = (float)gi.V0.Y;
				guideCOPs[s + 2] = (float)gi.V0.Z;
				s += 3;
				guideAxes[u + 0] = (float)gi.V1.X;
				guideAxes[u + 1] = (float)gi.V1.Y;
				guideAxes[u + 2] = (float)gi.V1.Z;
				guideAxes[u + 3] = (float)gi.V2.X;
				guideAxes[u + 4] = (float)gi.V2.Y;
				guideAxes[u + 5] = (float)gi.V2.Z;
				u += 6;
			}

			// Every count passed here is an item count taken from frame 0, not an array length.
			// frameCopies tells the native side how many coordinate blocks nodeLocations holds.
			DynDispInterop.SafeSetFrameInfo(
                ModelId,
                (float)mpi[0].Time,
                (float)mpi[0].TimeStep,
                (float)mpi[0].Ramp,
                mpi[0].DisplacementsScaled,
                numNodes,
                numAuxNodes,
                nodeLocations,
                numVessels,
                vesselLocations,
                numAuxElemColours,
                auxElemColours,
                frameCopies,
                nodeContactFlags,
                numVesselProfilePositions, vesselProfPoss, vesselProfOrients,
                numBodyProfilePositions, bodyProfPoss, bodyProfOrients,
                numGuidePositions, guideCOPs, guideAxes);
        }

        /// <summary>
        /// On an int array, Count() gives the array length. A null table throws
        /// ArgumentNullException from Enumerable.Count before the native call is made.
        /// </summary>
        public bool SetElementColourTable(int[] colourTable) => DynDispInterop.SafeSetElementColourTable(ModelId, colourTable.Count(), colourTable);

        /// <summary>
        /// Together with GetElementSetName, this lets a caller list the element sets held by the
        /// native model, by index.
        /// </summary>
        public int GetNumElementSets() => DynDispInterop.SafeGetNumSets(ModelId);
        public string GetElementSetName(int set) => DynDispInterop.SafeGetSetName(ModelId, set);

        // Internal methods for diagnostic information
        internal int GetNumNodeLabels() => DynDispInterop.SafeGetNumNodeLabels(ModelId);
        /// <summary>
        /// Read back from the native model, along with the other label methods here, to count and
        /// fetch labels by index.
        /// </summary>
        internal int GetNumElementLabels() => DynDispInterop.SafeGetNumElementLabels(ModelId);
		internal string GetNodeLabel(int index) => DynDispInterop.SafeGetNodeLabel(ModelId, index);
		internal string GetElementLabel(int index) => DynDispInterop.SafeGetElementLabel(ModelId, index);
        /// <summary>
        /// The distance dimension suffix of the unit system last given to DefineUnitSystem.
        /// </summary>
        internal string GetDistanceDimensionSuffix() => DynDispInterop.SafeGetDistanceDimensionSuffix(unitSystem);
    }
}
