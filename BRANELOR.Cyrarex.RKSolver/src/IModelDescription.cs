/*
 * Declares the contract that a model builder fills in. Nodes, elements, panels and cables are
 * added by number, grouped into named sets and bodies, and given geometric, hydrodynamic, fluid,
 * stress and coating properties per set. Environment calls add ocean, wave, current and seabed
 * data. Further calls add guide surfaces, vessels, boundary conditions, loads and binary profile
 * data. Lookup members map labels back to node and element numbers and report which numbers are
 * defined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Selects whether profile data takes the form of panels or binary data, besides the internal
    /// form described below.
    /// </summary>
    public enum ProfileGenOption
    {
        Panels,
        BinaryData,
        /// <summary>The profile is handed on in the model's internal form.</summary>
        PASS_INTERNAL_PROFILE
    }

    public interface IModelDescription
    {
        /// <summary>
        /// Y and Z are nullable, so a caller can give X alone; the signature leaves what an omitted
        /// coordinate becomes to the implementation.
        /// </summary>
        void AddNodeDirect(int NodeNum, double X, double? Y, double? Z, int Contact);
        void AddNodeAuxDirect(int NodeNum, double X, double? Y, double? Z);
        /// <summary>
        /// Generates nodes from StartNode to EndNode; a null Increment leaves the step to the
        /// implementation.
        /// </summary>
        void AddNodesGenerate(int StartNode, int EndNode, int? Increment);
        /// <summary>
        /// Places a node by a distance along a cable given by number, instead of by coordinates.
        /// </summary>
        void AddNodeCurvDirect(int NodeNum, int CableNum, double Distance);
        void AddNodeCurvGenerate(int StartNode, int EndNode, int CableNum, int? Increment);
        void AddNodeEquivalent(int Node1, int Node2);
        void AddNodeLabel(string Label, int NodeNum);
        void AddElementLabel(string Label, int ElemNum);
        void SetNodePosition(int NodeNum, double X, double Y, double Z);

        /// <summary>
        /// The three overloads take, in turn, only the end nodes, then a nullable Do, then Do with
        /// two nullable three-component vectors V and W.
        /// </summary>
        void AddElementDirect(int ElementNum, int FirstNode, int LastNode);
        void AddElementDirect(int ElementNum, int FirstNode, int LastNode, double? Do);
        void AddElementDirect(int ElementNum, int FirstNode, int LastNode, double? Do, double? V1, double? V2, double? V3,
            double? W1, double? W2, double? W3);
        void AddElementAuxDirect(int ElementNum, int FirstNode, int LastNode);
        void AddElementAuxDirect(int ElementNum, int FirstNode, int LastNode, double? Do);
        /// <summary>
        /// Takes a master element and a count, not an end element.
        /// </summary>
        void AddElementsGenerate(int MasterElem, int NumberElem, int? Increment);

        void AddElementColorIndex(int ElementNum, int Colour, bool Auxiliary);
        void AddPanel(int PanelNum, int FirstNode, int SecondNode, int ThirdNode);
        void AddUserAuxGenInfo(int firstProfileNode, int firstProfileElem, int firstProfilePanel);

        void AddCable(int CableNum, int StartNode, int EndNode, double Length);


        void AddCableBundle(IEnumerable<int> CableNums);

        /// <summary>
        /// Overloads take one element, a start-to-end range, a range with a step, or another set by
        /// name; the last lets one set refer to another.
        /// </summary>
        void AddOrUpdateSetDefinition(string SetName, int Element);
        void AddOrUpdateSetDefinition(string SetName, int StartElem, int EndElem);
        void AddOrUpdateSetDefinition(string SetName, int StartElem, int EndElem, int Increment);
        void AddOrUpdateSetDefinition(string SetName, string SubSet);

        /// <summary>
        /// Unlike set definitions, the range overloads here take a start element and an element
        /// count, not an end element.
        /// </summary>
        void AddOrUpdateAuxiliaryBody(string BodyName, int Element);
        void AddOrUpdateAuxiliaryBody(string BodyName, int StartElem, int ElemCount);
        void AddOrUpdateAuxiliaryBody(string BodyName, int StartElem, int ElemCount, int Increment);

        /// <summary>
        /// Panel bodies take a colour name and a panel range given by start and end, like set
        /// definitions rather than auxiliary bodies.
        /// </summary>
        void AddOrUpdateAuxiliaryPanelBody(string BodyName, string Colour, int Panel);
        void AddOrUpdateAuxiliaryPanelBody(string BodyName, string Colour, int StartPanel, int EndPanel);
        void AddOrUpdateAuxiliaryPanelBody(string BodyName, string Colour, int StartPanel, int EndPanel, int Increment);

        /// <summary>
        /// Adds a new P-I-P section, connecting the Outer and Inner Sections, described by their Set Names
        /// </summary>
        void AddPIPSection(string OuterSet, string InnerSet);

        /// <summary>
        /// A linear spring connection between the Outer and Inner Set. Options for the stiffness are "rigid", "free", "feather" and "stiff"
        /// </summary>
        void AddPIPConnectionLinear(int OuterNode, int InnerNode, string Stiffness);

        /// <summary>
        /// A (default) non-linear spring connection using the P-I-P file attached to the Inner set
        /// </summary>
        void AddPIPConnectionNonLinear(int OuterNode, int InnerNode, string Stiffness);

        /// <summary>
        /// Lets a caller test for an existing geometric set before calling AddGeometricSet with the
        /// same name.
        /// </summary>
        bool GeomSetExists(string SetName);

        void AddGeometricSet(string SetName, GeometricInfo GeometricInfo);

        void AddHydrodynamicSet(string SetName, HydrodynamicInfo HydrodynamicInfo);


        bool InternalFluidSetExists(string SetName);

        void AddInternalFluid(string SetName, InternalFluidInfo FluidInfo);
        void AddStressProperty(string SetName, StressPropertyInfo StressProps);
        void AddElementSetCoating(string SetName, CoatingInfo Coating);
        double GetApparentCableSectionWeight(HashSet<string> possibleSets, double length);
        void AddOceanInfo(double Depth, double WaterDensity, double Gravity);
        /// <summary>
        /// Estimated and actual wave input share one signature: a harmonic count and a
        /// two-dimensional float table.
        /// </summary>
        void AddWaveInfoEstimated(int NumHarmonics, float[,] WaveData);
        void AddWaveInfoActual(int NumHarmonics, float[,] WaveData);
        void AddWaveDominantDirection(double DominantDirection);

        void AddCurrentInfo(double Depth, double Velocity, double Angle);

        /// <summary>
        /// Overloads take nothing, a depth and direction, or a float profile table.
        /// </summary>
        void AddSeabed();
        void AddSeabed(double Depth, double direction);
        void AddSeabed(float[,] Profile);

        /// <summary>
        /// The seabed file is typed as object, so the interface does not fix its form; directions
        /// in these methods are named in degrees.
        /// </summary>
        void AddSeabedLinear2D(object SeabedFile, double DirectionDegrees);
        void AddSeabedCubicBessel2D(object SeabedFile, double DirectionDegrees);
        void AddSeabedCubicSpline2D(object SeabedFile, double DirectionDegrees);
        void AddSeabedLinear3D(object SeabedFile, double DirectionDegrees);
        void AddSeabedCubic3D(object SeabedFile, double DirectionDegrees);
        /// <summary>
        /// Reports slope and direction through out parameters named in radians, unlike the
        /// degree-named inputs of the seabed add methods.
        /// </summary>
        bool HaveSeabed(out double SlopeRadians, out double DirectionRadians);


        // Guide Surface Flat
        //
        void AddGuideSurfaceFlat(int Number, string Vessel, double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2, double Height, double Width, double Thickness);
        /// <summary>
        /// Flat guide overloads differ only in the leading reference, which is a vessel name, a
        /// node number or nothing, followed by three points and the height, width and thickness.
        /// </summary>
        void AddGuideSurfaceFlat(int Number, int Node, double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2, double Height, double Width, double Thickness);
        void AddGuideSurfaceFlat(int Number, double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2, double Height, double Width, double Thickness);
        // Guide Surface Curved
        //
        void AddGuideSurfaceCurved(int Number, string Vessel, double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2, double Length, double Radius, double Thickness, double StartAngle, double SubtendedAngle, bool ContactSurfaceExternal);
        /// <summary>
        /// Curved guides add length, radius, thickness, start and subtended angles, and a flag for
        /// whether contact is on the external face.
        /// </summary>
        void AddGuideSurfaceCurved(int Number, int Node, double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2, double Length, double Radius, double Thickness, double StartAngle, double SubtendedAngle, bool ContactSurfaceExternal);
        void AddGuideSurfaceCurved(int Number, double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2, double Length, double Radius, double Thickness, double StartAngle, double SubtendedAngle, bool ContactSurfaceExternal);
        // Guide Surface ZeroGap
        //
        void AddGuideSurfaceZeroGap(int Number, string Vessel, double x0, double y0, double z0, double x1, double y1, double z1, double Height);
        /// <summary>
        /// Zero-gap guides take two points and a height, with or without a vessel name, and have no
        /// node overload.
        /// </summary>
        void AddGuideSurfaceZeroGap(int Number, double x0, double y0, double z0, double x1, double y1, double z1, double Height);
        // Vessel Info
        //
        void AddVesselInfo(int Number, string Name, double x, double y, double z, double yaw);


        // Boundary condition, Load, and mass and buoyance
        void AddBoundaryCondition(int NodeNum);
        void AddPointMass(int NodeNum);
        void AddPointBuoy(int NodeNum); 
        /// <summary>
        /// Dof picks the degree of freedom and Sign gives its direction as a boolean; no magnitude
        /// is part of this call.
        /// </summary>
        void AddPointLoad(int NodeNum, int Dof, bool Sign);
        /// <summary>
        /// Takes an element range by start and end, in the same style as the set range overloads.
        /// </summary>
        void AddDistributedLoad(int StartElem, int EndElem);

        /// <summary>
        /// Adds a law for the transform between sim coords and profile heading
        /// </summary>
        void AddVesselProfilePosition(int Id, float CopX, float CopY, float CopZ, float Axis0x, float Axis0y, float Axis0z, float Axis1x, float Axis1y, float Axis1z, float Axis2x, float Axis2y, float Axis2z);

        /// <summary>
        /// Adds a law for the transform between xlocal, ylocal and profile heading
        /// </summary>
        void AddBodyProfilePosition(int Id, float CopX, float CopY, float CopZ, float Axis0x, float Axis0y, float Axis0z, float Axis1x, float Axis1y, float Axis1z, float Axis2x, float Axis2y, float Axis2z);

        /// <summary>
        /// Passes background and 3D image information to the model description, to pass to the model
        /// </summary>
        void AddProfileFile(int Type, int Id, byte[] ProfileData, float height, float length, float width);

        void AddColourDefinition(string Name, int ColourValue);

        void AddSetColour(string SetName, string ColourName);

        /// <summary>
        /// Adds any binary data to the model.
        /// </summary>
        void AddBinaryData(int type, int key, byte[] p);

        void AddUnitSystem(UnitSystem unitSystem);

        /// <summary>
        /// The label lookups pair with IsNodeLabel and IsElementLabel, which let a caller test a
        /// string before converting it to a number.
        /// </summary>
        int GetNodeFromLabel(string Label);
        bool IsNodeLabel(string PossibleLabel);
        int GetElementFromLabel(string Label);
        bool IsElementLabel(string PossibleLabel);
        /// <summary>
        /// Return maps from a label to its node or element number.
        /// </summary>
        Dictionary<string, int> GetNodeLabels();
        Dictionary<string, int> GetElementLabels();
        bool IsNodeDefined(int NodeNum);
        bool IsElementDefined(int NodeNum);

        /// <summary>
        /// Returns each set name paired with its element numbers as a hash set.
        /// </summary>
        Dictionary<string, HashSet<int>> GetNonOverlappingSets();
        /// <summary>
        /// Resets the intersecting sets from the model description to not contain intersecting sets of elements, uses only subsets and elements.
        /// </summary>
        void ResolveSetDefinitions();
    }
}
