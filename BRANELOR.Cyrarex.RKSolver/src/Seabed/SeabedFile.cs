/*
 * Holds one seabed, either a list of 2D points or a list of 3D points, and moves it to and from a
 * binary file built from fixed-length records. Points come in through SetSeabedPoints, which
 * parses text rows, finds the extents and picks a default maximum triangle side. Save writes a
 * header and the raw points, with a "never generated" code and zero output counts, then passes the
 * file path to the native seabed_generate routine; that routine's return code becomes the status.
 * Load reads the same layout back, including the stored status, the message, the output counts and
 * the output arrays that follow the points. _errorCode is the shared status read by IsValid and
 * ErrorMessage, and the catch blocks keep whichever code was set last before a failure.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using BRANELOR.Cyrarex.Util;


namespace BRANELOR.Cyrarex.RKSolver.Seabed
{
    public class SeabedFile : FixedRecordStorage
    {
        /// <summary>
        /// The type is stored in _seabedType as 1 for Type2D and 2 for Type3D, and that integer is
        /// what the file holds.
        /// </summary>
        public enum SeabedType { Type2D, Type3D }

        /// <summary>
        /// UserNotes is cut to this many characters, and SaveData writes the notes padded to the
        /// same length.
        /// </summary>
        public const int USER_NOTE_MAX_LENGTH = 192;

        /// <summary>
        /// LoadSeabedFile compares the first int of record 1 with this value and stops with
        /// ERROR_READ if they differ.
        /// </summary>
        protected const int MAGIC_NUMBER = 267544322;

        /// <summary>
        /// Warning codes arrive in problemCodeGeneratedByGenerate from the native call, and
        /// GetWarningString turns them into text.
        /// </summary>
        protected const int WARN_NONE = 0;
        protected const int WARN_COINCIDENT_NODES = 1;

        /// <summary>
        /// _errorCode is a byte, so every code below has to fit in 0 to 255.
        /// </summary>
        protected const int ERROR_NONE = 0;
        protected const int ERROR_NEVER_GENERATED = 1;
        /// <summary>
        /// This shares the value 1 with ERROR_NEVER_GENERATED and marks the low end of the range
        /// that IsProcessingError treats as a processing result.
        /// </summary>
        protected const int ERROR_MIN_SEABED = 1;
        // Mostly input triangle file errors
        protected const int ERROR_NO_FILE = 2;
        /// <summary>
        /// Load sets this before it opens the file, so a file that cannot be opened reports
        /// ERROR_OPEN.
        /// </summary>
        protected const int ERROR_OPEN = 3;
        protected const int ERROR_CLOSE = 4;
        protected const int ERROR_READ = 5;
        protected const int ERROR_WRITE = 6;
        protected const int ERROR_MAGIC_NUMBER = 7;
        protected const int ERROR_REVISION = 8;
        protected const int ERROR_INVALID_TYPE = 9;
        protected const int ERROR_INVALID_TYPE_2D = 10;
        protected const int ERROR_INVALID_TYPE_3D = 11;
        // Other errors
        protected const int ERROR_ALLOCATION = 12;
        protected const int ERROR_INTERPOLATION_TYPE = 13;
        protected const int ERROR_2D_NOT_SORTED = 14;
        protected const int ERROR_GRADIENT_CONVERGENCE = 15;
        protected const int ERROR_INSUFFICIENT_NODES = 16;
        protected const int ERROR_MESH_SMALLDMAX = 17;
        protected const int ERROR_MESH_SMALLD2 = 18;
        protected const int ERROR_MESH_COLLINEAR = 19;
        protected const int ERROR_ALLOCATE_ORDER = 20;
        protected const int ERROR_ALLOCATE_UIND = 21;
        protected const int ERROR_ALLOCATE_DIST1 = 22;
        protected const int ERROR_ALLOCATE_SORT = 23;
        protected const int ERROR_ALLOCATE_NADMS = 24;
        protected const int ERROR_ALLOCATE_BTAIL = 25;
        protected const int ERROR_ALLOCATE_NADJ = 26;
        protected const int ERROR_ALLOCATE_VERT = 27;
        protected const int ERROR_ALLOCATE_NODES = 28;
        protected const int ERROR_ALLOCATE_GRID = 29;
        protected const int ERROR_ALLOCATE_NSUBNOD = 30;
        protected const int ERROR_TRIANG_BNODEX = 31;
        protected const int ERROR_TRIANG_SAMELR = 32;
        protected const int ERROR_TRIANG_ARRANGE = 33;
        protected const int ERROR_TRIANG_INSZERO = 34;
        protected const int ERROR_TRIANG_INSERT = 35;
        protected const int ERROR_TRIANG_DELZERO = 36;
        protected const int ERROR_TRIANG_DELETE = 37;
        protected const int ERROR_TRIANG_NTAMIS = 38;
        protected const int ERROR_TRIANG_NADIM = 39;
        protected const int ERROR_TRIANG_SMALLTR = 40;
        protected const int ERROR_TRIANG_SUBNOD = 41;
        protected const int ERROR_INTP_STLOOKUP = 42;
        protected const int ERROR_INTP_LASLOOKUP = 43;
        protected const int ERROR_INTP_SMALLTRIANG = 44;
        protected const int ERROR_TRI_VISUAL = 45;
        // And more errors
        protected const int ERROR_MAX_SEABED = 45;
        /// <summary>
        /// The codes from 64 up are set on the managed side: the constructor and Invalidate set
        /// ERROR_NOT_SAVED, Save sets ERROR_WRITE_HEADER, and CallSeabedDllSafely returns
        /// ERROR_CALL_FAILED.
        /// </summary>
        protected const int ERROR_NOT_SAVED = 64;
        protected const int ERROR_NO_FILE_NAME = 65;
        protected const int ERROR_WRITE_HEADER = 66;
        protected const int ERROR_CALL_FAILED = 67;

        /// <summary>
        /// Holds the warning code from the last native call. It is reset to 0 by Save, by
        /// SetSeabedPoints and by a load whose file could be opened.
        /// </summary>
        private int problemCodeGeneratedByGenerate;


        // DLL Defs
        [DllImport("seabed.dll", EntryPoint = "seabed_generate", CallingConvention = CallingConvention.StdCall)]
        static extern private void seabed_generate(int filePathLength,
                                                   StringBuilder filePath,
                                                   ref int problemCodeGenerated,
                                                   ref int problemTypeCode);

        /// <summary>
        /// Calls the native generator and returns its problem code. If the call throws, for example
        /// because the library or the entry point cannot be found, the exception is swallowed and
        /// the preset ERROR_CALL_FAILED is returned instead.
        /// </summary>
        static private int CallSeabedDllSafely(string seabedPathAndFileName, ref int problemTypeCode)
        {
            // The code is preset so that a call that never returns normally still reports a
            // failure.
            int seabedProblemCode = ERROR_CALL_FAILED;
            // The warning output is cleared first, so a failed call leaves no warning from an
            // earlier call.
            problemTypeCode = 0;
            try
            {
                // The path goes in a StringBuilder so it is marshaled as a writable character
                // buffer, and its length is passed as a separate argument.
                StringBuilder seabedPath = new StringBuilder(seabedPathAndFileName);
                seabed_generate(seabedPathAndFileName.Length, seabedPath, ref seabedProblemCode, ref problemTypeCode);
            }
            catch
            {
            }
            return seabedProblemCode;
        }


        // Properties
        public bool IsValid { get { return _errorCode == ERROR_NONE; } }
        /// <summary>
        /// Turns the stored status code into text through GetErrorString; for ERROR_NONE this is an
        /// empty string.
        /// </summary>
        public string ErrorMessage { get { return GetErrorString(_errorCode); } }
        public string WarningMessage { get { return GetWarningString(problemCodeGeneratedByGenerate); } }

        /// <summary>
        /// Only the value 1 means 2D; every other stored value is reported as Type3D.
        /// </summary>
        public SeabedType Type { get { return _seabedType == 1 ? SeabedType.Type2D : SeabedType.Type3D; } }
        /// <summary>
        /// A note longer than 192 characters is cut to its first 192. Setting the same text again
        /// leaves the field as it is.
        /// </summary>
        public string UserNotes { get { return _userNotes; } set { if (value.Length > USER_NOTE_MAX_LENGTH) value = value.Substring(0, USER_NOTE_MAX_LENGTH); if (string.Equals(value, _userNotes)) return; _userNotes = value; } }
        /// <summary>
        /// The setter ignores zero and negative values, so the side length stays positive.
        /// </summary>
        public float MaxTriangleSide { get { return _maxTriangleSide; } set { if (value == _maxTriangleSide || value <= 0) return; _maxTriangleSide = value; } }
        /// <summary>
        /// Returns the array for the current type, which has 2 columns in 2D and 3 in 3D, with one
        /// row per user node.
        /// </summary>
        public float[,] SeabedPoints { get { return _seabedType == 1 ? _seabedPts2D : _seabedPts3D; } }
        public float[,] SeabedPointsCubicSpline2D { get { return _splinePtsNL2D; } }
        public float[,] SeabedPointsCubicBessel2D { get { return _besselPtsNL2D; } }
        public int[,] IndicesLinear3D { get { return _indicesLinear3D; } }
        public float[,] SeabedPointsNL3D { get { return _seabedPtsNL3D; } }
        public float[,] SeabedNormalsNL3D { get { return _seabedNormNL3D; } }
        public int[,] SeabedIndicesNL3D { get { return _seabedIndicesNL3D; } }
        /// <summary>
        /// This counts the input points only, not the generated vertices or polygons.
        /// </summary>
        public int NumSeabedPoints { get { return _numUserNodes; } }
        public float MinX { get { return _minX; } }
        public float MaxX { get { return _maxX; } }
        public float MinY { get { return _minY; } }
        public float MaxY { get { return _maxY; } }
        public float MinZ { get { return _minZ; } }
        public float MaxZ { get { return _maxZ; } }
        /// <summary>
        /// A new Extents3D is built on each call. In 2D the Z bounds are simply whatever _minZ and
        /// _maxZ hold at the time.
        /// </summary>
        public Extents3D Extents { get { return new Extents3D(MinX, MaxX, MinY, MaxY, MinZ, MaxZ); } }


        // Constructor
        public SeabedFile(SeabedType seabedType = SeabedType.Type2D, long baseOffset = 0) : base(32, baseOffset)
        {
            // A new object starts as ERROR_NOT_SAVED, so IsValid is false until a Save or Load
            // sets a better code.
            _errorCode = ERROR_NOT_SAVED;
            _filePath = string.Empty;

            // The magic number and revision are the only ones LoadSeabedFile accepts, so files
            // saved from a new object can be read back.
            _magicNumber = MAGIC_NUMBER;
            _revision = 1;
            _version = new int[5];
            int value;
            // The first three version slots come from resource strings. Any slot whose string does
            // not parse stays 0, the default of the new array.
            if (Int32.TryParse(SF.R.SWFSR8, out value))
                _version[0] = value;
            if (Int32.TryParse(SF.R.SWFSR9, out value))
                _version[1] = value;
            if (Int32.TryParse(SF.R.SWFSRA, out value))
                _version[2] = value;
            _version[3] = 0;
            _version[4] = 0;

            _userNotes = string.Empty;
            // This sets the 1 or 2 encoding that every type check in this class tests.
            _seabedType = seabedType == SeabedType.Type2D ? 1 : 2;
            _numUserNodes = 0;
            // The side starts at 1 and is replaced when SetSeabedPoints calls SetMaxTriangleSide.
            _maxTriangleSide = 1;
            _minX = 0.0f;
            _maxX = 0.0f;
            _minY = 0.0f;
            _maxY = 0.0f;
            _minZ = 0.0f;
            _maxZ = 0.0f;
        }

        /// <summary>
        /// The object starts as 2D, but Load replaces the type with the one stored in the file.
        /// </summary>
        public SeabedFile(string filePath) : this(SeabedType.Type2D)
        {
            Load(filePath);
        }


        // Public Methods
        public virtual void Load(string filePath)
        {
            // reader is declared outside the try so that the finally block can close whatever was
            // opened.
            BinaryReader reader = null;
            // The path is kept even if loading fails, so a later Save with no argument writes to
            // the same place.
            _filePath = filePath;
            try
            {
                // This code stays in place if the file cannot be opened.
                _errorCode = ERROR_OPEN;
                reader = OpenBinaryReader(_filePath);
                // OpenBinaryReader returns null rather than throwing, so the exception here routes
                // that case to the catch block.
                if (reader == null) throw new IOException();

                LoadSeabedFile(reader);
            }
            catch
            {
                // An exception keeps any nonzero code already set (ERROR_OPEN, ERROR_READ or a
                // stored generation code). Only a stored success is downgraded, for example a file
                // that records 0 but ends in the middle of its point list ends up as ERROR_READ.
                if (_errorCode == ERROR_NONE) _errorCode = ERROR_READ;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Reads the records in a fixed order: the header, the notes with type, count and side, the
        /// status and message, the output counts, the points, the 3D linear mesh, and then the 2D
        /// spline and Bessel data or the 3D cubic data. Each section starts at a record boundary.
        /// Every early return leaves _errorCode at ERROR_READ.
        /// </summary>
        private void LoadSeabedFile(BinaryReader reader)
        {
            // Any early return below leaves this code in place. A real status is only known once
            // the stored byte has been read.
            _errorCode = ERROR_READ;
            problemCodeGeneratedByGenerate = 0;

            // The header starts at record 1, the same record SaveData writes it to.
            SeekToRecord(reader, 1);
            ReadDB(reader, out _magicNumber);
            if (MAGIC_NUMBER != _magicNumber) return;

            ReadDB(reader, out _revision);
            if (_revision != 1) return; // Only one file format is supported.

            // _version must already hold five slots, which both constructors guarantee.
            for (var i = 0; i < 5; i++) ReadDB(reader, out _version[i]);
            SeekToNextRecordStart(reader, false);

            char[] buffer0;
            char[] buffer1;
            char[] buffer2;
            char[] buffer3;
            char[] buffer4;
            char[] buffer5;

            // The notes are stored in six parts, which are joined below.
            ReadDB(reader, out buffer0, ERROR_TRIANG_SAMELR);
            ReadDB(reader, out buffer1, ERROR_TRIANG_SAMELR);
            ReadDB(reader, out buffer2, ERROR_TRIANG_SAMELR);
            ReadDB(reader, out buffer3, ERROR_TRIANG_SAMELR);
            ReadDB(reader, out buffer4, ERROR_TRIANG_SAMELR);
            ReadDB(reader, out buffer5, ERROR_TRIANG_SAMELR);

            _userNotes = new string(buffer0) + new string(buffer1) + new string(buffer2) +
                         new string(buffer3) + new string(buffer4) + new string(buffer5);
            // Trailing spaces and NULs from the fixed-width padding are removed, so saved notes
            // come back as they were written.
            _userNotes = _userNotes.TrimEnd(new[] { ' ', '\0' });

            ReadDB(reader, out _seabedType);
            ReadDB(reader, out _numUserNodes);
            ReadDB(reader, out _maxTriangleSide);
            // The count read from the file is checked against the bytes left before any array is
            // allocated, so a corrupt or negative count cannot trigger a huge allocation. For
            // example, 1000 2D nodes need at least 8000 bytes to remain.
            SeekToNextRecordStart(reader, false);

            if (_seabedType == 1 && !FitsInStream(reader, _numUserNodes * 8L)) return;
            if (_seabedType == 2 && !FitsInStream(reader, _numUserNodes * 12L)) return;

            // Any type value other than 1 or 2 stops here with ERROR_READ.
            if (_seabedType == 1) _seabedPts2D = new float[_numUserNodes, 2];
            else if (_seabedType == 2) _seabedPts3D = new float[_numUserNodes, 3];
            else return;

            // This overwrites ERROR_READ with the status stored in the file. A file saved by
            // SaveData and never processed gives ERROR_NEVER_GENERATED.
            ReadDB(reader, out _errorCode);
            char[] buffer7;
            char[] buffer8;


            // The two parts together span RecordLenInBytes * 2 - 1 characters, which is the width
            // SaveData writes after the one status byte.
            ReadDB(reader, out buffer7, RecordLenInBytes - 1);
            ReadDB(reader, out buffer8, RecordLenInBytes);
            _errorMsg = new string(buffer7) + new string(buffer8);
            _errorMsg = _errorMsg.TrimEnd(new[] { ' ', '\0' });

            // The counts are reset so that no count from a previous load survives for the other
            // seabed type.
            _numSplineVerts2D = 0;
            _numBesselVerts2D = 0;
            _numLinearPolys3D = 0;
            _numCubicVerts3D = 0;
            _numCubicPolys3D = 0;
            _numAdjIndices3D = 0;

            if (_seabedType == 1)
            {
                ReadDB(reader, out _numSplineVerts2D);
                ReadDB(reader, out _numBesselVerts2D);
                // The check covers every 2D section before anything is allocated: the points, the
                // spline and Bessel vertices at 8 bytes each, and two floats per node for the
                // slopes. Record padding is not counted, so this is a lower bound.
                if (!FitsInStream(reader, _numUserNodes * 8L, _numSplineVerts2D * 8L, _numBesselVerts2D * 8L, _numUserNodes * 8L))
                {
                    _errorCode = ERROR_READ;
                    return;
                }
                _splinePtsNL2D = new float[_numSplineVerts2D, 2];
                _besselPtsNL2D = new float[_numBesselVerts2D, 2];
                _splineSlopeNL2D = new float[_numUserNodes];
                _besselSlopeNL2D = new float[_numUserNodes];
                SeekToNextRecordStart(reader, false);
            }
            else if (_seabedType == 2)
            {
                ReadDB(reader, out _numLinearPolys3D);
                ReadDB(reader, out _numCubicVerts3D);
                ReadDB(reader, out _numCubicPolys3D);
                ReadDB(reader, out _numAdjIndices3D);
                // The multipliers count four bytes per int or float. Each cubic vertex takes 24
                // bytes because both a point and a normal are read for it. The slopes take two
                // floats per node.
                if (!FitsInStream(reader, _numUserNodes * 12L, _numLinearPolys3D * 12L, _numAdjIndices3D * 4L,
                                  _numUserNodes * 4L, _numCubicVerts3D * 24L, _numCubicPolys3D * 12L, _numUserNodes * 8L))
                {
                    _errorCode = ERROR_READ;
                    return;
                }
                _indicesLinear3D = new int[_numLinearPolys3D, 3];
                _adjNodalIndLinear3D = new int[_numAdjIndices3D];
                _adjListPntLinear3D = new int[_numUserNodes];
                _seabedPtsNL3D = new float[_numCubicVerts3D, 3];
                _seabedNormNL3D = new float[_numCubicVerts3D, 3];
                _seabedIndicesNL3D = new int[_numCubicPolys3D, 3];
                _seabedSlopesNL3D = new float[_numUserNodes, 2];
                SeekToNextRecordStart(reader, false);
            }

            if (_seabedType == 1)
            {
                // The bounds start at the first point and widen from there. The else-if is enough
                // because a value below the minimum cannot also be above the maximum, for example
                // with x values 5, 2, 9: min goes 5 then 2, and max goes 5 then 9.
                for (var i = 0; i < _numUserNodes; i++)
                {
                    ReadDB(reader, out _seabedPts2D[i, 0]);
                    ReadDB(reader, out _seabedPts2D[i, 1]);

                    if (i == 0)
                    {
                        _minX = _seabedPts2D[i, 0];
                        _maxX = _seabedPts2D[i, 0];
                        _minY = _seabedPts2D[i, 1];
                        _maxY = _seabedPts2D[i, 1];
                    }
                    else
                    {
                        if (_minX > _seabedPts2D[i, 0])
                            _minX = _seabedPts2D[i, 0];
                        else if (_maxX < _seabedPts2D[i, 0])
                            _maxX = _seabedPts2D[i, 0];
                        if (_minY > _seabedPts2D[i, 1])
                            _minY = _seabedPts2D[i, 1];
                        else if (_maxY < _seabedPts2D[i, 1])
                            _maxY = _seabedPts2D[i, 1];
                    }
                }
            }
            else
            {
                // This branch also widens the Z bounds. Because the 2D branch never touches _minZ
                // and _maxZ, those keep their previous values for 2D data.
                for (var i = 0; i < _numUserNodes; i++)
                {
                    ReadDB(reader, out _seabedPts3D[i, 0]);
                    ReadDB(reader, out _seabedPts3D[i, 1]);
                    ReadDB(reader, out _seabedPts3D[i, 2]);

                    if (i == 0)
                    {
                        _minX = _seabedPts3D[i, 0];
                        _maxX = _seabedPts3D[i, 0];
                        _minY = _seabedPts3D[i, 1];
                        _maxY = _seabedPts3D[i, 1];
                        _minZ = _seabedPts3D[i, 2];
                        _maxZ = _seabedPts3D[i, 2];
                    }
                    else
                    {
                        if (_minX > _seabedPts3D[i, 0])
                            _minX = _seabedPts3D[i, 0];
                        else if (_maxX < _seabedPts3D[i, 0])
                            _maxX = _seabedPts3D[i, 0];
                        if (_minY > _seabedPts3D[i, 1])
                            _minY = _seabedPts3D[i, 1];
                        else if (_maxY < _seabedPts3D[i, 1])
                            _maxY = _seabedPts3D[i, 1];
                        if (_minZ > _seabedPts3D[i, 2])
                            _minZ = _seabedPts3D[i, 2];
                        else if (_maxZ < _seabedPts3D[i, 2])
                            _maxZ = _seabedPts3D[i, 2];
                    }
                }
            }

            SeekToNextRecordStart(reader, false);

            // The 3D linear mesh sections come straight after the points and before the cubic
            // data, which is the order the stored file is read in.
            if (_seabedType == 2)
            {
                for (var i = 0; i < _numLinearPolys3D; i++)
                {
                    ReadDB(reader, out _indicesLinear3D[i, 0]);
                    ReadDB(reader, out _indicesLinear3D[i, 1]);
                    ReadDB(reader, out _indicesLinear3D[i, 2]);
                }
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numAdjIndices3D; i++)
                    ReadDB(reader, out _adjNodalIndLinear3D[i]);
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numUserNodes; i++)
                    ReadDB(reader, out _adjListPntLinear3D[i]);
                SeekToNextRecordStart(reader, false);
            }

            // For 2D, the remaining sections are the spline vertices, the Bessel vertices, then
            // one spline slope and one Bessel slope per node.
            if (_seabedType == 1)
            {
                for (var i = 0; i < _numSplineVerts2D; i++)
                {
                    ReadDB(reader, out _splinePtsNL2D[i, 0]);
                    ReadDB(reader, out _splinePtsNL2D[i, 1]);
                }
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numBesselVerts2D; i++)
                {
                    ReadDB(reader, out _besselPtsNL2D[i, 0]);
                    ReadDB(reader, out _besselPtsNL2D[i, 1]);
                }
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numUserNodes; i++)
                    ReadDB(reader, out _splineSlopeNL2D[i]);
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numUserNodes; i++)
                    ReadDB(reader, out _besselSlopeNL2D[i]);
                SeekToNextRecordStart(reader, false);
            }
            else if (_seabedType == 2)
            {
                // For 3D, the remaining sections are the cubic vertices, their normals, the cubic
                // triangles, then two slope values per user node.
                for (var i = 0; i < _numCubicVerts3D; i++)
                {
                    ReadDB(reader, out _seabedPtsNL3D[i, 0]);
                    ReadDB(reader, out _seabedPtsNL3D[i, 1]);
                    ReadDB(reader, out _seabedPtsNL3D[i, 2]);
                }
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numCubicVerts3D; i++)
                {
                    ReadDB(reader, out _seabedNormNL3D[i, 0]);
                    ReadDB(reader, out _seabedNormNL3D[i, 1]);
                    ReadDB(reader, out _seabedNormNL3D[i, 2]);
                }
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numCubicPolys3D; i++)
                {
                    ReadDB(reader, out _seabedIndicesNL3D[i, 0]);
                    ReadDB(reader, out _seabedIndicesNL3D[i, 1]);
                    ReadDB(reader, out _seabedIndicesNL3D[i, 2]);
                }
                SeekToNextRecordStart(reader, false);

                for (var i = 0; i < _numUserNodes; i++)
                {
                    ReadDB(reader, out _seabedSlopesNL3D[i, 0]);
                    ReadDB(reader, out _seabedSlopesNL3D[i, 1]);
                }
                SeekToNextRecordStart(reader, false);
            }
        }

        /// <summary>
        /// Returns true only if no count is negative and the sum of all counts fits in the bytes
        /// between the current position and the end of the stream.
        /// </summary>
        private static bool FitsInStream(BinaryReader reader, params long[] byteCounts)
        {
            long total = 0;
            foreach (var n in byteCounts)
            {
                if (n < 0) return false;
                total += n;
            }
            return total <= reader.BaseStream.Length - reader.BaseStream.Position;
        }

        /// <summary>
        /// Writes the file first and only then runs the native generator on it. The return value is
        /// the new _errorCode: ERROR_WRITE_HEADER if writing failed, ERROR_INSUFFICIENT_NODES if
        /// there are no points, and otherwise the code returned by the generator.
        /// </summary>
        public virtual int Save(string filePath = null)
        {
            if (filePath == null && _filePath == null)
            {
                _errorCode = ERROR_NO_FILE;
                return _errorCode;
            }

            // Passing no path reuses the last path that was loaded or saved.
            if (filePath == null) filePath = _filePath;
            problemCodeGeneratedByGenerate = 0;

            if (!SaveSeabedFile(filePath))
            {
                _errorCode = ERROR_WRITE_HEADER;
            }
            else if (NumSeabedPoints == 0)
            {
                // This check comes after the write, so a file with no points is still written to
                // disk, but the generator is never called for it.
                _errorCode = ERROR_INSUFFICIENT_NODES;
            }
            else
            {
                // The native code is stored as a byte, like every other status.
                _errorCode = (byte)CallSeabedDllSafely(filePath, ref problemCodeGeneratedByGenerate);
            }

            return _errorCode;
        }

        /// <summary>
        /// Returns false on any failure to open or write. _filePath changes only after SaveData has
        /// finished.
        /// </summary>
        private bool SaveSeabedFile(string filePath)
        {
            BinaryWriter writer = null;
            var success = false;
            try
            {
                writer = OpenBinaryWriter(filePath);
                if (writer == null) throw new IOException();

                SaveData(writer);
                _filePath = filePath;
                success = true;
            }
            catch
            {
            }
            finally
            {
                // The writer is closed before Save calls the generator on the same file.
                if (writer != null) writer.Close();
            }
            return success;
        }

        /// <summary>
        /// Writes the same layout that LoadSeabedFile reads, up to and including the points. The
        /// status byte is always ERROR_NEVER_GENERATED and the output counts are always zero,
        /// whatever the object holds.
        /// </summary>
        private void SaveData(BinaryWriter writer)
        {
            // The header goes in record 1, matching where LoadSeabedFile starts reading.
            SeekToRecord(writer, 1);
            writer.Write(_magicNumber);
            writer.Write(_revision);

            for (var i = 0; i < 5; i++) writer.Write(_version[i]);
            SeekToNextRecordStart(writer, false);

            // The notes are padded to 192 characters so that the fields after them start at a
            // fixed offset.
            WriteDB(writer, _userNotes, USER_NOTE_MAX_LENGTH);

            writer.Write(_seabedType);
            writer.Write(_numUserNodes);
            writer.Write(_maxTriangleSide);
            SeekToNextRecordStart(writer, false);

            // One status byte plus this many message characters fill two whole records, which is
            // the width LoadSeabedFile reads back.
            var finalRecordK = RecordLenInBytes * 2 - 1;
            writer.Write((byte)ERROR_NEVER_GENERATED);
            WriteDB(writer, SF.R.SWFSW0, finalRecordK);

            // There are two zero counts for 2D and four for 3D, matching the counts LoadSeabedFile
            // reads for each type.
            if (_seabedType == 1)
            {
                writer.Write(0);
                writer.Write(0);
            }
            else
            {
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
            }
            SeekToNextRecordStart(writer, true);

            if (_numUserNodes > 0)
            {
                // Points are written only when the array for the current type exists.
                if ((_seabedType == 1 && _seabedPts2D != null) || (_seabedType == 2 && _seabedPts3D != null))
                {
                    var pts = _seabedType == 1 ? _seabedPts2D : _seabedPts3D;
                    for (var i = 0; i < _numUserNodes; i++)
                    {
                        writer.Write(pts[i, 0]);
                        writer.Write(pts[i, 1]);
                        if (_seabedType == 2)
                            writer.Write(pts[i, 2]);
                    }
                }
            }

            SeekToNextRecordStart(writer, true);
        }

        /// <summary>
        /// Replaces the points with parsed text rows, one row per point with X, Y and in 3D Z.
        /// Returns false and keeps the old points if fewer than two usable rows remain. On success
        /// it sets the extents, sorts 2D points and updates the count and the maximum triangle
        /// side.
        /// </summary>
        public bool SetSeabedPoints(string[][] stringData)
        {
            // The warning is cleared even when the rows are rejected.
            problemCodeGeneratedByGenerate = 0;
            if (stringData == null || stringData.Length == 0) return false;

            var value = 0.0f;
            // If no cell of the first row parses as a number, that row is treated as a header and
            // dropped.
            if (stringData[0].FirstOrDefault(s => BRANELORFloatParser.TryParse(s, out value)) == null)
                stringData = stringData.Skip(1).ToArray();
            // Rows where every cell is empty are removed. The count check below applies to what is
            // left.
            stringData = stringData.Where(a => a.FirstOrDefault(b => b.Length > 0) != null).ToArray();
            var count = stringData == null ? 0 : stringData.Length;
            // This gives the number of columns read per row: 2 for type 1 and 3 otherwise.
            var pointSize = _seabedType == 1 ? 2 : 3;
            if (count < 2) return false;

            var values = new float[count, pointSize];
            for (var i = 0; i < count; i++)
            {
                var length = stringData[i] == null ? 0 : stringData[i].Length;
                for (var j = 0; j < pointSize; j++)
                {
                    // A missing or unparsable cell becomes 0; in 2D, a row holding only "1.5"
                    // gives the point (1.5, 0).
                    values[i, j] = j < length && BRANELORFloatParser.TryParse(stringData[i][j], out value) ? value : 0.0f;
                }

                // The extents are updated while parsing, so they match the new points before any
                // sorting. The sort does not change the bounds anyway.
                if (i == 0)
                {
                    _minX = _maxX = values[i, 0];
                    _minY = _maxY = values[i, 1];
                    if (_seabedType == 2) _minZ = _maxZ = values[i, 2];
                }
                else
                {
                    if (_minX > values[i, 0])
                        _minX = values[i, 0];
                    else if (_maxX < values[i, 0])
                        _maxX = values[i, 0];
                    if (_minY > values[i, 1])
                        _minY = values[i, 1];
                    else if (_maxY < values[i, 1])
                        _maxY = values[i, 1];
                    if (_seabedType == 2)
                    {
                        if (_minZ > values[i, 2])
                            _minZ = values[i, 2];
                        else if (_maxZ < values[i, 2])
                            _maxZ = values[i, 2];
                    }
                }
            }

            // Only 2D data is sorted; 3D rows keep their input order.
            if (_seabedType == 1)
            {
                SortPoints2D(values);
                _seabedPts2D = values;
            }
            else _seabedPts3D = values;

            _numUserNodes = count;
            // This uses the new Y and Z extents to reset _maxTriangleSide.
            SetMaxTriangleSide();
            return true;
        }

        /// <summary>
        /// Sorts the point rows in place, ascending by Y and then by X for equal Y, with a
        /// quadratic exchange sort. For example (3,5),(1,5),(2,4) becomes (2,4),(1,5),(3,5).
        /// </summary>
        private static void SortPoints2D(float[,] values)
        {
            int numPts = values.GetLength(0);
            // Arrays that do not have exactly two columns are left unchanged.
            if (values.GetLength(1) != 2) return;    // Not a 2D seabed data set - nothing to do.

            for (var i = 0; i < numPts - 1; i++)
            {
                for (var j = i + 1; j < numPts; j++)
                {
                    // A pair is swapped only if the first Y is greater, or the Ys are equal and
                    // the first X is greater.
                    if (values[i, 1] < values[j, 1]) continue;
                    if (!(values[i, 1] > values[j, 1] || values[i, 0] > values[j, 0])) continue;

                    var temp = values[i, 1];
                    values[i, 1] = values[j, 1];
                    values[j, 1] = temp;

                    temp = values[i, 0];
                    values[i, 0] = values[j, 0];
                    values[j, 0] = temp;
                }
            }
        }

        /// <summary>
        /// Picks one hundredth of the larger of the Y and Z ranges, capped at the smaller range,
        /// and falls back to 1 when the result is not positive.
        /// </summary>
        private void SetMaxTriangleSide()
        {
            var rangeY = _maxY - _minY;
            var rangeZ = _maxZ - _minZ;
            var long_side = Math.Max(rangeY, rangeZ);
            var short_side = Math.Min(rangeY, rangeZ);
            // For example, with a Y range of 50 and a Z range of 400 this gives 4. With a Y range
            // of 2 and a Z range of 400 the cap makes it 2. If either range is 0, the result is 0,
            // so the side becomes 1.
            var rangeYZ = long_side / 100;
            if (short_side < rangeYZ) rangeYZ = short_side;
            _maxTriangleSide = rangeYZ > 0.0f ? rangeYZ : 1.0f;
        }

        /// <summary>
        /// Writes the points as text: a header line for the type, then one formatted line per
        /// point. The file is created or overwritten. Returns false when there are no points or
        /// when anything throws.
        /// </summary>
        public bool ExportSeabedPoints(string fileName)
        {
            if ((_seabedType == 1 && _seabedPts2D == null) || (_seabedType == 2 && _seabedPts3D == null) || (NumSeabedPoints < 1))
                return false;

            try
            {
                var lines = new List<string>();

                // The header line differs between 2D and 3D, and so does the format of each point
                // line.
                if (_seabedType == 1)
                    lines.Add(string.Format(SF.R.SWFSWZ));
                else if (_seabedType == 2) 
                    lines.Add(string.Format(SF.R.SWFSX1));

                for (var i = 0; i < NumSeabedPoints; i++)
                {
                    if (_seabedType == 1)
                        lines.Add(string.Format(SF.R.SWFSX0, _seabedPts2D[i, 0], _seabedPts2D[i, 1]));
                    else if (_seabedType == 2)
                        lines.Add(string.Format(SF.R.SWFSX2, _seabedPts3D[i, 0], _seabedPts3D[i, 1], _seabedPts3D[i, 2]));
                }
                File.WriteAllLines(fileName, lines.ToArray());
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null instead of throwing when the file cannot be opened. Callers turn that into
        /// their own failure code.
        /// </summary>
        protected BinaryReader OpenBinaryReader(string filePath)
        {
            var fileStream = OpenFileStreamForRead(filePath);
            BinaryReader reader = null;
            if (fileStream != null) reader = new BinaryReader(fileStream);
            return reader;
        }

        private FileStream OpenFileStreamForRead(string filePath)
        {
            FileStream fileStream = null;
            // The read is opened while still letting other processes read, write or delete the
            // file. Any failure gives null.
            try { fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete); }
            catch { }
            return fileStream;
        }

        /// <summary>
        /// Returns null when the file cannot be opened for writing.
        /// </summary>
        protected BinaryWriter OpenBinaryWriter(string filePath)
        {
            var fileStream = OpenFileStreamForWrite(filePath);
            BinaryWriter writer = null;
            if (fileStream != null) writer = new BinaryWriter(fileStream);
            return writer;
        }

        private FileStream OpenFileStreamForWrite(string filePath)
        {
            FileStream fileStream = null;
            // FileMode.Create replaces any existing file, and FileShare.None blocks other access
            // while it is open.
            try { fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None); }
            catch { }
            return fileStream;
        }

        /// <summary>
        /// Code 0 gives an empty string, code 1 gives the coincident-nodes text, and any other code
        /// goes into a generic message along with its number.
        /// </summary>
        public static string GetWarningString(int warningCode)
        {
            switch (warningCode)
            {
                case WARN_NONE:
                    return string.Empty;
                case WARN_COINCIDENT_NODES:
                    return SF.R.SWFSX3;
                default:
                    return string.Format(SF.R.SWFSXA, warningCode);
            }
        }

        public static string GetErrorString(int errorCode)
        {
            // The generic message holds the number and is used for any code without its own case,
            // for example 50.
            var errorString = string.Format(SF.R.SWFSXB, errorCode);
            switch (errorCode)
            {
                case ERROR_NONE: errorString = string.Empty; break;
                // Code 1 is both ERROR_NEVER_GENERATED and ERROR_MIN_SEABED, so this single case
                // covers both names.
                case ERROR_NEVER_GENERATED: errorString = SF.R.SWFRS3_2; break;
                case ERROR_NO_FILE: errorString = SF.R.SWFRS3_3; break;
                case ERROR_OPEN: errorString = SF.R.SWFRS3_4; break;
                case ERROR_CLOSE: errorString = SF.R.SWFRS3_0; break;
                case ERROR_READ: errorString = SF.R.SWFRS3_5; break;
                case ERROR_WRITE: errorString = SF.R.SWFSX4; break;
                case ERROR_MAGIC_NUMBER: errorString = SF.R.SWFSWQ_; break;
                case ERROR_REVISION: errorString = SF.R.SWFSWR_; break;
                case ERROR_INVALID_TYPE: errorString = SF.R.SWFSWQ_; break;
                case ERROR_INVALID_TYPE_2D: errorString = SF.R.SWFSXC; break;
                case ERROR_INVALID_TYPE_3D: errorString = SF.R.SWFSXD; break;
                case ERROR_ALLOCATION: errorString = SF.R.SWFSWP; break;
                case ERROR_INTERPOLATION_TYPE: errorString = SF.R.SWFSXE; break;
                case ERROR_2D_NOT_SORTED: errorString = SF.R.SWFSXF; break;
                case ERROR_GRADIENT_CONVERGENCE: errorString = SF.R.SWFSXG; break;
                case ERROR_INSUFFICIENT_NODES: errorString = SF.R.SWFSX5; break;
                case ERROR_MESH_SMALLDMAX: errorString = SF.R.SWFSXH; break;
                case ERROR_MESH_SMALLD2: errorString = SF.R.SWFSXJ; break;
                case ERROR_MESH_COLLINEAR: errorString = SF.R.SWFSXK; break;
                // The eleven allocation codes share one message that includes the number, so they
                // can still be told apart.
                case ERROR_ALLOCATE_ORDER:
                case ERROR_ALLOCATE_UIND:
                case ERROR_ALLOCATE_DIST1:
                case ERROR_ALLOCATE_SORT:
                case ERROR_ALLOCATE_NADMS:
                case ERROR_ALLOCATE_BTAIL:
                case ERROR_ALLOCATE_NADJ:
                case ERROR_ALLOCATE_VERT:
                case ERROR_ALLOCATE_NODES:
                case ERROR_ALLOCATE_GRID:
                case ERROR_ALLOCATE_NSUBNOD:
                    // Includes the specific allocation code in the shared message.
                    errorString = string.Format(SF.R.SWFSWS, errorCode);
                    break;
                case ERROR_TRIANG_BNODEX:
                case ERROR_TRIANG_SAMELR:
                case ERROR_TRIANG_ARRANGE:
                case ERROR_TRIANG_INSZERO:
                case ERROR_TRIANG_INSERT:
                case ERROR_TRIANG_DELZERO:
                case ERROR_TRIANG_DELETE:
                case ERROR_TRIANG_NTAMIS:
                case ERROR_TRIANG_NADIM:
                case ERROR_TRIANG_SMALLTR:
                case ERROR_TRIANG_SUBNOD:
                    // The eleven triangulation codes share one message, with the code inserted.
                    errorString = string.Format(SF.R.SWFSWS_1, errorCode);
                    break;
                case ERROR_INTP_STLOOKUP:
                case ERROR_INTP_LASLOOKUP:
                    errorString = string.Format(SF.R.SWFSXL, errorCode);
                    break;
                // Code 45 has its own message. ERROR_MAX_SEABED has the same value and so shares
                // it.
                case ERROR_INTP_SMALLTRIANG: errorString = SF.R.SWFRRRF; break;
                case ERROR_TRI_VISUAL: errorString = SF.R.SWFSWS_0; break;
                case ERROR_NOT_SAVED: errorString = SF.R.SWFSYS; break;
                case ERROR_NO_FILE_NAME: errorString = SF.R.SWFSWW_; break;
                case ERROR_WRITE_HEADER: errorString = SF.R.SWFSWX_; break;
                case ERROR_CALL_FAILED: errorString = SF.R.SWFRRO; break;
            }
            return errorString;
        }

        /// <summary>
        /// Returns true for codes 1 to 45 and for ERROR_CALL_FAILED (67). For example, 12 gives
        /// true, while 0 and 64 give false.
        /// </summary>
        public static bool IsProcessingError(int errorCode)
        {
            // && binds tighter than ||, so this reads as (in range) or (call failed).
            return errorCode >= ERROR_MIN_SEABED && errorCode <= ERROR_TRI_VISUAL || errorCode == ERROR_CALL_FAILED;
        }

        /// <summary>
        /// Marks the object as not saved, which makes IsValid false until the next Save or Load
        /// sets a new code.
        /// </summary>
        public void Invalidate()
        {
            _errorCode = ERROR_NOT_SAVED;
        }

        // Ivars
        protected string _filePath;

        /// <summary>
        /// _magicNumber, _revision and _version are written as the header by SaveData and read back
        /// by Load.
        /// </summary>
        protected int _magicNumber;
        protected int _revision;
        protected int[] _version;
        protected string _userNotes;
        /// <summary>
        /// The type is encoded as 1 for 2D and 2 for 3D. Load returns early for any other value.
        /// </summary>
        protected int _seabedType;
        protected int _numUserNodes;
        protected float _maxTriangleSide;
        /// <summary>
        /// This is the shared status. It is written and read as one byte in the file.
        /// </summary>
        protected byte _errorCode;
        /// <summary>
        /// The message is set only by Load, from the stored fixed-width text.
        /// </summary>
        protected string _errorMsg;

        /// <summary>
        /// These counts are zero until a loaded file supplies them, because SaveData always writes
        /// them as zero.
        /// </summary>
        protected int _numSplineVerts2D;
        protected int _numBesselVerts2D;
        protected int _numLinearPolys3D;
        protected int _numCubicVerts3D;
        protected int _numCubicPolys3D;
        protected int _numAdjIndices3D;

        /// <summary>
        /// Only the array that matches the type is filled. Each has one row per user node.
        /// </summary>
        protected float[,] _seabedPts2D;
        protected float[,] _seabedPts3D;
        protected int[,] _indicesLinear3D;
        /// <summary>
        /// These two arrays are sized from _numAdjIndices3D and from the user node count, and both
        /// are filled only for 3D loads.
        /// </summary>
        protected int[] _adjNodalIndLinear3D;
        protected int[] _adjListPntLinear3D;

        /// <summary>
        /// These arrays are filled only by Load, each sized by its count or by the node count.
        /// </summary>
        protected float[,] _splinePtsNL2D;
        protected float[,] _besselPtsNL2D;
        protected float[] _splineSlopeNL2D;
        protected float[] _besselSlopeNL2D;
        protected float[,] _seabedPtsNL3D;
        protected float[,] _seabedNormNL3D;
        protected int[,] _seabedIndicesNL3D;
        protected float[,] _seabedSlopesNL3D;

        /// <summary>
        /// These bounds are set by Load and by SetSeabedPoints. In 2D the Z pair is not updated.
        /// </summary>
        protected float _minX;
        protected float _maxX;
        protected float _minY;
        protected float _maxY;
        protected float _minZ;
        protected float _maxZ;
    }
}
