using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// Positional data for nodes, guides, vessels and vessel profiles wrt to a particular time instant.
    /// </summary>
    public class ModelPositionalUpdate
    {
        #region NodeInfo class
        /// <summary>
        /// Node information, node number and its position.
        /// </summary>
        public class NodeInfo 
        {
            /// <summary>
            /// The finite element model number of this node
            /// </summary>
            public int Number;      

            /// <summary>
            /// The position of this node in space
            /// </summary>
            public BRANELORPos Location; 

            /// <summary>
            /// Contact node number (not the external node number), zero if the node is not a contact node.
            /// </summary>
            public int ContactNode; 
        }
        #endregion

        #region AuxElemColourInfo class
        /// <summary>
        /// Aux element colours
        /// </summary>
        public class AuxElemColourInfo
        {
            /// <summary>
            /// The finite element model number of the aux element
            /// </summary>
            public int Number;      

            /// <summary>
            /// The colour for this aux element
            /// </summary>
            public int Colour; 
        }
        #endregion

        #region GuideInfo class
        /// <summary>
        /// Guide information
        /// </summary>
        public class GuideInfo
        {
            #region Fields
            /// <summary>
            /// The guide number
            /// </summary>
            public int Number;      

            /// <summary>
            /// The guide height
            /// </summary>
            public double Dim0;

            /// <summary>
            /// The guided width
            /// </summary>
            public double Dim1;

            /// <summary>
            /// First vertex of the guide
            /// </summary>
            public BRANELORPos V0; 

            /// <summary>
            /// Second vertex of the guide
            /// </summary>
            public BRANELORPos V1; 

            /// <summary>
            /// Third vertex of the guide
            /// </summary>
            public BRANELORPos V2; 
            #endregion
        }
        #endregion

        #region ProfilePosition
        /// <summary>
        /// Profile position, composed of the position of the centre of pressure, and an oriented frame, all with respect to the global frame.
        /// Represents a vessel profile position or a body profile position.
        /// </summary>
        public class ProfilePosition
        {
            /// <summary>
            /// The position of the centre of pressure of this profile.
            /// </summary>
            public BRANELORPos COPLocation; 

            /// <summary>
            /// Axis zero of the frame at this vessel profile centroid.
            /// </summary>
            public BRANELORPos Axis0;

            /// <summary>
            /// Axis one of the frame at this vessel profile centroid.
            /// </summary>
            public BRANELORPos Axis1;

            /// <summary>
            /// Axis two of the frame at this vessel profile centroid.
            /// </summary>
            public BRANELORPos Axis2;
        }
        #endregion

        #region VesselInfo class
        /// <summary>
        /// Vessel information and orientation
        /// </summary>
        public class VesselInfo
        {
            #region Fields
            /// <summary>
            /// This vessel's number
            /// </summary>
            public int Number;      

            /// <summary>
            /// This vessel's name
            /// </summary>
            public string Name; 
    
            /// <summary>
            /// The origin of this vessel's orientation frame
            /// </summary>
            public BRANELORPos Origin; 

            /// <summary>
            /// The orientation of this vessel designated by two points along the x-axis and another on the x-y plane, all translated to the origin of the orientation frame.
            /// </summary>
            public BRANELORPos Orientation; 
            #endregion
        }
        #endregion

        #region Fields
        private double time;
        private double timestep;
        private double ramp;
        private List<NodeInfo> nodes;
        private List<NodeInfo> auxnodes;
        private List<GuideInfo> guides;
        private List<VesselInfo> vessels;
        private List<AuxElemColourInfo> auxelemcolours;
        private List<ProfilePosition> vesselProfiles;
        private List<ProfilePosition> bodyProfiles;
        private Extents3D extents;
        private bool displacementsScaled = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Represents a positional update for all nodes, guides, vessels and vessel profiles 
        /// with respect to a particular instant in the simulation.
        /// </summary>
        /// <param name="TimeSliceTime">The time of the positional update.</param>
        /// <param name="TimeSliceTimeStep">The time step of the positional update.</param>
        /// <param name="TimeSliceRamp">The ramp value of the positional update.</param>
        /// <param name="Extents">3D extents of the model wrt to this positional update.</param>
        public ModelPositionalUpdate(double TimeSliceTime, double TimeSliceTimeStep, double TimeSliceRamp, Extents3D Extents)
        {
            // The scalar fields are fixed here for the life of the update; the property setters
            // are private and nothing else in this class writes them.
            time = TimeSliceTime;
            timestep = TimeSliceTimeStep;
            ramp = TimeSliceRamp;
            extents = Extents;
            // Every list starts empty, so the getters never return null. A caller that adds
            // nothing gets empty collections, and GetNodalPositions then returns a 3 by 0 array.
            nodes = new List<NodeInfo>();
            auxnodes = new List<NodeInfo>();
            guides = new List<GuideInfo>();
            vessels = new List<VesselInfo>();
            auxelemcolours = new List<AuxElemColourInfo>();
            vesselProfiles = new List<ProfilePosition>();
            bodyProfiles = new List<ProfilePosition>();
        }
        #endregion
            
        #region Properties
        /// <summary>
        /// Time of this positional update
        /// </summary>
        public double Time 
        { 
            get { return time; }
            private set { time = value; }
        }

        /// <summary>
        /// Time step of this positional update
        /// </summary>
        public double TimeStep 
        { 
            get { return timestep; }
            private set { timestep = value; }
        }

        /// <summary>
        /// Ramp for this positional update
        /// </summary>
        public double Ramp 
        { 
            get { return ramp; }
            private set { ramp = value; }
        }

        /// <summary>
        /// Node informations
        /// </summary>
        public ReadOnlyCollection<NodeInfo> Nodes
        {
            get
            {
                // The wrapper is read-only, but it is a view over the live list, not a copy. Nodes
                // added later show up in a collection obtained earlier. The NodeInfo objects are
                // shared, so their fields can still be changed through it.
                return new ReadOnlyCollection<NodeInfo>(nodes);
            }
        }

        /// <summary>
        /// Aux node informations
        /// </summary>
        public ReadOnlyCollection<NodeInfo> AuxNodes
        {
            get
            {
                // Aux nodes come back in the order AddAuxNodeInfo was called. Nothing merges or
                // removes entries with a repeated number.
                return new ReadOnlyCollection<NodeInfo>(auxnodes);
            }
        }

        /// <summary>
        /// Guide informations
        /// </summary>
        public ReadOnlyCollection<GuideInfo> GuidePositions
        {
            get
            {
                // Guides keep insertion order. A repeated guide number produces a second entry
                // rather than replacing the first.
                return new ReadOnlyCollection<GuideInfo>(guides);
            }
        }

        /// <summary>
        /// Vessel informations
        /// </summary>
        public ReadOnlyCollection<VesselInfo> Vessels 
        {
            get
            {
                // Vessels keep insertion order. The list holds what AddVesselInfo stored,
                // unvalidated.
                return new ReadOnlyCollection<VesselInfo>(vessels);
            }
        }

        /// <summary>
        /// Colours
        /// </summary>
        public ReadOnlyCollection<AuxElemColourInfo> AuxElemColours
        {
            get
            {
                return new ReadOnlyCollection<AuxElemColourInfo>(auxelemcolours);
            }
        }

        /// <summary>
        /// Vessel profile frames
        /// </summary>
        public ReadOnlyCollection<ProfilePosition> VesselProfilePositions 
        {
            get
            {
                // Vessel and body profiles are kept in separate lists. They have no number field,
                // so their position in the list is the only way to tell entries apart.
                return new ReadOnlyCollection<ProfilePosition>(vesselProfiles);
            }
        }

        /// <summary>
        /// Body profile frames
        /// </summary>
        public ReadOnlyCollection<ProfilePosition> BodyProfilePositions
        {
            get
            {
                return new ReadOnlyCollection<ProfilePosition>(bodyProfiles);
            }
        }

        /// <summary>
        /// Extents of the model wrt to this positional update.
        /// </summary>
        public Extents3D Extents
        {
            get
            {
                // A clone is returned, so a caller that edits the result leaves this update's
                // extents unchanged.
                return extents.Clone();
            }
        }

        /// <summary>
        /// Flag indicating if displacements have been scaled
        /// </summary>
        public bool DisplacementsScaled
        {
            // This becomes true only after ScaleDisplacementsRelative has actually changed
            // positions. An early return there leaves it false.
            get { return displacementsScaled; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Adds a node to this positional update
        /// </summary>
        /// <param name="Number">Node number</param>
        /// <param name="X">X co-ordinate of the node</param>
        /// <param name="Y">Y co-ordinate of the node</param>
        /// <param name="Z">Z co-ordinate of the node</param>
        /// <param name="ContactNode">Contact node number (not the external node number) if the node is a 
        /// contact node, zero otherwise.</param>
        public void AddNodeInfo(int Number, double X, double Y, double Z, int ContactNode)
        {
            // A new NodeInfo is built for each call. Numbers are not checked for duplicates, and
            // list order is the order of calls.
            NodeInfo nodeInfo = new NodeInfo();
            nodeInfo.Number = Number;
            nodeInfo.Location = new BRANELORPos(X, Y, Z);
            nodeInfo.ContactNode = ContactNode;
            nodes.Add(nodeInfo);
        }

        /// <summary>
        /// Adds an aux node to this positional update
        /// </summary>
        /// <param name="Number">Node number</param>
        /// <param name="X">X co-ordinate of the node</param>
        /// <param name="Y">Y co-ordinate of the node</param>
        /// <param name="Z">Z co-ordinate of the node</param>
        public void AddAuxNodeInfo(int Number, double X, double Y, double Z)
        {
            NodeInfo nodeInfo = new NodeInfo();
            nodeInfo.Number = Number;
            nodeInfo.Location = new BRANELORPos(X, Y, Z);
            // Aux nodes are never contact nodes, so the contact number is always zero.
            nodeInfo.ContactNode = 0;
            auxnodes.Add(nodeInfo);
        }

        /// <summary>
        /// Adds a guide to this positional update
        /// </summary>
        /// <param name="Number">Guide number</param>
        /// <param name="X0">X co-ordinate of the first vertex of this guide</param>
        /// <param name="Y0">Y co-ordinate of the first vertex of this guide</param>
        /// <param name="Z0">Z co-ordinate of the first vertex of this guide</param>
        /// <param name="X1">X co-ordinate of the second vertex of this guide</param>
        /// <param name="Y1">Y co-ordinate of the second vertex of this guide</param>
        /// <param name="Z1">Z co-ordinate of the second vertex of this guide</param>
        /// <param name="X2">X co-ordinate of the third vertex of this guide</param>
        /// <param name="Y2">Y co-ordinate of the third vertex of this guide</param>
        /// <param name="Z2">Z co-ordinate of the third vertex of this guide</param>
        /// <param name="Width">The guide width</param>
        /// <param name="Height">The guide height</param>
        public void AddFlatGuideInfo(int Number, double X0, double Y0, double Z0, double X1, double Y1, double Z1, double X2, double Y2, double Z2, double Width, double Height)
        {
            GuideInfo guideInfo = new GuideInfo();
            guideInfo.Number = Number;
            guideInfo.V0 = new BRANELORPos(X0, Y0, Z0);
            guideInfo.V1 = new BRANELORPos(X1, Y1, Z1);
            guideInfo.V2 = new BRANELORPos(X2, Y2, Z2);
            // Width goes to Dim1 and Height to Dim0. The argument order is the reverse of the
            // field order, so keep the two swapped when editing this method.
            guideInfo.Dim1 = Width;
            guideInfo.Dim0 = Height;
            guides.Add(guideInfo);
        }

        /// <summary>
        /// Adds a vessel position to this positional update
        /// </summary>
        /// <param name="VesselNumber">Vessel number</param>
        /// <param name="VesselName">Vessel name</param>
        /// <param name="X0">X co-ordinate of the first vertex of this vessel</param>
        /// <param name="Y0">Y co-ordinate of the first vertex of this vessel</param>
        /// <param name="Z0">Z co-ordinate of the first vertex of this vessel</param>
        /// <param name="X1">X co-ordinate of the second vertex of this vessel</param>
        /// <param name="Y1">Y co-ordinate of the second vertex of this vessel</param>
        /// <param name="Z1">Z co-ordinate of the second vertex of this vessel</param>
        public void AddVesselInfo(int VesselNumber, string VesselName, double X0, double Y0, double Z0, double X1, double Y1, double Z1)
        {
            VesselInfo vesselInfo = new VesselInfo();
            vesselInfo.Number = VesselNumber;
            vesselInfo.Name = VesselName;
            vesselInfo.Origin = new BRANELORPos(X0, Y0, Z0);
            // The second point is stored as Orientation unchanged. The constructor arguments carry
            // no further point, although the Orientation field describes more than one.
            vesselInfo.Orientation = new BRANELORPos(X1, Y1, Z1);
            vessels.Add(vesselInfo);
        }

        /// <summary>
        /// Adds an aux element colour
        /// </summary>
        /// <param name="AuxElemNum">Aux Element number</param>
        /// <param name="Colour">Colour</param>
        public void AddAuxElemColour(int AuxElemNum, int Colour)
        {
            AuxElemColourInfo AuxElemColourInfo = new AuxElemColourInfo();
            AuxElemColourInfo.Number = AuxElemNum;
            AuxElemColourInfo.Colour = Colour;
            auxelemcolours.Add(AuxElemColourInfo);
        }

        /// <summary>
        /// Adds a vessel profile position
        /// </summary>
        /// <param name="X">X co-ordinate of the centroid of the vessel profile</param>
        /// <param name="Y">Y co-ordinate of the centroid of the vessel profile</param>
        /// <param name="Z">Z co-ordinate of the centroid of the vessel profile</param>
        /// <param name="Axis0X">X co-ordinate of axis zero of this profiles frame</param>
        /// <param name="Axis0Y">Y co-ordinate of axis zero of this profiles frame</param>
        /// <param name="Axis0Z">Z co-ordinate of axis zero of this profiles frame</param>
        /// <param name="Axis1X">X co-ordinate of axis one of this profiles frame</param>
        /// <param name="Axis1Y">Y co-ordinate of axis one of this profiles frame</param>
        /// <param name="Axis1Z">Z co-ordinate of axis one of this profiles frame</param>
        /// <param name="Axis2X">X co-ordinate of axis two of this profiles frame</param>
        /// <param name="Axis2Y">Y co-ordinate of axis two of this profiles frame</param>
        /// <param name="Axis2Z">Z co-ordinate of axis two of this profiles frame</param>
        public void AddVesselProfilePosition(double X, double Y, double Z, double Axis0X, double Axis0Y, double Axis0Z, double Axis1X, double Axis1Y, double Axis1Z, double Axis2X, double Axis2Y, double Axis2Z)
        {
            // COPLocation receives the X, Y, Z values described as the centroid. The three axes
            // are stored as given, without normalisation or orthogonality checks.
            vesselProfiles.Add(new ProfilePosition { COPLocation = new BRANELORPos(X, Y, Z), Axis0 = new BRANELORPos(Axis0X, Axis0Y, Axis0Z), Axis1 = new BRANELORPos(Axis1X, Axis1Y, Axis1Z), Axis2 = new BRANELORPos(Axis2X, Axis2Y, Axis2Z) });
        }

        /// <summary>
        /// Adds a body profile position
        /// </summary>
        /// <param name="X">X co-ordinate of the centroid of the body profile</param>
        /// <param name="Y">Y co-ordinate of the centroid of the body profile</param>
        /// <param name="Z">Z co-ordinate of the centroid of the body profile</param>
        /// <param name="Axis0X">X co-ordinate of axis zero of this profiles frame</param>
        /// <param name="Axis0Y">Y co-ordinate of axis zero of this profiles frame</param>
        /// <param name="Axis0Z">Z co-ordinate of axis zero of this profiles frame</param>
        /// <param name="Axis1X">X co-ordinate of axis one of this profiles frame</param>
        /// <param name="Axis1Y">Y co-ordinate of axis one of this profiles frame</param>
        /// <param name="Axis1Z">Z co-ordinate of axis one of this profiles frame</param>
        /// <param name="Axis2X">X co-ordinate of axis two of this profiles frame</param>
        /// <param name="Axis2Y">Y co-ordinate of axis two of this profiles frame</param>
        /// <param name="Axis2Z">Z co-ordinate of axis two of this profiles frame</param>
        public void AddBodyProfilePosition(double X, double Y, double Z, double Axis0X, double Axis0Y, double Axis0Z, double Axis1X, double Axis1Y, double Axis1Z, double Axis2X, double Axis2Y, double Axis2Z)
        {
            bodyProfiles.Add(new ProfilePosition { COPLocation = new BRANELORPos(X, Y, Z), Axis0 = new BRANELORPos(Axis0X, Axis0Y, Axis0Z), Axis1 = new BRANELORPos(Axis1X, Axis1Y, Axis1Z), Axis2 = new BRANELORPos(Axis2X, Axis2Y, Axis2Z) });
        }

        /// <summary>
        /// Returns all the nodes positional updates as
        /// a two dimensional array of co-ordinates
        /// with each set of co-ordinates along the first dimension.
        /// </summary>
        /// <returns>An array of positional updates</returns>
        public float[,] GetNodalPositions()
        {
			// The array is laid out as [axis, node]. Row 0 holds X, row 1 holds Y and row 2 holds
			// Z. Values are narrowed from double to float, so precision is lost on large
			// coordinates.
			int NodeCount = this.Nodes.Count;
			float[,] Points = new float[3,NodeCount];
            int ind = 0;
            // The column index follows the order of the Nodes list. Column k therefore belongs to
            // the k-th node added, not to node number k.
            foreach (ModelPositionalUpdate.NodeInfo nodeitem in this.Nodes)
            {
                Points[0, ind] = (float)nodeitem.Location.X;
                Points[1, ind] = (float)nodeitem.Location.Y;
                Points[2, ind] = (float)nodeitem.Location.Z;
                ind++;
            }
            return Points;
        }

        /// <summary>
        /// Scales nodal displacements as a ratio with respect 
        /// to those relative positions supplied in the dataset.
        /// </summary>
        /// <param name="relative">Array of relative nodal positions</param>
        /// <param name="dispScaleX">displacement scale factor for the x-axis</param>
        /// <param name="dispScaleY">displacement scale factor for the y-axis</param>
        /// <param name="dispScaleZ">displacement scale factor for the z-axis</param>
        public void ScaleDisplacementsRelative(float[,] relative, double dispScaleX, double dispScaleY, double dispScaleZ)
        {
            int NodeCount = this.Nodes.Count;
            // Nothing changes when the reference array is null or its first dimension differs from
            // the node count. The same holds when every factor is exactly 1.0, which also avoids
            // setting DisplacementsScaled for a no-op.
            if (relative == null ||
                relative.GetLength(0) != NodeCount ||
                (dispScaleX == 1.0 && dispScaleY == 1.0 && dispScaleZ == 1.0))
                return;
            // Node i is matched to row i of the reference array by position, so both must be built
            // in the same node order.
            for (int i = 0; i < NodeCount; ++i)
            {
                // Each coordinate becomes reference plus scaled offset. For example, a reference
                // of 10, a position of 12 and a factor of 5 give 10 + 2 * 5 = 20. The node is
                // changed in place, so calling this twice scales twice.
                this.Nodes[i].Location.X = relative[i, 0] + (this.Nodes[i].Location.X - relative[i, 0]) * dispScaleX;
                this.Nodes[i].Location.Y = relative[i, 1] + (this.Nodes[i].Location.Y - relative[i, 1]) * dispScaleY;
                this.Nodes[i].Location.Z = relative[i, 2] + (this.Nodes[i].Location.Z - relative[i, 2]) * dispScaleZ;
            }
            // The flag is set after the loop and is never reset by this class.
            displacementsScaled = true;
        }
        #endregion
    }
}
