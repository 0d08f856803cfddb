/*
 * Reads a motions database file, one time slice at a time. DBMFile supplies the slice addressing,
 * time offsets and record stride that the base DBFile works with. ReadTimeSlice opens a reader,
 * seeks to a slice and hands the stream to TimeSlice.Read, which fills arrays sized from the base
 * class's counts in a fixed block order. A filled slice becomes a ModelPositionalUpdate, either
 * directly or rebased against the stored nodal coordinates or another slice. Slice times and
 * single motion values are read by seeking straight to one value, and every read opens and closes
 * its own BinaryReader.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.DynDispImage;

namespace BRANELOR.Cyrarex.RKSolver
{
    namespace Database
    {
        /// <summary>
        /// DBFile class for motions files
        /// </summary>
        public class DBMFile : DBFile
        {
            /// <summary>
            /// The constructor base works fine for this class
            /// </summary>
            /// <param name="FilePath">Path to .dbm file</param>
            public DBMFile(string FilePath) :
                base(FilePath)
            {
            }

            /// <summary>
            /// Indicates whether special database internal zero
            /// padding not needed for FC pad file or other
            /// </summary>
            public bool ModesDatabase
            {
                get
                {
                    // Only an author value of exactly 1 counts; any other value, zero included,
                    // gives false.
                    return (_numFileAuthor == 1);
                }
            }

            /// <summary>
            /// Returns multiple for record counts, indicates whether
            /// copies of certain record types will be replicated
            /// </summary>
            public int FrameCopies
            {
                get
                {
                    // A record-count multiplier that follows ModesDatabase: 3 when it holds, 1
                    // otherwise.
                    if (ModesDatabase)
                        return 3;
                    else
                        return 1;
                }
            }

            /// <summary>
            /// Read a single time slice from the motions database
            /// </summary>
            /// <param name="SliceNumber">zero based slice number</param>
            /// <returns>Null if problem, else the time slice</returns>
            private TimeSlice ReadTimeSlice(int SliceNumber)
            {
                // The reader is opened before the arguments are checked, so the rejection path
                // must close a reader that did open. Null comes from a failed open, an unread
                // header, or a slice number outside 0 to the slice count minus 1.
                BinaryReader ar = OpenDBBinaryReader();
                if (ar == null || !this._headerRead || SliceNumber >= this._numTimeSlicesDB || SliceNumber < 0)
                {
                    if (ar != null)
                        ar.Close();
                    return null;
                }

                // Each int output flag becomes a bool by comparison with 1, so a stored value of 2
                // counts as absent. Aux bodies are switched on by any positive aux body count.
                TimeSlice sl = new TimeSlice(_revision, _numNodes, _numAuxNodes, _numAuxElems,
                    _numGuidesStandard, _numGuidesZG, _numClashRegions, _numVessels,
                    _numDOFs, _numVesselProfiles, _numBodyProfiles,
                    (_motionOutFlag == 1), (_velocOutFlag == 1),
                    (_accelOutFlag == 1), (_auxElemColourFlag == 1),
                    (_numAuxBodies > 0), (_vesselDerivsFlag == 1));

                // Read expects the stream to sit on the slice's first record. GetTimesliceAddr
                // below adds the header, the optional run stats and all earlier slices.
                SeekToRecord(ar, GetTimesliceAddr(SliceNumber));
                bool ok = sl.Read(ar);
                // The reader is closed before the result is checked, so it is released on success
                // and on failure alike. A slice that fails part way is dropped, not returned half
                // filled.
                ar.Close();
                if (!ok) return null;
                return sl;
            }

            /// <summary>
            /// Class to read and represent database motion time slice
            /// </summary>
            public class TimeSlice : FixedRecordStorage
            {
                #region Class Constructor...

                /// <summary>
                /// Counts copied from the file header at construction; every loop in Read and
                /// CreateModelPositionalUpdate is bounded by them.
                /// </summary>
                int _numDbRevision;
                int _numDbNodes;
                int _numDBAuxNodes;
                int _numDBAuxElems;
                int _numGuidesStandard;
                int _numGuidesZGG;
                int _numClashingRegions;
                int _numVessels;
                int _numDOFs;
                int _numVesselProfs;
                int _numBodyProfs;
                bool _showMotions;
                bool _showVelocities;
                bool _showAccelerations;
                bool _showAuxColours;
                bool _auxBodiesFlag;
                bool _vesselDerivs;
                /// <summary>
                /// Indexed [node, dof]. Each stays null when its output flag is off or there are no
                /// nodes.
                /// </summary>
                float[,] _motions;
                float[,] _velocities;
                float[,] _accelerations;
                /// <summary>
                /// Standard guides carry three values and then six per guide; the ZGG guides below
                /// carry three and three.
                /// </summary>
                float[,] _guideDim1;
                float[,] _guideDim0;
                float[,] _guideZGGDim1;
                float[,] _guideZGGDim0;
                /// <summary>
                /// Contact segments and pressure bands hold ints, even though the segment is stored
                /// in the file as a real.
                /// </summary>
                int[] _nodalContactSeg;
                float[,] _nodalContactTang;
                int[] _nodalPressBands;
                float[,] _nodalPressures;
                float[] _clashingRegions;
                float[,] _auxNodeCoords;
                /// <summary>
                /// Five single values read together as one record after the aux node block.
                /// </summary>
                float _statsZG;
                float _statsVX;
                float _statsYZ;
                float _statsXZ;
                float _statsXY;
                /// <summary>
                /// Per vessel: three Dim1 values and three Dim0 values. The Dim0 values are treated
                /// as radians when converted to degrees.
                /// </summary>
                float[,] _vesselDim1;
                float[,] _vesselDim0;
                float[,] _vessCoordPrime1;
                float[,] _vessAnglePrime1;
                /// <summary>
                /// Indexed [vessel, row, column]; each 3 by 3 matrix is read row by row.
                /// </summary>
                float[,,] _vessHmatrixPrime1;
                float[,,] _vessHmatrixPrime2;
                int[] _auxElemColour;
                float[,] _vesselProfileDim1;
                float[,] _vesselProfileDim0;
                float[,] _bodyProfileDim1;
                float[,] _bodyProfileDim0;

                /// <summary>
                /// Constructor sets static properties
                /// </summary>
                public TimeSlice(int DbRevision, int NumDbNodes,
                    int NumDBAuxNodes, int NumDBAuxElems, int NumGuidesStandard,
                    int NumGuidesZGG, int NumClashingRegions, int NumVessels,
                    int NumDOFs, int NumVesselProfs, int NumBodyProfs,
                    bool MotionsInDb, bool VelocityInDb,
                    bool AccelerationInDb, bool AuxColoursInDb,
                    bool AuxBodyFlag, bool VesselDerivsInDb)
                    : base(32, 0)
                {
                    // The extents are reset for every slice, and Read passes each node's first
                    // three motion values to Update.
                    this.m_extents = new Extents3D(0, 0, 0, 0, 0, 0);
                    this._numDbRevision = DbRevision;
                    this._numDbNodes = NumDbNodes;
                    // With the flag off the aux node count is zeroed, so Read and
                    // CreateModelPositionalUpdate skip aux nodes entirely.
                    this._numDBAuxNodes = AuxBodyFlag ? NumDBAuxNodes : 0; /* Allow Aux Nodes IF Flag True */
                    this._numDBAuxElems = NumDBAuxElems;
                    this._numGuidesStandard = NumGuidesStandard;
                    this._numGuidesZGG = NumGuidesZGG;
                    this._numClashingRegions = NumClashingRegions;
                    this._numVessels = NumVessels;
                    this._numDOFs = NumDOFs;
                    this._numVesselProfs = NumVesselProfs;
                    this._numBodyProfs = NumBodyProfs;
                    this._showMotions = MotionsInDb;
                    this._showVelocities = VelocityInDb;
                    this._showAccelerations = AccelerationInDb;
                    this._showAuxColours = AuxColoursInDb;
                    this._vesselDerivs = VesselDerivsInDb;
                    this._auxBodiesFlag = AuxBodyFlag;

                    /* Now space for dynamic arrays that must be filled when timestep is read */
                    if (MotionsInDb && NumDbNodes > 0) this._motions = new float[NumDbNodes, NumDOFs];
                    // Arrays left null here are never indexed, because Read only touches an array
                    // under a condition that also allocated it.
                    if (VelocityInDb && NumDbNodes > 0) this._velocities = new float[NumDbNodes, NumDOFs];
                    if (AccelerationInDb && NumDbNodes > 0) this._accelerations = new float[NumDbNodes, NumDOFs];
                    if (NumGuidesStandard > 0)
                    {
                        this._guideDim1 = new float[NumGuidesStandard, 3];
                        // Dim0 has six columns for standard guides, against three for the ZGG
                        // guides at the next step.
                        this._guideDim0 = new float[NumGuidesStandard, 6];
                    }

                    if (NumGuidesZGG > 0)
                    {
                        this._guideZGGDim1 = new float[NumGuidesZGG, 3];
                        this._guideZGGDim0 = new float[NumGuidesZGG, 3];
                    }

                    if (NumDbNodes > 0)
                    {
                        this._nodalContactSeg = new int[NumDbNodes];
                        // Three tangent columns are kept even for old revisions; for those, Read
                        // fills two columns and zeroes the third.
                        this._nodalContactTang = new float[NumDbNodes, 3];
                        this._nodalPressBands = new int[NumDbNodes];
                        this._nodalPressures = new float[NumDbNodes, 3];
                    }

                    if (NumClashingRegions > 0)
                        this._clashingRegions = new float[NumClashingRegions];

                    if (NumDBAuxNodes > 0)
                        this._auxNodeCoords = new float[NumDBAuxNodes, NumDOFs];
                    
                    if (NumVessels > 0)
                    {
                        this._vesselDim1 = new float[NumVessels, 3];
                        this._vesselDim0 = new float[NumVessels, 3];
                    }

                    if (AuxColoursInDb && NumDBAuxElems > 0)
                        this._auxElemColour = new int[NumDBAuxElems];

                    if (NumVesselProfs > 0)
                    {
                        this._vesselProfileDim1 = new float[NumVesselProfs, 3];
                        // Each profile gets 3 plus 9 values, matching the twelve reads per profile
                        // in Read.
                        this._vesselProfileDim0 = new float[NumVesselProfs, 9];
                    }

                    if (NumBodyProfs > 0)
                    {
                        this._bodyProfileDim1 = new float[NumBodyProfs, 3];
                        this._bodyProfileDim0 = new float[NumBodyProfs, 9];
                    }
                    
                    // Derivative arrays need both vessels and the derivatives flag, the same
                    // condition Read tests before filling them.
                    if (NumVessels > 0 && VesselDerivsInDb)
                    {
                        this._vessCoordPrime1 = new float[NumVessels, 3];
                        this._vessAnglePrime1 = new float[NumVessels, 3];
                        this._vessHmatrixPrime1 = new float[NumVessels, 3, 3];
                        this._vessHmatrixPrime2 = new float[NumVessels, 3, 3];
                    }
                }

                #endregion

                #region Good stuff...

                BRANELOR.Cyrarex.Util.Extents3D m_extents;
                /// <summary>
                /// A clone is returned, so callers cannot alter the slice's own extents.
                /// </summary>
                public BRANELOR.Cyrarex.Util.Extents3D Extents { get { return m_extents.Clone(); } }

                /// <summary>
                /// Read in the contents of a motions file time slice
                /// </summary>
                /// <returns>Success or failure</returns>
                public bool Read(BinaryReader ar)
                {
                    // Blocks must be read in exactly the order the file stores them; the file has
                    // no per-block markers, so any change in order shifts every later value.
                    bool ret = false;

                    int j, k;

                    // Any exception, such as reaching the end of the stream, makes the result
                    // false. Arrays filled before the failure keep their partial data.
                    try
                    {
                        if (this._showMotions)
                        {
                            for (j = 0; j < _numDbNodes; j++)
                            {
                                for (k = 0; k < _numDOFs; k++)
                                    ReadDB(ar, out this._motions[j, k]);
                                // Only columns 0 to 2 of each node's motions feed the extents.
                                m_extents.Update(this._motions[j, 0], this._motions[j, 1], this._motions[j, 2]);
                            }
                            // Each block ends with a skip to the next record boundary, so the
                            // following block starts on a fresh record.
                            SeekToNextRecordStart(ar, true);
                        }

                        if (this._showVelocities)
                        {
                            for (j = 0; j < _numDbNodes; j++)
                                for (k = 0; k < _numDOFs; k++)
                                    ReadDB(ar, out this._velocities[j, k]);
                            SeekToNextRecordStart(ar, true);
                        }

                        if (this._showAccelerations)
                        {
                            for (j = 0; j < _numDbNodes; j++)
                                for (k = 0; k < _numDOFs; k++)
                                    ReadDB(ar, out this._accelerations[j, k]);
                            SeekToNextRecordStart(ar, true);
                        }

                        if (_numGuidesStandard > 0)
                        {
                            for (j = 0; j < _numGuidesStandard; j++)
                            {
                                for (k = 0; k < 3; k++) ReadDB(ar, out this._guideDim1[j, k]);
                                for (k = 0; k < 6; k++) ReadDB(ar, out this._guideDim0[j, k]);
                            }
                            SeekToNextRecordStart(ar, true);
                        }

                        if (_numGuidesZGG > 0)
                        {
                            for (j = 0; j < _numGuidesZGG; j++)
                            {
                                for (k = 0; k < 3; k++) ReadDB(ar, out this._guideZGGDim1[j, k]);
                                for (k = 0; k < 3; k++) ReadDB(ar, out this._guideZGGDim0[j, k]);
                            }
                            SeekToNextRecordStart(ar, true);
                        }

                        // Per node this is 8 values for revision 11 and later (segment, three
                        // tangents, band, three pressures) and 7 for older files.
                        // ByteOffsetTimeInTimeSlice relies on the same counts.
                        if (_numDbNodes > 0)
                        {
                            /* two real values changed to int for contact seg number and band - contype */
                            for (j = 0; j < _numDbNodes; j++)
                            {
                                // The segment is stored as a real and converted to int. The band
                                // is read straight into the int array by the other ReadDB
                                // overload.
                                ReadDBRealAsInt32(ar, out this._nodalContactSeg[j]);
                                if (this._numDbRevision >= 11)
                                {
                                    for (k = 0; k < 3; k++) ReadDB(ar, out this._nodalContactTang[j, k]);
                                }
                                else /* old style contact data */
                                {
                                    for (k = 0; k < 2; k++) ReadDB(ar, out this._nodalContactTang[j, k]);
                                    this._nodalContactTang[j, 2] = 0;
                                }
                                ReadDB(ar, out this._nodalPressBands[j]);
                                for (k = 0; k < 3; k++) ReadDB(ar, out this._nodalPressures[j, k]);
                            }
                            SeekToNextRecordStart(ar, true);
                        }

                        if (_numClashingRegions > 0)
                        {
                            for (j = 0; j < _numClashingRegions; j++)
                                ReadDB(ar, out this._clashingRegions[j]);
                            SeekToNextRecordStart(ar, true);
                        }

                        // The boundary skip runs whenever the aux body flag is set, even when
                        // there are no aux nodes.
                        if (_auxBodiesFlag)
                        {
                            if (_numDBAuxNodes > 0)
                            {
                                for (j = 0; j < _numDBAuxNodes; j++)
                                {
                                    for (k = 0; k < _numDOFs; k++) ReadDB(ar, out this._auxNodeCoords[j, k]);
                                }
                            }
                            SeekToNextRecordStart(ar, true);
                        }

                        /* zg stats, eg stats */
                        ReadDB(ar, out this._statsZG);
                        ReadDB(ar, out this._statsVX);
                        ReadDB(ar, out this._statsYZ);
                        ReadDB(ar, out this._statsXZ);
                        ReadDB(ar, out this._statsXY);
                        // This record is read for every slice. Its first value is where
                        // ByteOffsetTimeInTimeSlice lands, because that offset counts exactly the
                        // blocks that come before this record.
                        SeekToNextRecordStart(ar, true);

                        if (_numVessels > 0)
                        {
                            for (j = 0; j < _numVessels; j++)
                            {
                                for (k = 0; k < 3; k++) ReadDB(ar, out this._vesselDim1[j, k]);
                                for (k = 0; k < 3; k++) ReadDB(ar, out this._vesselDim0[j, k]);
                                // Unlike guides, each vessel is padded to its own record, so N
                                // vessels take at least N records.
                                SeekToNextRecordStart(ar, true);
                            }
                        }

                        if (_showAuxColours && _numDBAuxElems > 0)
                        {
                            for (j = 0; j < _numDBAuxElems; j++)
                            {
                                float csf;

                                ReadDB(ar, out csf);
                                // Colours are stored as floats and truncated by the cast: 3.7
                                // becomes 3 and -1.5 becomes -1.
                                this._auxElemColour[j] = (int)(csf);
                            }
                            SeekToNextRecordStart(ar, true);
                        }

                        if (_numVesselProfs > 0)
                        {
                            for (j = 0; j < _numVesselProfs; j++)
                            {
                                ReadDB(ar, out _vesselProfileDim1[j, 0]);
                                ReadDB(ar, out _vesselProfileDim1[j, 1]);
                                ReadDB(ar, out _vesselProfileDim1[j, 2]);
                                ReadDB(ar, out _vesselProfileDim0[j, 0]);
                                ReadDB(ar, out _vesselProfileDim0[j, 1]);
                                ReadDB(ar, out _vesselProfileDim0[j, 2]);
                                ReadDB(ar, out _vesselProfileDim0[j, 3]);
                                ReadDB(ar, out _vesselProfileDim0[j, 4]);
                                ReadDB(ar, out _vesselProfileDim0[j, 5]);
                                ReadDB(ar, out _vesselProfileDim0[j, 6]);
                                ReadDB(ar, out _vesselProfileDim0[j, 7]);
                                ReadDB(ar, out _vesselProfileDim0[j, 8]);
                                // Each profile, 3 plus 9 values, is padded to its own record.
                                SeekToNextRecordStart(ar, true);
                            }
                        }

                        if (_numBodyProfs > 0)
                        {
                            for (j = 0; j < _numBodyProfs; j++)
                            {
                                ReadDB(ar, out _bodyProfileDim1[j, 0]);
                                ReadDB(ar, out _bodyProfileDim1[j, 1]);
                                ReadDB(ar, out _bodyProfileDim1[j, 2]);
                                ReadDB(ar, out _bodyProfileDim0[j, 0]);
                                ReadDB(ar, out _bodyProfileDim0[j, 1]);
                                ReadDB(ar, out _bodyProfileDim0[j, 2]);
                                ReadDB(ar, out _bodyProfileDim0[j, 3]);
                                ReadDB(ar, out _bodyProfileDim0[j, 4]);
                                ReadDB(ar, out _bodyProfileDim0[j, 5]);
                                ReadDB(ar, out _bodyProfileDim0[j, 6]);
                                ReadDB(ar, out _bodyProfileDim0[j, 7]);
                                ReadDB(ar, out _bodyProfileDim0[j, 8]);
                                SeekToNextRecordStart(ar, true);
                            }
                        }

                        // The derivative block is last and is not followed by a boundary skip. Per
                        // vessel it holds 3 coordinate rates, 3 angle rates and two 3 by 3
                        // matrices, 24 values in all.
                        if (_vesselDerivs && _numVessels > 0)
                        {
                            for (j = 0; j < _numVessels; j++)
                            {
                                for (k = 0; k < 3; k++) ReadDB(ar, out _vessCoordPrime1[j, k]);
                                for (k = 0; k < 3; k++) ReadDB(ar, out _vessAnglePrime1[j, k]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 0, 0]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 0, 1]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 0, 2]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 1, 0]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 1, 1]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 1, 2]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 2, 0]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 2, 1]);
                                ReadDB(ar, out _vessHmatrixPrime1[j, 2, 2]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 0, 0]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 0, 1]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 0, 2]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 1, 0]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 1, 1]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 1, 2]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 2, 0]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 2, 1]);
                                ReadDB(ar, out _vessHmatrixPrime2[j, 2, 2]);
                            }
                        }
                        
                        // Reached only when every present block has been read without an
                        // exception.
                        ret = true;
                    }
                    catch
                    {
                        ret = false;
                    }

                    return ret;
                }

                /// <summary>
                /// Dump the Slice data to the trace log
                /// </summary>
                [System.Diagnostics.Conditional("DEBUG")]
                public void Dump()
                {
                    // The Conditional attribute means calls to Dump are compiled only in builds
                    // that define DEBUG.
                    int j;

                    if (this._showMotions)
                    {
                        for (j = 0; j < _numDbNodes; j++)
                        {
                        }
                    }

                    if (this._showVelocities)
                    {
                        for (j = 0; j < _numDbNodes; j++)
                        {
                        }
                    }

                    if (this._showAccelerations)
                    {
                        for (j = 0; j < _numDbNodes; j++)
                        {
                        }
                    }

                    for (j = 0; j < _numGuidesStandard; j++)
                    {
                    }

                    for (j = 0; j < _numGuidesZGG; j++)
                    {
                    }

                    for (j = 0; j < _numDbNodes; j++)
                    {
                    }

                    for (j = 0; j < _numClashingRegions; j++)
                    {
                    }

                    for (j = 0; j < _numDBAuxNodes; j++)
                    {
                    }

                    for (j = 0; j < _numVessels; j++)
                    {
                    }

                    if (_showAuxColours && _numDBAuxElems > 0)
                    {
                        for (j = 0; j < _numDBAuxElems; j++)
                        {
                        }
                    }

                    if (_vesselDerivs)
                    {
                        for (j = 0; j < _numVessels; j++)
                        {
                        }
                    }
                }

                internal ModelPositionalUpdate CreateModelPositionalUpdate(
                    int[,] _nodeNums, int[] _auxNodeNums, int[,] _auxElemNumbers,
                    int[] _auxElemPanel, float[] guideDim1, float[] guideDim0,
                    string[] _vesselNames)
                {
                    // decided args will be this complicated to allow calculation of updates for subset of model

                    int j;
                    // Only the ZG, YZ and XZ stats go into the update, together with a copy of the
                    // extents taken from the motions.
                    ModelPositionalUpdate result
                        = new ModelPositionalUpdate(
                            _statsZG, _statsYZ, _statsXZ, m_extents.Clone());

                    if (this._showMotions && this._numDbNodes > 0)
                    {
                        for (j = 0; j < _numDbNodes; j++)
                        {
                            // Model node numbers come from column 1 of the caller's node table,
                            // which needs at least one row per database node. Each node's contact
                            // segment travels with its position.
                            result.AddNodeInfo(_nodeNums[j, 1],
                                _motions[j, 0], _motions[j, 1], _motions[j, 2],
                                _nodalContactSeg[j]);
                        }
                    }
                    // Aux nodes are added only when motions are present as well; _numDBAuxNodes is
                    // already zero when the aux body flag is off.
                    if (this._showMotions && this._numDBAuxNodes > 0)
                    {
                        for (j = 0; j < _numDBAuxNodes; j++)
                        {
                            result.AddAuxNodeInfo(_auxNodeNums[j],
                                _auxNodeCoords[j, 0], _auxNodeCoords[j, 1], _auxNodeCoords[j, 2]);
                        }
                    }
                    for (j = 0; j < _numGuidesStandard; j++)
                    {
                        // Slice guide values are paired by index j with one entry each from the
                        // caller's guideDim1 and guideDim0 arrays.
                        result.AddFlatGuideInfo(j,
                            _guideDim1[j, 0], _guideDim1[j, 1], _guideDim1[j, 2],
                            _guideDim0[j, 0], _guideDim0[j, 1], _guideDim0[j, 2], _guideDim0[j, 3], _guideDim0[j, 4], _guideDim0[j, 5],
                            guideDim1[j], guideDim0[j]);
                    }
                    for (j = 0; j < _numVessels; j++)
                    {
                        // The stored vessel angles are converted from radians; for example, 1.5708
                        // becomes about 90 degrees.
                        double heading = AngleConversion.RadiansToDegrees(
                            _vesselDim0[j, 0]);
                        double inclination = AngleConversion.RadiansToDegrees(
                            _vesselDim0[j, 1]);
                        double roll = AngleConversion.RadiansToDegrees(
                            _vesselDim0[j, 2]);

                        result.AddVesselInfo(j, _vesselNames[j],
                            _vesselDim1[j, 0], _vesselDim1[j, 1], _vesselDim1[j, 2],
                            heading, inclination, roll);
                    }
                    if (this._showAuxColours)
                    {
                        for (j = 0; j < _numDBAuxElems; j++)
                        {
                            // Colours are added only for aux elements whose panel entry is 0,
                            // keyed by column 1 of the element number table.
                            if (_auxElemPanel[j] == 0)
                            {
                                result.AddAuxElemColour(
                                    _auxElemNumbers[j, 1], _auxElemColour[j]);
                            }
                        }
                    }
                    for (j = 0; j < _numVesselProfs; j++)
                    {
                        // All twelve stored values are passed in file order: three Dim1, then nine
                        // Dim0.
                        result.AddVesselProfilePosition(
                            _vesselProfileDim1[j, 0], _vesselProfileDim1[j, 1], _vesselProfileDim1[j, 2],
                            _vesselProfileDim0[j, 0], _vesselProfileDim0[j, 1], _vesselProfileDim0[j, 2],
                            _vesselProfileDim0[j, 3], _vesselProfileDim0[j, 4], _vesselProfileDim0[j, 5],
                            _vesselProfileDim0[j, 6], _vesselProfileDim0[j, 7], _vesselProfileDim0[j, 8]);
                    }
                    for (j = 0; j < _numBodyProfs; j++)
                    {
                        result.AddBodyProfilePosition(
                            _bodyProfileDim1[j, 0], _bodyProfileDim1[j, 1], _bodyProfileDim1[j, 2],
                            _bodyProfileDim0[j, 0], _bodyProfileDim0[j, 1], _bodyProfileDim0[j, 2],
                            _bodyProfileDim0[j, 3], _bodyProfileDim0[j, 4], _bodyProfileDim0[j, 5],
                            _bodyProfileDim0[j, 6], _bodyProfileDim0[j, 7], _bodyProfileDim0[j, 8]);
                    }
                    return result;
                }

                /// <summary>
                /// Return copy of the translational motions of all nodes,
                /// or null if no motions are present
                /// </summary>
                internal float[,] GetAllDisplacements()
                {
                    // Null means no motions are stored or there are no nodes.
                    if (!this._showMotions || _numDbNodes < 1) return null;

                    // Only DOF columns 0 to 2 are copied into a new array, so the caller can
                    // change it without touching the slice.
                    float[,] ret = new float[_numDbNodes, 3];
                    for (int j = 0; j < _numDbNodes; j++)
                    {
                        for (int k = 0; k < 3; k++)
                            ret[j, k] = _motions[j, k];
                    }
                    return ret;
                }

                #endregion
            }

            /// <summary>
            /// The database time slices do not have times or
            /// timestep numbers at the start. Also, they are
            /// preceded by a one record run stats record
            /// if the database is stored that way. Have
            /// to account for this.
            /// </summary>
            protected override long GetTimesliceAddr(long SliceNumber)
            {
                // The file's data follows the header, then the optional run stats, then the
                // slices. With 10 header records, the stats flag at 1, 2 stats records and 76
                // records per slice, slice 3 gives 10 + 2 + 228 + 1 = 241. The stats flag
                // multiplies in, so a value of 0 drops the stats records.
                return _recordsForHeader + _runTimeStatsFlag * _rtsStatsLengthDBM
                    + SliceNumber * this._recordsForSliceDBM + 1;
            }

            /// <summary>
            /// This override called only by UpdateTime() function
            /// prior to seeking to start of time value in timestep.
            /// Have to figure out how much room is taken up by
            /// the data that are present, to the start of the time
            /// value at the end of the timestep, and then seek
            /// to there to read the next available time value.
            /// </summary>
            protected override long ByteOffsetTimeInTimeSlice()
            {
                long ret;
                // Each block uses count / 8 + 1 records, treating a record as eight values. With
                // 100 nodes, 6 DOFs and both motions and velocities stored, this gives 2 * (600 /
                // 8 + 1) = 2 * 76 = 152 records.
                ret = (_motionOutFlag + _velocOutFlag + _accelOutFlag) * (_numNodes * _numDOFs / 8 + 1);
                if (_numGuidesStandard > 0)
                    ret += _numGuidesStandard * (3 + 6) / 8 + 1;
                if (_numGuidesZG > 0)
                    ret += _numGuidesZG * (3 + 3) / 8 + 1;
                // The per-node contact value counts, 8 for revision 11 and later and 7 before,
                // match the branch in TimeSlice.Read.
                if (_revision >= 11)
                    ret += _numNodes * (1 + 3 + 1 + 3) / 8 + 1;
                else
                    ret += _numNodes * (1 + 2 + 1 + 3) / 8 + 1;
                if (_numClashRegions > 0)
                    ret += _numClashRegions / 8 + 1;
                if (_numAuxBodies > 0)
                    ret += _numAuxNodes * _numDOFs / 8 + 1;
                // The total counts the blocks before the stats record, converted from records to
                // bytes.
                return RecordOffsetToByteOffset(ret);
            }

            /// <summary>
            /// Return number of records from the start of one time
            /// slice to the start of the next
            /// </summary>
            protected override int RecordsPerTimeSlice()
            {
                // The same stride that GetTimeSliceTimes converts to bytes to step from one slice
                // to the next.
                return this._recordsForSliceDBM;
            }

            /// <summary>
            /// return info about time span covered in the modes solution
            /// </summary>
            /// <returns>true if information was able to be read</returns>
            public bool GetFirstLastMaxTimes(out float Start, out float Finish, out float MaxSolution)
            {
                Start = 0.0F;
                Finish = 0.0F;
                MaxSolution = 0.0F;
                // The outputs are zeroed before this check, so a false result still leaves defined
                // values.
                if (!this._headerRead) return false;

                bool rv = false;

                try
                {
                    // start and finish are not as accurate as solution update times
                    // since they are calculated by truncating 24 bit floating point rep
                    // of time and are meant only as indication of when simulation started
                    // and printing therefore of motions stopped. The maximum solution
                    // time is what really is needed when updating the database.

                    List<float> TimeSliceTimes = GetTimeSliceTimes();

                    Start = this._timeStart;
                    Finish = this._timeFinish;

                    // MaxSolution is the time of the last readable slice. Start and Finish are set
                    // even when the list is empty, but the result is then false.
                    if (TimeSliceTimes.Count > 0)
                    {
                        MaxSolution = TimeSliceTimes.Last();
                        rv = true;
                    }
                }
                catch
                {
                }

                return rv;
            }

            /// <summary>
            /// Return list of times for all time slices in database
            /// </summary>
            public List<float> GetTimeSliceTimes()
            {
                // The slice count is refreshed first, so the loop covers every slice the file
                // holds now.
                UpdateNumberOfTimeSlices();
                List<float> ret = new List<float>();
                long byteoffslice = ByteOffsetTimeInTimeSlice();
                long bytesperslice = RecordOffsetToByteOffset(this._recordsForSliceDBM);
                // GetTimesliceAddr adds one, and that one is removed here before the conversion.
                // Address 241 becomes an offset of 240 records.
                long byteofffirstslice = RecordOffsetToByteOffset(GetTimesliceAddr(0) - 1);
                BinaryReader ar = null;
                try
                {
                    // If the open yields null, the first seek throws and is caught, leaving an
                    // empty list. A failure mid-loop returns the times read so far.
                    ar = OpenDBBinaryReader();
                    for (int i = 0; i < this._numTimeSlicesDB; ++i)
                    {
                        // Each time value sits at the same byte offset inside every slice, so
                        // slice i is reached by adding i slice strides.
                        ar.BaseStream.Seek(byteofffirstslice + byteoffslice + bytesperslice * i, SeekOrigin.Begin);
                        float t;
                        ReadDB(ar, out t);
                        ret.Add(t);
                    }
                }
                catch
                {
                }
                finally
                {
                    if (ar != null)
                        ar.Close();
                }
                return ret;
            }

            /// <summary>
            /// Return contents of database motions file time
            /// slice new motions information for model import process
            /// </summary>
            public ModelPositionalUpdate GetPositionalUpdate(int TimeSliceNumber)
            {
                // The slice number is zero based here, unlike GetMotionValue. Null is returned
                // whenever the slice cannot be read.
                TimeSlice sl = ReadTimeSlice(TimeSliceNumber);
                if (sl == null) return null;
                return sl.CreateModelPositionalUpdate(
                    _nodeNums, _auxNodeNums, _auxElemNumbers, _auxElemPanel,
                    _guideDim1, _guideDim0, _vesselNames);
            }

            /// <summary>
            /// Return contents of database positional update adjusted to
            /// start at original coordinates at time slice zero.
            /// </summary>
            public ModelPositionalUpdate GetRelativePositionalUpdate(int tsn0,
                double scaleX, double scaleY, double scaleZ)
            {
                TimeSlice sl0 = ReadTimeSlice(tsn0);
                if (sl0 == null) return null;

                float[,] BaseCoords = new float[_numNodes, 3];
                for (int j = 0; j < _numNodes; ++j)
                {
                    for (int k = 0; k < 3; ++k)
                    {
                        // Stored nodal coordinates are indexed [axis, node] and are transposed to
                        // [node, axis] for ScaleDisplacementsRelative.
                        BaseCoords[j, k] = _nodalCoords[k, j];
                    }
                }

                ModelPositionalUpdate result =
                    sl0.CreateModelPositionalUpdate(
                        _nodeNums, _auxNodeNums, _auxElemNumbers, _auxElemPanel,
                        _guideDim1, _guideDim0, _vesselNames);
                // The update built from slice tsn0 is handed the original coordinates and the
                // three scale factors.
                result.ScaleDisplacementsRelative(BaseCoords, scaleX, scaleY, scaleZ);
                return result;
            }

            /// <summary>
            /// Return incremental displacement between two time slices.
            /// </summary>
            public ModelPositionalUpdate GetRelativePositionalUpdate(int tsn0, int tsn1,
                double scaleX, double scaleY, double scaleZ)
            {
                TimeSlice sl0 = ReadTimeSlice(tsn0);
                TimeSlice sl1 = ReadTimeSlice(tsn1);
                if (sl0 == null || sl1 == null) return null;
                // The base positions come from slice tsn1's motions, while the update itself is
                // built from tsn0. Null is returned if tsn1 has no motions.
                float[,] BaseCoords = sl1.GetAllDisplacements();
                if (BaseCoords == null) return null;
                ModelPositionalUpdate result =
                    sl0.CreateModelPositionalUpdate(
                        _nodeNums, _auxNodeNums, _auxElemNumbers, _auxElemPanel,
                        _guideDim1, _guideDim0, _vesselNames);
                result.ScaleDisplacementsRelative(BaseCoords, scaleX, scaleY, scaleZ);
                return result;
            }

            /// <summary>
            /// Read a single motion dof
            /// </summary>
            /// <param name="slice">one based slice number</param>
            /// <param name="param">0 = X, 1 = V, 2 = A</param>
            /// <param name="node">Cyrarex node number</param>
            /// <param name="dof">degree of freedom, 1 - 6</param>
            /// <returns>Null if problem, else motion value</returns>
            public float? GetMotionValue(int slice, int param, int node, int dof)
            {
                // Every branch below assigns either the value or a negative marker, so callers get
                // a number on each of these failures.
                float? ret = null;
                long fileloc;
                bool[] showflags = new bool[] {
                    (this._motionOutFlag == 1),
                    (this._velocOutFlag == 1),
                    (this._accelOutFlag == 1) };
                // Byte length of one motion-type block for all nodes at six values per node. With
                // 100 nodes this is 600 / 8 + 1 = 76 records, times the record length.
                int reclenmotion = (_numNodes * 6 / 8 + 1) * RecordLenInBytes;

                // The param must be 0, 1 or 2 and that output must be present in the file.
                // Otherwise the same marker as a bad slice is returned.
                if ((param >= 0 && param < 3) && showflags[param])
                {
                    if (slice >= 1 && slice <= this._numTimeSlicesDB)
                    {
                        if (node >= 1 && node <= _numNodes)
                        {
                            if (dof >= 1 && dof <= 6)
                            {
                                // Byte start of the one-based slice, built from header, optional
                                // run stats and earlier slices.
                                fileloc = (_recordsForHeader
                                    + _runTimeStatsFlag * _rtsStatsLengthDBM
                                    + this._recordsForSliceDBM * (slice - 1)
                                    ) * RecordLenInBytes;

                                // Velocities follow the motion block only when motions are stored;
                                // accelerations skip whichever of the two earlier blocks are
                                // present.
                                if (param == 1 && showflags[0])
                                    fileloc += reclenmotion;
                                if (param == 2)
                                {
                                    if (showflags[0])
                                        fileloc += reclenmotion;
                                    if (showflags[1])
                                        fileloc += reclenmotion;
                                }
                                // Node 3, dof 2 is ((3 - 1) * 6 + 2 - 1) = 13 values into the
                                // block, times BytesPerValue.
                                fileloc += ((node - 1) * 6 + dof - 1) * BytesPerValue;
                                using (BinaryReader ar = this.OpenDBBinaryReader())
                                {
                                    try
                                    {
                                        ar.BaseStream.Seek(
                                            fileloc,
                                            System.IO.SeekOrigin.Begin);
                                        // BinaryReader reads the four-byte float in little-endian
                                        // order.
                                        ret = ar.ReadSingle();
                                    }
                                    catch
                                    {
                                        // A failed seek or read, including a null reader, gives a
                                        // third marker distinct from the argument-check markers.
                                        ret = -9999997.0F;
                                    }
                                    ar.Close();
                                }
                            }
                            else
                            {
                                // A bad dof and a bad node share this marker.
                                ret = -9999998.0F;
                            }
                        }
                        else
                        {
                            ret = -9999998.0F;
                        }
                    }
                    else
                    {
                        // A slice outside 1 to the slice count shares this marker with a missing
                        // or unavailable param.
                        ret = -9999999.0F;
                    }
                }
                else
                {
                    ret = -9999999.0F;
                }
                return ret;
            }
        }
    }
}
