using System;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver.Seabed
{
    /// <summary>
    /// This class provide accessibility to a seabed file stored within a <see cref="Database.DBMFile" />.
    /// </summary>
    public class DBSeabedFile : SeabedFile
    {
        /// <summary>
        /// Constructs an instance from the seabed file specified by <paramref name="filePath" />.
        /// </summary>
        /// <param name="filePath">Path to the database file.</param>
        public DBSeabedFile(string filePath) : 
            base(SeabedFile.SeabedType.Type2D, 0L)
        {
            Load(filePath);
        }

        /// <inheritdoc />
        public override void Load(string filePath)
        {
            var file = new Database.DBMFile(filePath);
            if (!file.HeaderReadSuccessfully)
            {
                if (file.Exists)
                {
                    _errorCode = ERROR_READ;
                    return;
                }
                _errorCode = ERROR_NO_FILE;
                return;
            }

            // We also need to make sure the database actually contain seabed files of the
            // given type.
            long startOfSeabeds = file.GetOffsetToFirstBinarySeabedFile();
            if (startOfSeabeds < 0)
            {
                // Invalid database, but it exists...
                _errorCode = ERROR_READ;
                return;
            }

            // Otherwise, assume pointer to seabed data file good. It will tell you if it fails.
            BaseOffset = startOfSeabeds;

            // And we can now do our standard loading as if we have a standard seabed file.
            base.Load(filePath);
        }

        private const string Error_SaveMethodNotSupported = "A seabed held in a motions database cannot be saved.";

        /// <inheritdoc />
        public override int Save(string filePath = null)
        {
            throw new System.NotSupportedException(
                Error_SaveMethodNotSupported);
        }
    }
}
