/*
 * Reads per-item results (element forces, curvatures, pressures and other per-node or per-element
 * values) from a fixed-record binary database and derives stresses, resultants and curvature
 * measures from them. The constructor builds three parallel 24-entry tables: items per parameter,
 * values per item, and whether the parameter is present. From these it computes where each
 * parameter starts within a time slice. GetForceValue turns a slice, parameter, item and value
 * index into a byte position and reads one float. The element-level GetForceValues overloads share
 * one open reader across a pass over all elements. The derived Impl methods combine explicit reads
 * with section properties through StandardForceCalculator, and the nested TimeSlice reads a whole
 * slice sequentially.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;

namespace BRANELOR.Cyrarex.RKSolver.Database
{
    /// <summary>
    /// Depends on header values held by the base class, such as item counts, output flags, record
    /// sizes and per-element section properties. The constructor reads these right after
    /// base(FilePath) returns, so the tables reflect them as they stand at that point.
    /// </summary>
    public class DBFFile : DBFile
    {
        // Arrays to store the number of items per parameter, whether the parameter is actually output by the
        // current analysis and the record offset of each parameter within a time slice. These are initialised in the constructor.
        private bool[] _dbParamInFile;
        /// <summary>
        /// These hold item counts such as nodes or elements, not values; how many values each item
        /// carries is in _valuesPerParameter at the same index.
        /// </summary>
        private int[] _dataValuesPerParam;
        /// <summary>
        /// Offsets are counted in records from the start of a time slice. GetForceValue adds one of
        /// them to the slice's base record to reach a parameter's first item.
        /// </summary>
        private int[] _outputRecordNumberOffset;

        // Number of parameters in a time slice.
        private int _maxParameter;

        // Number of values per item for each parameter.
        private int[] _valuesPerParameter = new int[] { 6, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 2, 3, 6, 3, 3, 3, 3, 3, 3, 1 };

        // Constructor. Initialises the _dataValuesPerParam and _dbParamInFile arrays
        // from the header fields. Checks array lengths match, throws if not.
        public DBFFile(string FilePath) : base(FilePath)
        {
            // OK, filling in the data structures hard-wired to this file type.
            _maxParameter = _valuesPerParameter.Count();
            // Entry order must match _valuesPerParameter: boundary nodes first, then element-based
            // entries, four counts from other header fields, more element entries and finally
            // damper elements. A parameter whose count is zero takes no records.
            _dataValuesPerParam = new int[] { _numBoundaryNodes,
                _numElements, _numElements, _numElements, _numElements,	_numElements, _numElements, _numElements,
                _numElements, _numElements, _numElements, _numGuidesStandard,_numGuidesZG,_numPIPConns,
                _numClashRegions,_numElements,_numElements,_numElements,_numElements,_numElements,_numElements,_numElements,_numElements,_numDamperElements};

            // A parameter counts as present only when its flag equals exactly 1. Several entries
            // share a flag: _reactOutFlag drives entries 0 and 11 to 14, _plasticGenStrainFlag
            // drives entries 17 to 20, and _plasticEqvStrainFlag drives entries 21 and 22.
            _dbParamInFile = new bool[] { _reactOutFlag == 1, _axialForceOutFlag == 1,  _locShearYOutFlag == 1,  _locShearZOutFlag == 1, 
                _torqueOutFlag == 1, _locYBendOutFlag == 1,  _locZBendOutFlag == 1, _effTensionOutFlag == 1, _locYCurvOutFlag == 1, 
                _locZCurvOutFlag == 1, _locAxialStrainOutFlag == 1, _reactOutFlag == 1, _reactOutFlag == 1,  _reactOutFlag == 1, _reactOutFlag == 1, 
                _tempOutFlag == 1, _pressureOutFlag == 1, _plasticGenStrainFlag == 1, _plasticGenStrainFlag == 1, _plasticGenStrainFlag == 1, _plasticGenStrainFlag == 1,
                _plasticEqvStrainFlag == 1, _plasticEqvStrainFlag == 1, _damperPowerFlag == 1 };
                
            // As written all three tables have 24 entries, so this passes. It throws if one table
            // changes length without the others, because the offset loop below and TimeSlice both
            // index the three tables with the same positions.
            if (_dataValuesPerParam.Count() != _maxParameter ||
                _dbParamInFile.Count() != _maxParameter)
                throw new InvalidOperationException();

            // The offset into each output record at which each item can be found depends on the data in the preceding items.
            _outputRecordNumberOffset = new int[_maxParameter];
            _outputRecordNumberOffset[0] = 0;
            int CumulativeOffset = 0;
            // offset[i] is the running sum of the records taken by parameters 0 to i-1. For
            // example, 5 boundary nodes at 6 values each hold 30 values, which take 30/8+1 = 4
            // records, so offset[1] is 4. The integer division plus one adds a record even for an
            // exact multiple: 16 values give 16/8+1 = 3 records. Absent or empty parameters add 0.
            for (int i = 1; i < _maxParameter; i++)
            {
                // Find the number of records this item takes.
                int NumRecs = 0;
                // It is output and present in the DB.
                if (_dbParamInFile[i - 1] && _dataValuesPerParam[i - 1] > 0)
                {
                    // Values for the item / values per record, plus one record
                    NumRecs = (_dataValuesPerParam[i - 1] * _valuesPerParameter[i - 1]) / 8 + 1;
                }
                // The parameter at the LongitudinalStress position is given eight times its
                // computed record count. When that parameter is absent, the count stays 0 because
                // 0*8 is 0.
                if ((int)ForceParameter.LongitudinalStress == i - 1)
                    NumRecs *= 8;
                CumulativeOffset += NumRecs;
                // The last parameter's own size is never added, since only the starting record of
                // each parameter is needed.
                _outputRecordNumberOffset[i] = CumulativeOffset;
            }
        }

        // Open the .dbf file. Seek on the address. Try and read the timeslice.
        // Return it, or null if we got trouble.
        private TimeSlice ReadTimeSlice(int Index)
        {
            // Read stays false unless TimeSlice.Read completes, so a failed guard or a failed read
            // both end in a null return. The guard rejects a null reader, an unread header or a
            // negative index; Index is zero-based, as GetTimesliceAddr expects.
            bool Read = false;
            TimeSlice TimeSliceRef = null;

            // Open the .dbf file
            using (BinaryReader BinFile = OpenDBBinaryReader())
            {
                // Are we good?
                if (null != BinFile && _headerRead &&
                    Index >= 0 && Index <= _numTimeSlicesDB)
                {
                    // Yep.
                    TimeSliceRef = new TimeSlice(_dataValuesPerParam, _valuesPerParameter, _dbParamInFile);

                    // Skip to the record we want
                    BinFile.BaseStream.Seek(GetTimesliceAddr(Index), SeekOrigin.Begin);

                    // Read it. _TimeSlice is now valid, provided read is TRUE.
                    Read = TimeSliceRef.Read(BinFile);

                    // Close the file.
                    BinFile.Close();
                }
            }

            // Tidy up
            if (!Read)
                TimeSliceRef = null;

            return TimeSliceRef;
        }

        /// <summary>
        /// Sums the header records, then the run-time statistics block scaled by _runTimeStatsFlag
        /// (a flag of 0 drops it), then SliceNumber whole slices, plus one. SliceNumber is
        /// zero-based here. For example, a 10-record header, no statistics and 50 records per slice
        /// give 10+0+100+1 = 111 for slice 2.
        /// </summary>
        protected override long GetTimesliceAddr(long SliceNumber)
        {
            return _recordsForHeader +
                    _runTimeStatsFlag * _rtsStatsLengthDBF +
                    SliceNumber * _recordsForSliceDBF + 1;
        }
        
        // Skip to the point in front of the start of the final item in a time slice.
        protected override long ByteOffsetTimeInTimeSlice()
        {
            // Records within a slice are numbered from zero, so _recordsForSliceDBF-1 is the last
            // one; RecordOffsetToByteOffset converts it to bytes.
            return RecordOffsetToByteOffset(_recordsForSliceDBF-1);
        }

        /// <summary>
        /// Exposes the same per-slice record count that GetTimesliceAddr and GetForceValue step by.
        /// </summary>
        protected override int RecordsPerTimeSlice()
        {
            return _recordsForSliceDBF;
        }

        // Returns an indication of whether an explicit or derived ordinate is valid.
        public bool ValuesAvailable(DBExplicitElementForce forceTerm)
        {
            // Both pressure terms are stored in the single Pressure parameter, so either one is
            // available exactly when that parameter is present. Every other term is mapped through
            // toForceParameter. The initial AxialForce value is overwritten on both branches.
            ForceParameter param = ForceParameter.AxialForce;
            if (forceTerm == DBExplicitElementForce.internalPressure || forceTerm == DBExplicitElementForce.externalPressure)
                param = ForceParameter.Pressure;
            else
                param = toForceParameter(forceTerm);
            // The enum value is used directly as the index into the constructor's presence table.
            return _dbParamInFile[(int)param];
        }

        /// <summary>
        /// Reports whether every stored input a derived term needs is present, mirroring what the
        /// matching Impl method reads. Any term not listed in the switch reports false.
        /// </summary>
        public bool ValuesAvailable(DBDerivedElementForce forceTerm)
        {
            bool AllAvailable = false;

            switch (forceTerm)
            {
                case DBDerivedElementForce.resultantShearForce:
                    AllAvailable = ValuesAvailable(DBExplicitElementForce.yShearForce) &&
                                     ValuesAvailable(DBExplicitElementForce.zShearForce);
                    break;
                case DBDerivedElementForce.resultantBendingMoment:
                    AllAvailable = ValuesAvailable(DBExplicitElementForce.yBendingMoment) &&
                                     ValuesAvailable(DBExplicitElementForce.zBendingMoment);
                    break;
                case DBDerivedElementForce.axialStress:
                    AllAvailable = ValuesAvailable(DBExplicitElementForce.axialForce);
                    break;
                case DBDerivedElementForce.bendingStress:
                    // Moments are required only if the model has linear elements, and curvatures
                    // only if it has non-linear ones, which matches GetBendingStressImpl's
                    // per-element choice. With neither kind of element both conditions hold, so
                    // the result is true.
                    AllAvailable = (!_elementsLinearE || (ValuesAvailable(DBExplicitElementForce.yBendingMoment) &&
                                                        ValuesAvailable(DBExplicitElementForce.zBendingMoment))) &&
                                   (!_elementsNonLinearE || (ValuesAvailable(DBExplicitElementForce.yCurvature) &&
                                                        ValuesAvailable(DBExplicitElementForce.zCurvature)));
                    break;
                case DBDerivedElementForce.maxVonMisesStress:
                    // Recurses into the bendingStress case, so the same linear and non-linear rule
                    // applies here.
                    AllAvailable = ValuesAvailable(DBExplicitElementForce.effectiveTension) &&
                                     ValuesAvailable(DBDerivedElementForce.bendingStress);
                    break;
                case DBDerivedElementForce.maxVMStressAPI2RD:
                    AllAvailable = ValuesAvailable(DBExplicitElementForce.effectiveTension) && 
                        ValuesAvailable(DBDerivedElementForce.resultantBendingMoment);
                    break;
                case DBDerivedElementForce.hoopStress:
                    // Hoop stress needs no stored parameter. External pressure is computed from
                    // elevations, and GetInternalPressure falls back to GetBasicInternalPressure
                    // when the file lacks pressure.
                    AllAvailable = true;
                    break;
                case DBDerivedElementForce.resultantCurvature:
                // All three terms are derived from the two local curvature components alone.
                case DBDerivedElementForce.bendingRadius:
                case DBDerivedElementForce.bendingStrain:
                    AllAvailable = (ValuesAvailable(DBExplicitElementForce.yCurvature) &&
                                    ValuesAvailable(DBExplicitElementForce.zCurvature));
                    break;
            }
            return AllAvailable;
        }

        // Generic way to return the value of a single item for a given slice, item and degree of freedom.
        // Returns null if no value is available.
        public float? GetForceValue(int slice, ForceParameter param, int item, int dof)
        {
            // Opens a fresh reader for each call. The element loops below instead share one reader
            // through the private overload.
            float? Value = null;
            using (BinaryReader BinFile = OpenDBBinaryReader())
            {
                Value = GetForceValue(BinFile, slice, param, item, dof);
                if (BinFile != null)
                    BinFile.Close();
            }

            return Value;
        }
        /// <summary>
        /// All indices are 1-based: slice runs from 1 to _numTimeSlicesDB, item from 1 to the
        /// parameter's item count, and dof from 1 to its values per item. An out-of-range argument,
        /// an absent parameter or a null reader returns null without reading.
        /// </summary>
        private float? GetForceValue(BinaryReader BinFile, int slice, ForceParameter param, int item, int dof)
        {
            float? Value = null;
            if (BinFile == null)
                return null;

            try
            {
                // Get the value 
                if (param >= 0 && (int)param < _maxParameter &&
                    _dbParamInFile[(int)param] &&
                    slice >= 1 && slice <= _numTimeSlicesDB &&
                    item >= 1 && item <= _dataValuesPerParam[(int)param] &&
                    dof >= 1 && dof <= _valuesPerParameter[(int)param])
                {
                    // The record index is the header, the statistics block, slice-1 whole slices
                    // and the parameter offset; it is then converted to bytes and moved on by
                    // (item-1)*valuesPerItem+(dof-1) values. For example, slice 2, parameter
                    // offset 4, item 3 and dof 2 with 3 values per item land (2*3+1) = 7 values
                    // past record header+stats+one slice+4.
                    long Offset = (_recordsForHeader + _runTimeStatsFlag * _rtsStatsLengthDBF +
                        _recordsForSliceDBF * (slice-1) +
                        _outputRecordNumberOffset[(int)param]) * RecordLenInBytes +
                        ((item-1) * _valuesPerParameter[(int)param] + dof-1) * BytesPerValue;
                    BinFile.BaseStream.Seek(Offset, SeekOrigin.Begin);
                    // An exception while seeking or reading, such as reading past the end of the
                    // stream, is swallowed by the catch below and leaves Value null.
                    Value = BinFile.ReadSingle();
                }
            }
            catch { }

            return Value;
        }

        // Returns the values at both ends of every element, or null if any value is missing.
        public float[,] GetForceValues(DBExplicitElementForce forceTerm, int frameNo, float[,] nodalPositions)
        {
            // No header or no elements gives null rather than an empty array.
            if (!_headerRead || _numElements < 1)
                return null;
            float[,] forceValues = new float[_numElements, 2];

            using(BinaryReader BinFile = OpenDBBinaryReader())
            {
                for (int i = 0; i < _numElements; i++)
                {
                    // Element indices start at 0 here; the private overload converts them to
                    // 1-based item and slice numbers.
                    Tuple<float, float> vals = GetForceValues(BinFile, i, forceTerm, frameNo, nodalPositions);

                    if (vals == null)
                    {
                        // One missing element discards the whole result. Returning from inside
                        // using still disposes the reader.
                        return null;
                    }
                    forceValues[i, 0] = vals.Item1;
                    forceValues[i, 1] = vals.Item2;
                }
                BinFile.Close();
            }

            return forceValues;
        }

        /// <summary>
        /// Same all-or-nothing loop as the explicit overload, but each element is dispatched to the
        /// derived calculations.
        /// </summary>
        public float[,] GetForceValues(DBDerivedElementForce forceTerm, int frameNo, float[,] nodalPositions)
        {
            if (!_headerRead || _numElements < 1)
                return null;
            float[,] forceValues = new float[_numElements, 2];

            using (BinaryReader BinFile = OpenDBBinaryReader())
            {
                for (int i = 0; i < _numElements; i++)
                {
                    Tuple<float, float> vals = GetForceValues(BinFile, i, forceTerm, frameNo, nodalPositions);

                    if (vals == null)
                    {
                        return null;
                    }
                    forceValues[i, 0] = vals.Item1;
                    forceValues[i, 1] = vals.Item2;
                }
                BinFile.Close();
            }

            return forceValues;
        }

        // Returns a tuple of values at node I and node J of the given element for the given timeslice. Returns null
        // if any error occurred.
        // BinFile should be already open.
        private Tuple<float, float> GetForceValues(BinaryReader BinFile, int elemIndex, DBExplicitElementForce forceTerm, int frameNo, float[,] nodalPositions)
        {
            // Axial force for elements with user-defined stress properties is derived from other values
            bool UserDefinedAxialProps = (_userStressPropsFlag[elemIndex] != 0);
            
            // Converts elements to items and frames to slices, both 1-based as GetForceValue
            // checks. For example, element index 0 at frame 0 reads item 1 of slice 1.
            int paramNum = elemIndex+1;
            int frameNum = frameNo+1;

            float? forceI = null, forceJ = null;

            // Process user-defined stress/force values for this element
            if (forceTerm == DBExplicitElementForce.axialForce && UserDefinedAxialProps)
            {
                // A user-defined axial force is rebuilt from tension and pressures, which needs
                // end elevations, so without node positions the value is unavailable.
                if (nodalPositions == null)
                    return null;

                // GetAxialForceImpl reads effectiveTension and internalPressure, never axialForce,
                // so this branch does not recurse.
                GetAxialForceImpl(BinFile, frameNo, elemIndex, nodalPositions, out forceI, out forceJ);
            }
            // Internal pressure
            else if (forceTerm == DBExplicitElementForce.internalPressure)
            {
                // Pressure items carry more values than the other element parameters. Internal
                // pressure at the two ends comes from values 1 and 5, and external pressure from
                // values 2 and 6.
                forceI = GetForceValue(BinFile, frameNum, ForceParameter.Pressure, paramNum, 1);
                forceJ = GetForceValue(BinFile, frameNum, ForceParameter.Pressure, paramNum, 5);
            }
            // same with external pressure
            else if (forceTerm == DBExplicitElementForce.externalPressure)
            {
                forceI = GetForceValue(BinFile, frameNum, ForceParameter.Pressure, paramNum, 2);
                forceJ = GetForceValue(BinFile, frameNum, ForceParameter.Pressure, paramNum, 6);
            }
            else
            {
                ForceParameter param = toForceParameter(forceTerm);
                forceI = GetForceValue(BinFile, frameNum, param, paramNum, 1);
                forceJ = GetForceValue(BinFile, frameNum, param, paramNum, 3);
            }

            // If either end is missing the pair is null, so callers only ever receive complete
            // pairs.
            if (forceI == null || forceJ == null)
                return null;

            return new Tuple<float, float>((float)forceI, (float)forceJ);
        }
        
        // Returns a tuple of values at node I and node J of the given element for the given timeslice
        public Tuple<float, float> GetForceValues(BinaryReader ar, int elemIndex, DBDerivedElementForce forceTerm, int frameNo, float[,] nodalPositions)
        {
            // Both outputs stay null for an unlisted term, or when a term that needs
            // nodalPositions gets null. The check below then returns null.
            float? forceI = null, forceJ = null;

            switch (forceTerm)
            {
                case DBDerivedElementForce.resultantShearForce:
                    GetResultantShearImpl(ar, frameNo, elemIndex, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.resultantBendingMoment:
                    GetResultantBendingImpl(ar, frameNo, elemIndex, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.axialStress:
                    // The stress terms that need end elevations are skipped when nodalPositions is
                    // null.
                    if (nodalPositions != null)
                        GetAxialStressImpl(ar, frameNo, elemIndex, nodalPositions, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.bendingStress:
                    GetBendingStressImpl(ar, frameNo, elemIndex, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.maxVonMisesStress:
                    if (nodalPositions != null)
                        GetMaxVonMisesImpl(ar, frameNo, elemIndex, nodalPositions, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.maxVMStressAPI2RD:
                    if (nodalPositions != null)
                        GetMaxVMStressAPI2RDImpl(ar, frameNo, elemIndex, nodalPositions, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.hoopStress:
                    if (nodalPositions != null)
                        GetHoopStressImpl(ar, frameNo, elemIndex, nodalPositions, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.resultantCurvature:
                    GetResultantCurvatureImpl(ar, frameNo, elemIndex, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.bendingRadius:
                    GetBendingRadiusImpl(ar, frameNo, elemIndex, out forceI, out forceJ);
                    break;
                case DBDerivedElementForce.bendingStrain:
                    GetBendingStrainImpl(ar, frameNo, elemIndex, out forceI, out forceJ);
                    break;
            }

            if (forceI == null || forceJ == null)
                return null;

            return new Tuple<float, float>((float)forceI, (float)forceJ);
        }
        
        /// <summary>
        /// Combines local Y and Z shear at each end through ResultantShearForce. If either
        /// component pair is missing, both outputs stay null.
        /// </summary>
        private void GetResultantShearImpl(BinaryReader ar, int frameNo, int elemIndex, out float? forceI, out float? forceJ)
        {
            Tuple<float, float> valY = GetForceValues(ar, elemIndex, DBExplicitElementForce.yShearForce, frameNo, null);
            Tuple<float, float> valZ = GetForceValues(ar, elemIndex, DBExplicitElementForce.zShearForce, frameNo, null);
            // Out parameters must be assigned on every path, so both are set to null before the
            // early return.
            forceI = forceJ = null;
            if (valY == null || valZ == null)
                return;
            forceI = StandardForceCalculator.ResultantShearForce(valY.Item1, valZ.Item1);
            forceJ = StandardForceCalculator.ResultantShearForce(valY.Item2, valZ.Item2);
        }

        /// <summary>
        /// Same pattern as the shear resultant, applied to the two local bending moments.
        /// </summary>
        private void GetResultantBendingImpl(BinaryReader ar, int frameNo, int elemIndex, out float? forceI, out float? forceJ)
        {
            Tuple<float, float> valY = GetForceValues(ar, elemIndex, DBExplicitElementForce.yBendingMoment, frameNo, null);
            Tuple<float, float> valZ = GetForceValues(ar, elemIndex, DBExplicitElementForce.zBendingMoment, frameNo, null);
            forceI = forceJ = null;
            if (valY == null || valZ == null)
                return;
            forceI = StandardForceCalculator.ResultantBendingMoment(valY.Item1, valZ.Item1);
            forceJ = StandardForceCalculator.ResultantBendingMoment(valY.Item2, valZ.Item2);
        }

        /// <summary>
        /// Reads axial force and passes it with the element's _crossSectArea to AxialStress.
        /// nodalPositions is forwarded so that the user-defined axial path can compute end
        /// elevations.
        /// </summary>
        private void GetAxialStressImpl(BinaryReader ar, int frameNo, int elemIndex, float[,] nodalPositions, out float? forceI, out float? forceJ)
        {
            forceI = forceJ = null;
            if (nodalPositions == null)
                return;
            
            Tuple<float, float> val = GetForceValues(ar, elemIndex, DBExplicitElementForce.axialForce, frameNo, nodalPositions);
            if (val == null)
                return;
            forceI = StandardForceCalculator.AxialStress(val.Item1, _crossSectArea[elemIndex]);
            forceJ = StandardForceCalculator.AxialStress(val.Item2, _crossSectArea[elemIndex]);
        }

        // Returns the top bending stress at both ends of the element.
        private void GetBendingStressImpl(BinaryReader ar, int frameNo, int elemIndex, out float? forceI, out float? forceJ)
        {
            // Only the first entry at each end reaches forceI and forceJ; the other six values go
            // to these locals and are discarded.
            float? forceBIN = null, forceUIN = null, forceLIN = null;
            float? forceBIO = null, forceUIO = null, forceLIO = null;

            // Elements marked NonLinear use their stored curvatures; all others use their stored
            // bending moments. Passing false selects non-absolute values.
            if (_materialType[elemIndex] == (int)MaterialType.NonLinear)
                GetNonLinearBendingStress(ar, frameNo, elemIndex, out forceI, out forceBIN, out forceJ, out forceBIO, false,
                                 out forceUIN, out forceLIN, out forceUIO, out forceLIO);
            else
                GetLinearBendingStress(ar, frameNo, elemIndex, out forceI, out forceBIN, out forceJ, out forceBIO, false,
                                    out forceUIN, out forceLIN, out forceUIO, out forceLIO);
        }

        /// <summary>
        /// Returns all eight values, four per end, and passes the absolute flag through. The
        /// helpers take the two end-I values, then the two end-J values, then the remaining four,
        /// so the arguments are reordered here; swapping them would mix up the ends.
        /// </summary>
        private void GetBendingStressImpl(BinaryReader ar, int frameNo, int elemIndex, bool absolute, out float? forceTI, out float? forceBI, out float? forceUI, out float? forceLI,
                                                                     out float? forceTO, out float? forceBO, out float? forceUO, out float? forceLO)
        {
            if (_materialType[elemIndex] == (int)MaterialType.NonLinear)
                GetNonLinearBendingStress(ar, frameNo, elemIndex, out forceTI, out forceBI, out forceTO, out forceBO, absolute,
                                          out forceUI, out forceLI, out forceUO, out forceLO);
            else
                GetLinearBendingStress(ar, frameNo, elemIndex, out forceTI, out forceBI, out forceTO, out forceBO, absolute,
                                    out forceUI, out forceLI, out forceUO, out forceLO);
        }

        /// <summary>
        /// Passes each end's moment pair, with the effective outer and inner diameters and the two
        /// second-moment values, to LinearBendingStress. That fills a four-entry array per end, and
        /// entries 0 to 3 go to the T, B, U and L outputs in that order.
        /// </summary>
        private void GetLinearBendingStress(BinaryReader ar, int frameNo, int elemIndex, out float? forceTIN, out float? forceBIN, out float? forceTIO, out float? forceBIO, bool absolute,
                                                         out float? forceUIN, out float? forceLIN, out float? forceUIO, out float? forceLIO)
        {

            float elemOD = _elemEffDo[elemIndex];
            float elemID = _elemEffDi[elemIndex];
            float RhoyP = _secMomAreaYY[elemIndex];
            float RhozP = _secMomAreaZZ[elemIndex];

            // All eight outputs start null, so an early return never leaves some of them set and
            // others not.
            forceTIN = forceBIN = forceUIN = forceLIN = null;
            forceTIO = forceBIO = forceUIO = forceLIO = null;

            Tuple<float, float> val_MY = GetForceValues(ar, elemIndex, DBExplicitElementForce.yBendingMoment, frameNo, null);
            Tuple<float, float> val_MZ = GetForceValues(ar, elemIndex, DBExplicitElementForce.zBendingMoment, frameNo, null);

            if (val_MY == null || val_MZ == null)
            {
                // Forces are missing for this item.
                return;
            }

            float[] Top_IN = new float[4];
            float[] Top_IO = new float[4];

            StandardForceCalculator.LinearBendingStress(elemOD, elemID, RhoyP, RhozP, val_MY.Item1, val_MZ.Item1, absolute, Top_IN);
            StandardForceCalculator.LinearBendingStress(elemOD, elemID, RhoyP, RhozP, val_MY.Item2, val_MZ.Item2, absolute, Top_IO);

            forceTIN = Top_IN[0];
            forceBIN = Top_IN[1];
            forceUIN = Top_IN[2];
            forceLIN = Top_IN[3];
            forceTIO = Top_IO[0];
            forceBIO = Top_IO[1];
            forceUIO = Top_IO[2];
            forceLIO = Top_IO[3];
        }

        /// <summary>
        /// Builds the element's bending curve from its non-linear table, then evaluates it at the
        /// stored Y and Z curvatures of each end.
        /// </summary>
        private void GetNonLinearBendingStress(BinaryReader ar, int frameNo, int elemIndex, out float? Top_IN, out float? Bottom_IN, out float? Top_IO, out float? Bottom_IO, bool abs,
                                                            out float? Upstream_IN,out float? Downstream_IN, out float? Upstream_IO, out float? Downstream_IO)
        {
            Top_IN = Bottom_IN = Upstream_IN = Downstream_IN = null;
            Top_IO = Bottom_IO = Upstream_IO = Downstream_IO = null;

            int numCoordPairs = _nonLinMatTable[elemIndex];
            float areaElem = _axialStiffOrCSArea[elemIndex];
            // A zero _axialStiffOrCSArea leaves all outputs null before the curve is built.
            if (areaElem == 0)
                return;
            int N = 0;
            float[] MJsYJs = null, MJsZJs = null;
            // GetNonlinearBendingCurve fills both arrays by reference and returns the point count
            // N. An N of 0 leaves all outputs null.
            N = GetNonlinearBendingCurve(numCoordPairs, areaElem, ref MJsYJs, ref MJsZJs);

            if(N == 0)
                return;

            // get curvature values for this element
            Tuple<float, float> val_KY = GetForceValues(ar, elemIndex, DBExplicitElementForce.yCurvature, frameNo, null);
            Tuple<float, float> val_KZ = GetForceValues(ar, elemIndex, DBExplicitElementForce.zCurvature, frameNo, null);

            if (val_KY == null || val_KZ == null)
            {
                // the file doesn't contain element curvature data for this element
                return;
            }

            float[] Top_IN1 = new float[4];
            float[] Top_IO1 = new float[4];

            // Array entries 0 to 3 map to top, bottom, upstream and downstream at each end, the
            // same order as the linear path.
            StandardForceCalculator.NonLinearBendingStress(_elemEffDo[elemIndex], _elemEffDi[elemIndex], MJsYJs, MJsZJs, N, val_KY.Item1, val_KZ.Item1, abs, Top_IN1);
            StandardForceCalculator.NonLinearBendingStress(_elemEffDo[elemIndex], _elemEffDi[elemIndex], MJsYJs, MJsZJs, N, val_KY.Item2, val_KZ.Item2, abs, Top_IO1);

            Top_IN = Top_IN1[0];
            Bottom_IN = Top_IN1[1];
            Upstream_IN = Top_IN1[2];
            Downstream_IN = Top_IN1[3];
            Top_IO = Top_IO1[0];
            Bottom_IO = Top_IO1[1];
            Upstream_IO = Top_IO1[2];
            Downstream_IO = Top_IO1[3];
        }
        
        
        /// <summary>
        /// For each end, gathers effective tension, the four absolute bending stresses, external
        /// pressure from elevation and _gravity, and internal pressure. It then calls
        /// VonMisesStress once per end with the element's diameters and area.
        /// </summary>
        private void GetMaxVonMisesImpl(BinaryReader BinFile, int frameNo, int elemIndex, float[,] nodalPositions,
            out float? forceI, out float? forceJ)
        {
            forceI = forceJ = null;
            if (nodalPositions == null)
                return;

            // Missing elevations, tension or any of the eight bending values leaves both outputs
            // null.
            Tuple<float, float> nodeEnds = GetNodeEndElevations(elemIndex, nodalPositions);
            if (nodeEnds == null)
                return;
            // get effective tension forces values for both ends of the element
            Tuple<float, float> tensions = GetForceValues(BinFile, elemIndex, DBExplicitElementForce.effectiveTension, frameNo, null);
            if (tensions == null)
                return;


            float? forceTIN, forceBIN, forceUIN, forceLIN;
            float? forceTIO, forceBIO, forceUIO, forceLIO;

            // absolute is true here, unlike the plain bendingStress term.
            GetBendingStressImpl(BinFile, frameNo, elemIndex, true,
                    out forceTIN, out forceBIN, out forceUIN, out forceLIN,
                    out forceTIO, out forceBIO, out forceUIO, out forceLIO);
            if (forceTIN == null || forceBIN == null || forceUIN == null || forceLIN == null ||
                forceTIO == null || forceBIO == null || forceUIO == null || forceLIO == null)
                return;
            // bending stresses at both ends of the element
            float[] Nodal_Bending_Values_Node_I = new float[4];
            float[] Nodal_Bending_Values_Node_J = new float[4];
            Nodal_Bending_Values_Node_I[0] = (float)forceTIN;
            Nodal_Bending_Values_Node_I[1] = (float)forceBIN;
            Nodal_Bending_Values_Node_I[2] = (float)forceUIN;
            Nodal_Bending_Values_Node_I[3] = (float)forceLIN;
            Nodal_Bending_Values_Node_J[0] = (float)forceTIO;
            Nodal_Bending_Values_Node_J[1] = (float)forceBIO;
            Nodal_Bending_Values_Node_J[2] = (float)forceUIO;
            Nodal_Bending_Values_Node_J[3] = (float)forceLIO;
            // External pressure depends only on elevation and gravity. Internal pressure comes
            // from the file when present and is otherwise estimated from elevations.
            Tuple<float, float> pressures = GetExternalPressure(elemIndex, (float)nodeEnds.Item1, (float)nodeEnds.Item2, _gravity);
            Tuple<float, float> intPressures = GetInternalPressure(BinFile, elemIndex, frameNo, (float)nodeEnds.Item1, (float)nodeEnds.Item2);
            forceI = StandardForceCalculator.VonMisesStress(_elemEffDo[elemIndex], _elemEffDi[elemIndex], _crossSectArea[elemIndex],
                (float)tensions.Item1, Nodal_Bending_Values_Node_I, (float)pressures.Item1, (float)intPressures.Item1);
            forceJ = StandardForceCalculator.VonMisesStress(_elemEffDo[elemIndex], _elemEffDi[elemIndex], _crossSectArea[elemIndex],
                (float)tensions.Item2, Nodal_Bending_Values_Node_J, (float)pressures.Item2, (float)intPressures.Item2);
        }

        /// <summary>
        /// Uses the resultant bending moment rather than the four point stresses. That moment,
        /// together with wall thickness, both second-moment values, tension and the two pressures,
        /// feeds VonMisesStressAPI2RD at each end.
        /// </summary>
        private void GetMaxVMStressAPI2RDImpl(BinaryReader BinFile, int frameNo, int elemIndex, float[,] nodalPositions,
            out float? forceI, out float? forceJ)
        {
            forceI = forceJ = null;
            if (nodalPositions == null)
                return;
            float od = _elemEffDo[elemIndex];
            float id = _elemEffDi[elemIndex];
            float csa = _crossSectArea[elemIndex];
            float rhoy = _secMomAreaYY[elemIndex];
            float rhoz = _secMomAreaZZ[elemIndex];
            float wallThickness = _elemThickness[elemIndex];
            Tuple<float, float> nodeEnds = GetNodeEndElevations(elemIndex, nodalPositions);
            if (nodeEnds == null)
                return;
            // Goes through the derived dispatcher, which returns null if either moment component
            // is missing.
            Tuple<float, float> moments = GetForceValues(BinFile, elemIndex, DBDerivedElementForce.resultantBendingMoment, frameNo, nodalPositions);
            if (moments == null)
                return;
            Tuple<float, float> tensions = GetForceValues(BinFile, elemIndex, DBExplicitElementForce.effectiveTension, frameNo,null);
            if (tensions == null)
                return;
            Tuple<float, float> extPressures = GetExternalPressure(elemIndex, (float)nodeEnds.Item1, (float)nodeEnds.Item2, _gravity);
            Tuple<float, float> intPressures = GetInternalPressure(BinFile, elemIndex, frameNo, (float)nodeEnds.Item1, (float)nodeEnds.Item2);
            forceI = StandardForceCalculator.VonMisesStressAPI2RD(od, id, csa, wallThickness, rhoy, rhoz, (float)moments.Item1,
                (float)tensions.Item1, (float)extPressures.Item1, (float)intPressures.Item1);
            forceJ = StandardForceCalculator.VonMisesStressAPI2RD(od, id, csa, wallThickness, rhoy, rhoz, (float)moments.Item2,
                (float)tensions.Item2, (float)extPressures.Item2, (float)intPressures.Item2);
        }

        /// <summary>
        /// Needs only the diameters and the two pressures, so a result exists whenever end
        /// elevations do.
        /// </summary>
        private void GetHoopStressImpl(BinaryReader BinFile, int frameNo, int elemIndex, float[,] nodalPositions,
            out float? forceI, out float? forceJ)
        {
            forceI = forceJ = null;
            if (nodalPositions == null)
                return;
            float od = _elemEffDo[elemIndex];
            float id = _elemEffDi[elemIndex];
            Tuple<float, float> nodeEnds = GetNodeEndElevations(elemIndex, nodalPositions);
            if (nodeEnds == null)
                return;
            Tuple<float, float> extPressures = GetExternalPressure(elemIndex, (float)nodeEnds.Item1, (float)nodeEnds.Item2, _gravity);
            Tuple<float, float> intPressures = GetInternalPressure(BinFile, elemIndex, frameNo, (float)nodeEnds.Item1, (float)nodeEnds.Item2);
            forceI = StandardForceCalculator.HoopStress(od, id, (float)extPressures.Item1, (float)intPressures.Item1);
            forceJ = StandardForceCalculator.HoopStress(od, id, (float)extPressures.Item2, (float)intPressures.Item2);
        }

        /// <summary>
        /// Rebuilds axial force for elements with user-defined stress properties from effective
        /// tension and the external and internal pressure at each end, using
        /// StandardForceCalculator.AxialForce.
        /// </summary>
        private void GetAxialForceImpl(BinaryReader BinFile, int frameNo, int elemIndex, float[,] nodalPositions,
            out float? forceI, out float? forceJ)
        {
            forceI = forceJ = null;
            if (nodalPositions == null)
                return;

            float od = _elemEffDo[elemIndex];
            float id = _elemEffDi[elemIndex];
            Tuple<float, float> nodeEnds = GetNodeEndElevations(elemIndex, nodalPositions);
            if(nodeEnds == null)
                return;
            // get effective tension force values for both ends of the element
            Tuple<float, float> tensions = GetForceValues(BinFile, elemIndex, DBExplicitElementForce.effectiveTension, frameNo, null);
            if (tensions == null)
                return;
            Tuple<float, float> extPressures = GetExternalPressure(elemIndex, (float)nodeEnds.Item1, (float)nodeEnds.Item2, _gravity);
            Tuple<float, float> intPressures = GetInternalPressure(BinFile, elemIndex, frameNo, (float)nodeEnds.Item1, (float)nodeEnds.Item2);
            forceI = StandardForceCalculator.AxialForce(od, id, 
                (float)tensions.Item1, (float)extPressures.Item1, (float)intPressures.Item1);
            forceJ = StandardForceCalculator.AxialForce(od, id, 
                (float)tensions.Item2, (float)extPressures.Item2, (float)intPressures.Item2);
        }

        /// <summary>
        /// Resultant curvature at each end, computed from the local Y and Z curvatures.
        /// </summary>
        private void GetResultantCurvatureImpl(BinaryReader ar, int frameNo, int elemIndex, out float? val_KAI, out float? val_KAO)
        {
            Tuple<float, float> val_KY = GetForceValues(ar, elemIndex, DBExplicitElementForce.yCurvature, frameNo, null);
            Tuple<float, float> val_KZ = GetForceValues(ar, elemIndex, DBExplicitElementForce.zCurvature, frameNo, null);

            val_KAI = val_KAO = null;
            if (val_KY == null || val_KZ == null)
                return;

            val_KAI = StandardForceCalculator.ResultantCurvature(val_KY.Item1, val_KZ.Item1);
            val_KAO = StandardForceCalculator.ResultantCurvature(val_KY.Item2, val_KZ.Item2);
        }

        /// <summary>
        /// Same curvature inputs as the resultant curvature, passed to BendingRadius.
        /// </summary>
        private void GetBendingRadiusImpl(BinaryReader ar, int frameNo, int elemIndex, out float? val_RI, out float? val_RO)
        {
            Tuple<float, float> val_KY = GetForceValues(ar, elemIndex, DBExplicitElementForce.yCurvature, frameNo, null);
            Tuple<float, float> val_KZ = GetForceValues(ar, elemIndex, DBExplicitElementForce.zCurvature, frameNo, null);

            val_RI = val_RO = null;
            if (val_KY == null || val_KZ == null)
                return;

            val_RI = StandardForceCalculator.BendingRadius(val_KY.Item1, val_KZ.Item1);
            val_RO = StandardForceCalculator.BendingRadius(val_KY.Item2, val_KZ.Item2);
        }

        /// <summary>
        /// Adds the effective outer and inner diameters to the curvature pair for BendingStrain.
        /// </summary>
        private void GetBendingStrainImpl(BinaryReader ar, int frameNo, int elemIndex, out float? val_SI, out float? val_SO)
        {
            float elemOD = _elemEffDo[elemIndex];
            float elemID = _elemEffDi[elemIndex];
            Tuple<float, float> val_KY = GetForceValues(ar, elemIndex, DBExplicitElementForce.yCurvature, frameNo, null);
            Tuple<float, float> val_KZ = GetForceValues(ar, elemIndex, DBExplicitElementForce.zCurvature, frameNo, null);

            val_SI = val_SO = null;
            if (val_KY == null || val_KZ == null)
                return;

            val_SI = StandardForceCalculator.BendingStrain(elemOD, elemID, val_KY.Item1, val_KZ.Item1);
            val_SO = StandardForceCalculator.BendingStrain(elemOD, elemID, val_KY.Item2, val_KZ.Item2);
        }

        // Convert the input element force into the parameter stored in the file.
        private ForceParameter toForceParameter(DBExplicitElementForce in_forceTerm)
        {
            // AxialForce is returned for any term the switch does not list, including the two
            // pressure terms. Every caller handles the pressure terms before calling.
            ForceParameter out_forceParam = ForceParameter.AxialForce;
            switch (in_forceTerm)
            {
                case DBExplicitElementForce.axialForce:
                    out_forceParam = ForceParameter.AxialForce;
                    break;
                case DBExplicitElementForce.effectiveTension:
                    out_forceParam = ForceParameter.EffectiveTension;
                    break;
                case DBExplicitElementForce.yShearForce:
                    out_forceParam = ForceParameter.LocalShearYForce;
                    break;
                case DBExplicitElementForce.zShearForce:
                    out_forceParam = ForceParameter.LocalShearZForce;
                    break;
                case DBExplicitElementForce.torque:
                    out_forceParam = ForceParameter.Torque;
                    break;
                case DBExplicitElementForce.yBendingMoment:
                    out_forceParam = ForceParameter.LocalYBendingMoment;
                    break;
                case DBExplicitElementForce.zBendingMoment:
                    out_forceParam = ForceParameter.LocalZBendingMoment;
                    break;
                case DBExplicitElementForce.yCurvature:
                    out_forceParam = ForceParameter.LocalYCurvature;
                    break;
                case DBExplicitElementForce.zCurvature:
                    out_forceParam = ForceParameter.LocalZCurvature;
                    break;
                case DBExplicitElementForce.axialStrain:
                    out_forceParam = ForceParameter.LocalAxialStrain;
                    break;
            }
            return out_forceParam;
        }

        /// <summary>
        /// Prefers pressures stored in the file. If either end is missing, it falls back to
        /// GetBasicInternalPressure using the two end elevations.
        /// </summary>
        private Tuple<float, float> GetInternalPressure(BinaryReader BinFile, int elemIndex, int frameNo, float elev1, float elev2)
        {
            // The private explicit reader handles internalPressure in its own branch, so this call
            // does not loop back here.
            Tuple<float, float> ret = GetForceValues(BinFile, elemIndex, DBExplicitElementForce.internalPressure, frameNo, null);
            if(ret != null)
                return ret;
            return GetBasicInternalPressure(elemIndex, elev1, elev2);
        }

        /// <summary>
        /// Holds one whole slice in memory: a grid of values per parameter plus five summary values
        /// read after them. The three tables passed in are the outer file's arrays, held by
        /// reference.
        /// </summary>
        public class TimeSlice : FixedRecordStorage
        {
            public int _maxParameter; // number of items in the file.
            private bool[] _parameterPresent;
            private int[] _numValuesPerItem;
            private int[] _numberItemsOfType;

            /// <summary>
            /// _timeStep[p] stays null for a parameter that was never read; otherwise it is sized
            /// items by values per item.
            /// </summary>
            private float[][,] _timeStep;

            /// <summary>
            /// These five values are set only by Read, from the values that follow the parameter
            /// records.
            /// </summary>
            private float _SumFnType;
            private float _SumCpl_AnyCpl;
            private float _SumCpl_ElemCpl;
            private float _SumIceCpl_Conn_Area;
            private float _PeakSumZBuoy;

            // Creates an arrays of floats w/ [#of items][value per item]
            public TimeSlice(int[] numItems, int[] dofValues, bool[] itemInDb) : base(32, 0L)
            {
                // The parameter count comes from the items table. The other two tables are indexed
                // at the same positions and must be at least as long.
                _maxParameter = numItems.Count();
                _timeStep = new float[_maxParameter][,];
                _numberItemsOfType = numItems;
                _numValuesPerItem = dofValues;
                _parameterPresent = itemInDb;
            }

            /// <summary>
            /// Expects the reader to sit at the start of a slice. It reads parameters in table
            /// order using the same skip rules as DBFFile's offset loop, and realigns to the next
            /// record after each parameter.
            /// </summary>
            public bool Read(BinaryReader ar)
            {
                int Item, Val, ParamNo;
                bool retVal = false; // return value

                try
                {
                    for (ParamNo = 0; ParamNo < _maxParameter; ParamNo++)
                    {
                        if (!_parameterPresent[ParamNo] ||  // skip params not in file
                            _numberItemsOfType[ParamNo] <= 0) // or with no items
                            continue;

                        // A repeated Read on the same TimeSlice reuses the existing arrays and
                        // overwrites their values in place.
                        if (_timeStep[ParamNo] == null) // only allocate data structure if first slice/file.
                            _timeStep[ParamNo] = new float[_numberItemsOfType[ParamNo], _numValuesPerItem[ParamNo]];

                        // for each item, read in the values per item for this parameter type.
                        for (Item = 0; Item < _numberItemsOfType[ParamNo]; Item++)
                            for (Val = 0; Val < _numValuesPerItem[ParamNo]; Val++)
                                // read 'em in.
                                _timeStep[ParamNo][Item, Val] = ar.ReadSingle();

                        SeekToNextRecordStart(ar, true);
                    }

                    // Then read the five summary values at the end of the slice.
                    _SumFnType = ar.ReadSingle();
                    _SumCpl_AnyCpl = ar.ReadSingle();
                    _SumCpl_ElemCpl = ar.ReadSingle();
                    _SumIceCpl_Conn_Area = ar.ReadSingle();
                    _PeakSumZBuoy = ar.ReadSingle();
                    SeekToNextRecordStart(ar, true);

                    retVal = true;
                }
                catch
                {
                    // Any exception, including reaching the end of the stream partway through,
                    // returns false. Values read before the failure remain in the arrays.
                    retVal = false;
                }

                return retVal;
            }

            // Debugging functions to dump out the entire timeslice.
            #region dbgDump
            // Builds the header and value lines of this time slice (debug builds only).
            [Conditional("DEBUG")]
            public void Dump()
            {
                // Only parameters with data loaded are walked. For three values per item, the
                // header string is built as "V1, V2, V3".
                int Par, Idx, jdx;

                for (Par = 0; Par < _maxParameter; Par++)
                {
                    if (_parameterPresent[Par] && _numberItemsOfType[Par] > 0 && _timeStep[Par] != null)
                    {
                        // make some headers
                        string S1 = string.Empty;
                        for (jdx = 1; jdx <= _numValuesPerItem[Par]; jdx++)
                        {
                            if (jdx != 1)
                                S1 += ", ";

                            S1 += "V" + jdx.ToString();
                        }

                        // One line of values per item
                        for (Idx = 0; Idx < _numberItemsOfType[Par]; Idx++)
                        {
                            // Each item's line is built from its values in order, separated by
                            // commas.
                            S1 = string.Empty;
                            for (jdx = 0; jdx < _numValuesPerItem[Par]; jdx++)
                            {
                                if (jdx != 0)
                                    S1 += ", ";

                                S1 += _timeStep[Par][Idx, jdx].ToString();
                            }
                        }
                    }
                }
            }
            #endregion 

            /// <summary>
            /// Unlike GetForceValue, item and dof are zero-based here, and a parameter that was not
            /// read gives null.
            /// </summary>
            private float? GetValue(ForceParameter param, int item, int dof)
            {
                float? Value = null;

                if (_timeStep[(int)param] != null &&
                    _numberItemsOfType[(int)param] > item &&
                    _numValuesPerItem[(int)param] > dof)
                    Value = _timeStep[(int)param][item, dof];

                return Value;
            }

        }
    }
}
