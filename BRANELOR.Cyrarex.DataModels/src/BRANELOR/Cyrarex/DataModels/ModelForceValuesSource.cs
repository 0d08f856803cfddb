/*
 * Supplies per-element force and stress values, their ranges, titles and unit suffixes for
 * colouring a model, read from a force database file that sits beside a given stub path.
 * SetDatabase picks the file and loads it through UpdateDatabase, and SetDatabaseFrameInfo records
 * the frame and nodal positions that later value queries pass on. The range and value queries call
 * Update first, which reloads the file when its last write time changes or drops it when the file
 * disappears, so callers see a rewritten file without resetting the source. Each public query maps
 * an ElementColourChoice to an explicit or derived force kind through its own switch. In the
 * availability, title, range and value switches, the A and B variants of a choice map to the same
 * force kind. The three events tell listeners when the file is about to change, when it has been
 * loaded or dropped, and when the frame changes.
 */
using System;
using System.Diagnostics;
using BRANELOR.Cyrarex.Controls;
using BRANELOR.Cyrarex.DynDispImage;
using BRANELOR.Cyrarex.RKSolver.Database;

namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// Shared state: databaseFileName selects the file, databaseFile and forceDatabaseAvailable
    /// describe what was loaded from it, and the frame fields are set independently of both.
    /// </summary>
    public class ModelForceValuesSource
        : IElementValueSource
    {
        /// <summary>
        /// Full path of the force file, which is the stub path with its extension replaced, or null
        /// when no database is chosen. SetDatabase compares it case-insensitively, and Update
        /// returns at once while it is null.
        /// </summary>
        private string databaseFileName;
        /// <summary>
        /// Loaded database, or null when the file is missing, its header failed to read, its
        /// constructor threw, or it was deleted since loading. Every query checks it for null
        /// before use.
        /// </summary>
        private DBFFile databaseFile;
        /// <summary>
        /// This holds the last write time of the file when it was last loaded. Update compares it
        /// to detect a replaced or rewritten file.
        /// </summary>
        private DateTime lastModifiedTime;
        /// <summary>
        /// True only when the loaded file reports force ranges. Update recomputes it from
        /// databaseFile after each check, and the private helpers refuse to read while it is false.
        /// </summary>
        private bool forceDatabaseAvailable;
        /// <summary>
        /// Frame number and nodal positions from the last SetDatabaseFrameInfo call, passed
        /// unchanged to the database when values are read. Before that call they are zero and null.
        /// </summary>
        private int databaseFrameNo;
        private float[,] databaseNodalPositions;

        /// <summary>
        /// Starts with no file name, no loaded database and no frame info, so queries return null
        /// or false until SetDatabase is called.
        /// </summary>
        public ModelForceValuesSource()
        {
            this.databaseFile = null;
            this.forceDatabaseAvailable = false;
            this.databaseNodalPositions = null;
        }

        /// <summary>
        /// Raised by SetDatabase after the new file name is stored but before the old database is
        /// dropped, so handlers see the new name alongside the previous databaseFile.
        /// </summary>
        public event EventHandler DatabaseChanging;
        /// <summary>
        /// Raised when a load attempt finds the file and does not throw, even if the header failed
        /// to read. Also raised when the file is missing and when Update finds a loaded file
        /// deleted. A constructor exception raises nothing.
        /// </summary>
        public event EventHandler DatabaseChanged;
        /// <summary>
        /// Raised by SetDatabaseFrameInfo on every call, even when the frame and positions are
        /// unchanged.
        /// </summary>
        public event EventHandler DatabaseFrameChanged;

        // ---- Implements IElementValueSource ------------

        public void SetDatabase(string databaseStubName)
        {
            // Passing null while nothing is set, or a repeated name, does nothing. Any other
            // change, including clearing to null, stores the name, raises DatabaseChanging and
            // reloads. For example, switching from a stub to null drops the database and raises
            // DatabaseChanged, while passing the same stub twice does nothing the second time.
            string newDatabaseFileName = null;
            if (databaseStubName != null)
            {
                // The extension is replaced, not appended, so stubs that differ only in extension
                // resolve to the same file.
                newDatabaseFileName = System.IO.Path.ChangeExtension(databaseStubName, StringResources.LookupString(1233764175));
            }
            // Staying without a database is not a change, so no events are raised.
            if (newDatabaseFileName == null && databaseFileName == null)
            {
                return;
            }
            // The comparison ignores case, so a stub differing only in letter case keeps the
            // loaded database without reloading.
            if (newDatabaseFileName != null
            &&  newDatabaseFileName.Equals(databaseFileName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // The name is stored before the events so that handlers and UpdateDatabase both see
            // the new target.
            databaseFileName = newDatabaseFileName;
            FireEvent(DatabaseChanging);
            // UpdateDatabase clears databaseFile before it tries the new file, so a failed load
            // leaves no database rather than the previous one.
            UpdateDatabase();
        }

        /// <summary>
        /// Only stores the values and raises the event; nothing is read from the database here. The
        /// next GetElementForceValues call uses them.
        /// </summary>
        public void SetDatabaseFrameInfo(int frameNo, float[,] nodalPositions)
        {
            databaseFrameNo = frameNo;
            databaseNodalPositions = nodalPositions;
            FireEvent(DatabaseFrameChanged);
        }

        /// <summary>
        /// Unlike the range and value queries, this does not call Update, so the answer reflects
        /// the database state as of the last load or Update call.
        /// </summary>
        public bool ElementForceVariableAvailable(ElementColourChoice choice)
        {
            if (choice == ElementColourChoice.NoColour)
            {
                return true;  // Just means "no colour".
            }
            bool available = false;
            // The A and B variants of a choice ask about the same force kind. Bending stress
            // serves all four axial bending Y and Z choices, and the von Mises stress serves both
            // axial bending resultance choices.
            switch (choice)
            {
                case ElementColourChoice.ForceAxialA:
                    available = IsElementForceValid(DBExplicitElementForce.axialForce);
                    break;
                case ElementColourChoice.ForceAxialB:
                    available = IsElementForceValid(DBExplicitElementForce.axialForce);
                    break;
                case ElementColourChoice.ForceShearZA:
                    available = IsElementForceValid(DBExplicitElementForce.zShearForce);
                    break;
                case ElementColourChoice.ForceShearYA:
                    available = IsElementForceValid(DBExplicitElementForce.yShearForce);
                    break;
                case ElementColourChoice.ForceEffAxTensionA:
                    available = IsElementForceValid(DBExplicitElementForce.effectiveTension);
                    break;
                case ElementColourChoice.ForceTorsionA:
                    available = IsElementForceValid(DBExplicitElementForce.torque);
                    break;
                case ElementColourChoice.ForceBendingYA:
                    available = IsElementForceValid(DBExplicitElementForce.yBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingZA:
                    available = IsElementForceValid(DBExplicitElementForce.zBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingResultanceA:
                    available = IsElementForceValid(DBDerivedElementForce.resultantBendingMoment);
                    break;
                case ElementColourChoice.ForceAxialBendingYA:
                    available = IsElementForceValid(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingYB:
                    available = IsElementForceValid(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingZA:
                    available = IsElementForceValid(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingZB:
                    available = IsElementForceValid(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingResultanceA:
                    available = IsElementForceValid(DBDerivedElementForce.maxVonMisesStress);
                    break;
                case ElementColourChoice.ForceAxialBendingResultanceB:
                    available = IsElementForceValid(DBDerivedElementForce.maxVonMisesStress);
                    break;
                case ElementColourChoice.ForceEffAxTensionB:
                    available = IsElementForceValid(DBExplicitElementForce.effectiveTension);
                    break;
                case ElementColourChoice.ForceShearZB:
                    available = IsElementForceValid(DBExplicitElementForce.zShearForce);
                    break;
                case ElementColourChoice.ForceShearYB:
                    available = IsElementForceValid(DBExplicitElementForce.yShearForce);
                    break;
                case ElementColourChoice.ForceTorsionB:
                    available = IsElementForceValid(DBExplicitElementForce.torque);
                    break;
                case ElementColourChoice.ForceBendingYB:
                    available = IsElementForceValid(DBExplicitElementForce.yBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingZB:
                    available = IsElementForceValid(DBExplicitElementForce.zBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingResultanceB:
                    available = IsElementForceValid(DBDerivedElementForce.resultantBendingMoment);
                    break;
                // Any choice not listed is reported unavailable.
                default:
                    break;
            }
		    return available;
        }

        /// <summary>
        /// Returns the title of the force kind behind a choice. It needs no loaded database, so
        /// titles are available even when values are not.
        /// </summary>
        public string GetElementForceDescription(ElementColourChoice elementColourChoice)
        {
            if (elementColourChoice == ElementColourChoice.NoColour)
            {
                return null;  // Just means "no colour".
            }
		    switch (elementColourChoice)
		    {
			case ElementColourChoice.ForceAxialA:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.axialForce);
			case ElementColourChoice.ForceAxialB:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.axialForce);
			case ElementColourChoice.ForceShearZA:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.zShearForce);
			case ElementColourChoice.ForceShearYA:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.yShearForce);
			case ElementColourChoice.ForceEffAxTensionA:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.effectiveTension);
			case ElementColourChoice.ForceTorsionA:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.torque);
			case ElementColourChoice.ForceBendingYA:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.yBendingMoment);
			case ElementColourChoice.ForceBendingZA:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.zBendingMoment);
			case ElementColourChoice.ForceBendingResultanceA:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.resultantBendingMoment);
			case ElementColourChoice.ForceAxialBendingYA:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
			case ElementColourChoice.ForceAxialBendingYB:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
			case ElementColourChoice.ForceAxialBendingZA:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
			case ElementColourChoice.ForceAxialBendingZB:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
            case ElementColourChoice.ForceAxialBendingResultanceA:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.maxVonMisesStress);
            case ElementColourChoice.ForceAxialBendingResultanceB:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.maxVonMisesStress);
			case ElementColourChoice.ForceEffAxTensionB:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.effectiveTension);
			case ElementColourChoice.ForceShearZB:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.zShearForce);
			case ElementColourChoice.ForceShearYB:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.yShearForce);
			case ElementColourChoice.ForceTorsionB:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.torque);
			case ElementColourChoice.ForceBendingYB:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.yBendingMoment);
			case ElementColourChoice.ForceBendingZB:
                return DBElementForceTitle.GetTitle(DBExplicitElementForce.zBendingMoment);
			case ElementColourChoice.ForceBendingResultanceB:
                return DBElementForceTitle.GetTitle(DBDerivedElementForce.resultantBendingMoment);
		    // Choices with no force kind get no title.
		    default:
			    return null;
		    }
        }

        /// <summary>
        /// Returns the unit suffix for a choice in the loaded file's unit system, so the same
        /// choice can yield different suffixes for files in different unit systems.
        /// </summary>
        public string GetElementForceUnits(ElementColourChoice elementColourChoice)
        {
            // Without a loaded database there is no unit system to format in, so null is returned.
            // Update is not called here, so this uses whatever was loaded last.
            if (elementColourChoice == ElementColourChoice.NoColour
            ||  databaseFile == null)
            {
                return null;  // Just means "no colour".
            }
            switch (elementColourChoice)
            {
                case ElementColourChoice.ForceAxialA:
                    // The suffix comes from the global Dimensions table, indexed by physical
                    // dimension and asked for its default suffix under the file's unit system.
                    return Units.Dimensions.Instance[Units.DimensionType.Force].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceAxialB:
                    return Units.Dimensions.Instance[Units.DimensionType.Force].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceShearZA:
                    return Units.Dimensions.Instance[Units.DimensionType.Force].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceShearYA:
                    return Units.Dimensions.Instance[Units.DimensionType.Force].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceEffAxTensionA:
                    return Units.Dimensions.Instance[Units.DimensionType.Force].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceTorsionA:
                    return Units.Dimensions.Instance[Units.DimensionType.Moment].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceBendingYA:
                    return Units.Dimensions.Instance[Units.DimensionType.Moment].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceBendingZA:
                    return Units.Dimensions.Instance[Units.DimensionType.Moment].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceBendingResultanceA:
                    return Units.Dimensions.Instance[Units.DimensionType.Moment].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceAxialBendingYA:
                    return Units.Dimensions.Instance[Units.DimensionType.StressPressure].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceAxialBendingYB:
                    return Units.Dimensions.Instance[Units.DimensionType.StressPressure].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceAxialBendingZA:
                    return Units.Dimensions.Instance[Units.DimensionType.StressPressure].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceAxialBendingZB:
                    return Units.Dimensions.Instance[Units.DimensionType.StressPressure].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceAxialBendingResultanceA:
                    return Units.Dimensions.Instance[Units.DimensionType.StressPressure].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceAxialBendingResultanceB:
                    return Units.Dimensions.Instance[Units.DimensionType.Curvature].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceEffAxTensionB:
                    return Units.Dimensions.Instance[Units.DimensionType.Curvature].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceShearZB:
                    return Units.Dimensions.Instance[Units.DimensionType.Curvature].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceShearYB:
                    return Units.Dimensions.Instance[Units.DimensionType.Angle].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceTorsionB:
                    // These two choices return a fixed looked-up string instead of a dimension
                    // suffix, so their text does not depend on the unit system.
                    return StringResources.LookupString(1233764178);
                case ElementColourChoice.ForceBendingYB:
                    return StringResources.LookupString(1233764178);
                case ElementColourChoice.ForceBendingZB:
                    return Units.Dimensions.Instance[Units.DimensionType.StressPressure].GetDefaultSuffix(databaseFile.UnitSystem);
                case ElementColourChoice.ForceBendingResultanceB:
                    return Units.Dimensions.Instance[Units.DimensionType.StressPressure].GetDefaultSuffix(databaseFile.UnitSystem);
                // Choices with no unit mapping get null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a flat copy of the stored range table for the choice's force kind. It returns
        /// null when the choice has no force kind or the database has no ranges.
        /// </summary>
        public float[] GetElementForceRanges(ElementColourChoice elementColourChoice)
        {
            if (elementColourChoice == ElementColourChoice.NoColour)
            {
                return null;  // Just means "no colour".
            }

            // The title is fetched only to confirm that the choice maps to a known force kind; it
            // is not part of the result.
            string title = null;
            float[,] ranges = null;
            switch (elementColourChoice)
            {
                case ElementColourChoice.ForceAxialA:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.axialForce);
                    // GetForceRanges calls Update first, so a rewritten or deleted file is picked
                    // up here.
                    ranges = GetForceRanges(DBExplicitElementForce.axialForce);
                    break;
                case ElementColourChoice.ForceAxialB:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.axialForce);
                    ranges = GetForceRanges(DBExplicitElementForce.axialForce);
                    break;
                case ElementColourChoice.ForceShearZA:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.zShearForce);
                    ranges = GetForceRanges(DBExplicitElementForce.zShearForce);
                    break;
                case ElementColourChoice.ForceShearYA:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.yShearForce);
                    ranges = GetForceRanges(DBExplicitElementForce.yShearForce);
                    break;
                case ElementColourChoice.ForceEffAxTensionA:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.effectiveTension);
                    ranges = GetForceRanges(DBExplicitElementForce.effectiveTension);
                    break;
                case ElementColourChoice.ForceTorsionA:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.torque);
                    ranges = GetForceRanges(DBExplicitElementForce.torque);
                    break;
                case ElementColourChoice.ForceBendingYA:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.yBendingMoment);
                    ranges = GetForceRanges(DBExplicitElementForce.yBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingZA:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.zBendingMoment);
                    ranges = GetForceRanges(DBExplicitElementForce.zBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingResultanceA:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.resultantBendingMoment);
                    ranges = GetForceRanges(DBDerivedElementForce.resultantBendingMoment);
                    break;
                case ElementColourChoice.ForceAxialBendingYA:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
                    ranges = GetForceRanges(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingYB:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
                    ranges = GetForceRanges(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingZA:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
                    ranges = GetForceRanges(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingZB:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.bendingStress);
                    ranges = GetForceRanges(DBDerivedElementForce.bendingStress);
                    break;
                case ElementColourChoice.ForceAxialBendingResultanceA:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.maxVonMisesStress);
                    ranges = GetForceRanges(DBDerivedElementForce.maxVonMisesStress);
                    break;
                case ElementColourChoice.ForceAxialBendingResultanceB:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.maxVonMisesStress);
                    ranges = GetForceRanges(DBDerivedElementForce.maxVonMisesStress);
                    break;
                case ElementColourChoice.ForceEffAxTensionB:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.effectiveTension);
                    ranges = GetForceRanges(DBExplicitElementForce.effectiveTension);
                    break;
                case ElementColourChoice.ForceShearZB:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.zShearForce);
                    ranges = GetForceRanges(DBExplicitElementForce.zShearForce);
                    break;
                case ElementColourChoice.ForceShearYB:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.yShearForce);
                    ranges = GetForceRanges(DBExplicitElementForce.yShearForce);
                    break;
                case ElementColourChoice.ForceTorsionB:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.torque);
                    ranges = GetForceRanges(DBExplicitElementForce.torque);
                    break;
                case ElementColourChoice.ForceBendingYB:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.yBendingMoment);
                    ranges = GetForceRanges(DBExplicitElementForce.yBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingZB:
                    title = DBElementForceTitle.GetTitle(DBExplicitElementForce.zBendingMoment);
                    ranges = GetForceRanges(DBExplicitElementForce.zBendingMoment);
                    break;
                case ElementColourChoice.ForceBendingResultanceB:
                    title = DBElementForceTitle.GetTitle(DBDerivedElementForce.resultantBendingMoment);
                    ranges = GetForceRanges(DBDerivedElementForce.resultantBendingMoment);
                    break;
                default:
                    break;
            }
            // A missing file, missing ranges and a failed load all give null ranges, so callers
            // cannot tell these cases apart.
            if (ranges == null || title == null)
            {
                return null;
            }

            // The table is expected to have two rows, and the assertion checks this only in debug
            // builds.
            int max = ranges.GetLength(0);
            Debug.Assert(max == 2);
            int mode = ranges.GetLength(1);
            int i = 0;
            // Rows are copied one after another, so entry [j,k] lands at index j*mode + k. For a
            // 2x3 table the result is [r00, r01, r02, r10, r11, r12].
            float[] result = new float[max*mode];
            for (int j = 0; j < max; j++)
            {
                for (int k = 0; k < mode; k++)
                {
                    result[i] = ranges[j,k];
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the per-element values of the chosen force kind for the stored frame and nodal
        /// positions, flattened to one array. It returns null when there is nothing to show.
        /// </summary>
        public float[] GetElementForceValues(ElementColourChoice elementColourChoice)
        {
            if (elementColourChoice == ElementColourChoice.NoColour)
            {
                return null;  // Just means "no colour".
            }

            float[,] forces = null;
            switch (elementColourChoice)
            {
                case ElementColourChoice.ForceAxialA:
                    // The stored frame number and positions are passed on as the last
                    // SetDatabaseFrameInfo call set them; this method does not check them.
                    forces = GetForceValues(DBExplicitElementForce.axialForce, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceAxialB:
                    forces = GetForceValues(DBExplicitElementForce.axialForce, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceShearZA:
                    forces = GetForceValues(DBExplicitElementForce.zShearForce, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceShearYA:
                    forces = GetForceValues(DBExplicitElementForce.yShearForce, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceEffAxTensionA:
                    forces = GetForceValues(DBExplicitElementForce.effectiveTension, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceTorsionA:
                    forces = GetForceValues(DBExplicitElementForce.torque, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceBendingYA:
                    forces = GetForceValues(DBExplicitElementForce.yBendingMoment, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceBendingZA:
                    forces = GetForceValues(DBExplicitElementForce.zBendingMoment, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceBendingResultanceA:
                    forces = GetForceValues(DBDerivedElementForce.resultantBendingMoment, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceAxialBendingYA:
                    forces = GetForceValues(DBDerivedElementForce.bendingStress, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceAxialBendingYB:
                    forces = GetForceValues(DBDerivedElementForce.bendingStress, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceAxialBendingZA:
                    forces = GetForceValues(DBDerivedElementForce.bendingStress, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceAxialBendingZB:
                    forces = GetForceValues(DBDerivedElementForce.bendingStress, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceAxialBendingResultanceA:
                    forces = GetForceValues(DBDerivedElementForce.maxVonMisesStress, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceAxialBendingResultanceB:
                    forces = GetForceValues(DBDerivedElementForce.maxVonMisesStress, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceEffAxTensionB:
                    forces = GetForceValues(DBExplicitElementForce.effectiveTension, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceShearZB:
                    forces = GetForceValues(DBExplicitElementForce.zShearForce, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceShearYB:
                    forces = GetForceValues(DBExplicitElementForce.yShearForce, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceTorsionB:
                    forces = GetForceValues(DBExplicitElementForce.torque, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceBendingYB:
                    forces = GetForceValues(DBExplicitElementForce.yBendingMoment, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceBendingZB:
                    forces = GetForceValues(DBExplicitElementForce.zBendingMoment, databaseFrameNo, databaseNodalPositions);
                    break;
                case ElementColourChoice.ForceBendingResultanceB:
                    forces = GetForceValues(DBDerivedElementForce.resultantBendingMoment, databaseFrameNo, databaseNodalPositions);
                    break;
                default:
                    break;
            }
            // result stays null when the choice has no force kind or the helper found no usable
            // database.
            float[] result = null;
            if (forces != null)
            {
                int max = forces.GetLength(0);
                int mode = forces.GetLength(1);
                int i = 0;
                // Flattened row by row as in GetElementForceRanges: entry [j,k] goes to index
                // j*mode + k. A 4x2 table gives 8 values with [3,1] at index 7, and an empty table
                // yields an empty array, not null.
                result = new float[max * mode];
                for (int j = 0; j < max; j++)
                {
                    for (int k = 0; k < mode; k++)
                    {
                        result[i] = forces[j, k];
                        i++;
                    }
                }
            }
            return result;
        }

        // ---- Internal Routines and Data ---------------

        private bool IsElementForceValid(DBExplicitElementForce explicitForce)
        {
            // A missing file and a file without force ranges both count as unavailable before the
            // database is asked about the particular force.
            if (databaseFile == null || !forceDatabaseAvailable)
            {
                return false;
            }
            return databaseFile.ValuesAvailable(explicitForce);
        }

        /// <summary>
        /// Same rule as the explicit overload, for forces the database derives.
        /// </summary>
        private bool IsElementForceValid(DBDerivedElementForce derivedForce)
        {
            if (databaseFile == null || !forceDatabaseAvailable)
            {
                return false;
            }
            return databaseFile.ValuesAvailable(derivedForce);
        }

        /// <summary>
        /// Refreshes through Update before reading, so the table comes from the current file.
        /// Returns null when no usable database remains after the refresh.
        /// </summary>
        private float[,] GetForceRanges(DBExplicitElementForce explicitForce)
        {
            Update();
            if (databaseFile == null || !forceDatabaseAvailable)
            {
                return null;
            }
            return databaseFile.GetForceRanges(explicitForce);
        }

        /// <summary>
        /// Derived-force counterpart of the overload above, with the same refresh and null rule.
        /// </summary>
        private float[,] GetForceRanges(DBDerivedElementForce derivedForce)
        {
            Update();
            if (databaseFile == null || !forceDatabaseAvailable)
            {
                return null;
            }
            return databaseFile.GetForceRanges(derivedForce);
        }

        /// <summary>
        /// Refreshes through Update, then asks the database for the values of one frame, handing
        /// frameNo and nodalPositions over unchanged.
        /// </summary>
        private float[,] GetForceValues(DBExplicitElementForce explicitForce, int frameNo, float[,] nodalPositions)
        {
            Update();
            if (databaseFile == null || !forceDatabaseAvailable)
            {
                return null;
            }
            return databaseFile.GetForceValues(explicitForce, frameNo, nodalPositions);
        }

        /// <summary>
        /// Derived-force counterpart, with the same refresh, the same null rule and the same
        /// pass-through of frame and positions.
        /// </summary>
        private float[,] GetForceValues(DBDerivedElementForce derivedForce, int frameNo, float[,] nodalPositions)
        {
            Update();
            if (databaseFile == null || !forceDatabaseAvailable)
            {
                return null;
            }
            return databaseFile.GetForceValues(derivedForce, frameNo, nodalPositions);
        }

        /// <summary>
        /// Loads databaseFileName from scratch, replacing any previous database. It is reached from
        /// SetDatabase when the name changes and from Update when the file's stamp changes.
        /// </summary>
        private void UpdateDatabase()
        {
            databaseFile = null;  // If database file exists, it will be reconstructed (later).

            // A null name or an absent file ends here with no database. DatabaseChanged is still
            // raised so listeners drop what they showed, and the stored stamp is left as it was.
            if (databaseFileName == null || !System.IO.File.Exists(databaseFileName))
            {
                Debug.WriteLine("No database file found at '" + databaseFileName + "', can't construct database");
                FireEvent(DatabaseChanged);
                return;
            }
            try
            {
                // The last write time is stored as the change stamp. Update compares against the
                // same property, so a file is seen as new when it is recreated or rewritten.
                lastModifiedTime = System.IO.File.GetLastWriteTime(databaseFileName);
                // Constructing DBFFile opens and reads the file. Any exception jumps to the catch
                // below with databaseFile still null.
                DBFFile newDatabaseFile = new DBFFile(databaseFileName);
                // A file whose header could not be read is not kept, but DatabaseChanged is still
                // raised below because the load attempt finished.
                if (newDatabaseFile.HeaderReadSuccessfully)
                {
                    // The flag is set before databaseFile is published, so both describe the same
                    // file when the event fires.
                    forceDatabaseAvailable = newDatabaseFile.ForceRangesAvailable();
                    databaseFile = newDatabaseFile;
                    Debug.WriteLine("Database '" + databaseFileName + "' created");
                }
                // Raised both for a successful load and for a file whose header failed to read; in
                // the second case listeners find databaseFile null.
                FireEvent(DatabaseChanged);
            }
            catch
            {
                // We couldn't really open the file. No database.
                Debug.WriteLine("Error in openning '" + databaseFileName + "', can't construct database");
            }
        }

        /// <summary>
        /// Public refresh that keeps databaseFile in step with the file on disk, using the last
        /// write time as the change test. The private range and value helpers call it before every
        /// read, so it runs on each such query.
        /// </summary>
        public void Update()
        {
            // With no file chosen there is nothing to check, and forceDatabaseAvailable is left
            // untouched.
            if (databaseFileName == null)
            {
                return;
            }
            // With no open file this retries the load only when the file exists and its stamp
            // differs from the one last seen, so repeated queries do not raise DatabaseChanged.
            // While the file is absent the stamp is forgotten, so a file put back with its old
            // stamp is loaded again.
            if (databaseFile == null)
            {
                if (!System.IO.File.Exists(databaseFileName))
                {
                    lastModifiedTime = DateTime.MinValue;
                }
                else if (System.IO.File.GetLastWriteTime(databaseFileName) != lastModifiedTime)
                {
                    // UpdateDatabase records the new stamp before it builds the database, so a
                    // file that fails to load is not retried until it is written again.
                    UpdateDatabase();
                }
            }
            else if (!System.IO.File.Exists(databaseFileName))
            {
                // We had a database, but the file is now deleted.
                databaseFile = null;
                // The stamp is kept here and is reset only on a later Update that still finds the
                // file absent.
                FireEvent(DatabaseChanged);
            }
            else if (System.IO.File.GetLastWriteTime(databaseFileName) != lastModifiedTime)
            {
                // Database has changed, we need to recompute it.
                UpdateDatabase();
            }
            // The flag is recomputed on every call, even when nothing reloaded, so it tracks the
            // current database.
            if (databaseFile == null)
            {
                forceDatabaseAvailable = false;
            }
            else
            {
                // A loaded file that lacks force ranges stays loaded, so units still resolve while
                // the availability, range and value queries report nothing.
                forceDatabaseAvailable = databaseFile.ForceRangesAvailable();
            }
        }

        /// <summary>
        /// Invokes the handler list synchronously, with this instance as sender and new empty
        /// EventArgs. A null event, meaning no subscribers, is skipped.
        /// </summary>
        private void FireEvent(EventHandler theEvent)
        {
            // The event is passed in as a parameter, so the null check and the call use the same
            // delegate value even if subscribers change in between.
            if (theEvent != null)
            {
                EventArgs args = new EventArgs();
                theEvent(this, args);
            }
        }
    }
}
