using System;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// An instance of this class is used once during an import of a mesh
    /// definition from a motions database. It is used to support the main
    /// model import process.
    /// </summary>
    public class DBMMeshDef
    {
        private BRANELOR.Cyrarex.RKSolver.Database.DBMFile _dbFile;

        /// <summary>
        /// The constructor for this class sets up the parameter of
        /// the database to work with.
        /// </summary>
        /// <param name="dbFile">The database to use</param>
        public DBMMeshDef(BRANELOR.Cyrarex.RKSolver.Database.DBMFile dbFile)
        {
            // A database file is required. Null fails at construction rather than later in
            // Generate.
            if (dbFile == null) throw new System.InvalidOperationException();
            this._dbFile = dbFile;
        }

        /// <summary>
        /// Generate statements from database into model description argument
        /// </summary>
        public void Generate(IModelDescription ModelDesc)
        {
            if (this._dbFile == null) return;
            // Model statements are built only from the first frame of the database.
            this._dbFile.GenerateModelStatementsFrom1stFrame(ModelDesc);
        }
    }
}
