/*
 * Collects user-defined vessel and body profiles from a keyword file and later generates them into
 * a model description. The constructor reads at once: the first BODY and VESSEL USERDEF_PROFILE
 * keywords are each split into groups of entries. Each group that gives a full centre coordinate
 * becomes a UserDefProfile, and bodies are stored ahead of vessels. Generate then reserves
 * auxiliary numbering after the tracker's current maxima and asks each stored profile to generate
 * itself.
 */
using BRANELOR.Cyrarex.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class ProfilesDef
    {
        /// <summary>
        /// Filled only during construction; Generate walks it in stored order.
        /// </summary>
        List<UserDefProfile> _upfList;
        ModelCountTracker _modelTracker;

        public ProfilesDef(KeywordFileStorage FileStore, ModelCountTracker modelTracker, string KeywordFilePath)
        {
            _upfList = new List<UserDefProfile>();
            _modelTracker = modelTracker;
            Read(FileStore, KeywordFilePath);
        }



        /// <summary>
        /// Either keyword may be absent; only the ones found are read, and with neither the list
        /// stays empty.
        /// </summary>
        private void Read(KeywordFileStorage ks, string KeywordFilePath)
        {
            KeywordStorage k_body = ks.FindFirstKeywordStorage("BODY", "USERDEF_PROFILE");
            KeywordStorage k_vsl = ks.FindFirstKeywordStorage("VESSEL", "USERDEF_PROFILE");

            if (k_body == null && k_vsl == null)
                return;

            if (k_body != null)
                ReadBodyDefinition(k_body, KeywordFilePath);

            if (k_vsl != null)
                ReadVesselDefinition(k_vsl, KeywordFilePath);
        }

        /// <summary>
        /// Entries from all matched lines form one stream, and a FIXED_HANGOFF_PROFILES entry that
        /// arrives while the current group already has one closes that group. Entries seen before
        /// the first marker join the first group, and a repeated name within a group keeps only its
        /// last value. For the stream FIXED_HANGOFF_PROFILES, XCOORDINATE, FIXED_HANGOFF_PROFILES,
        /// XCOORDINATE, the first group is passed as profile 1 when the second marker arrives, and
        /// the second group as profile 2 after the loop.
        /// </summary>
        private void ReadVesselDefinition(KeywordStorage k_vsl, string KeywordFilePath)
        {
            if (k_vsl == null)
                return;

            var lines = k_vsl.GetMatchedLineList();

            Dictionary<string, KeywordEntryStorage> entries = new Dictionary<string, KeywordEntryStorage>();

            // Numbers count groups, not stored profiles, so a group skipped for lacking
            // coordinates still uses up its number.
            int profileNumber = 0;
            foreach (var line in lines)
                foreach (var entry in line.Content)
                {
                    string name = entry.EntrySyntax.Name;
                    if (name == "FIXED_HANGOFF_PROFILES" && entries.ContainsKey("FIXED_HANGOFF_PROFILES")) // profile is done
                    {
                        profileNumber += 1;
                        SetVesselDefinition(entries, KeywordFilePath, profileNumber);

                        entries.Clear();
                    }

                    entries[name] = entry;
                }

            // The trailing group is flushed only if it holds the marker; a stream with no marker
            // at all adds nothing.
            if (entries.ContainsKey("FIXED_HANGOFF_PROFILES"))
            {
                profileNumber += 1;
                SetVesselDefinition(entries, KeywordFilePath, profileNumber);
            }
        }
        /// <summary>
        /// Builds one vessel profile from a group; without all three coordinates nothing is added.
        /// </summary>
        private void SetVesselDefinition(Dictionary<string, KeywordEntryStorage> entries, string KeywordFilePath, int profileNumber)
        {
            string dataSource = null;
            string fileName = null;

            Vector3D? size = null;
            Vector3D? newCenter = null;

            string surfaceInteraction = null;

            if (entries.ContainsKey("FILESOURCE"))
            {
                dataSource = entries["FILESOURCE"].EvaluatedValue;
                // The file name is resolved relative to the keyword file only when FILESOURCE
                // equals FILENAME, ignoring case; otherwise it stays null.
                if (!string.IsNullOrEmpty(dataSource) && dataSource.Equals("FILENAME", StringComparison.OrdinalIgnoreCase))
                    if (entries.ContainsKey("FILENAME"))
                        fileName = BRANELOR.Cyrarex.Util.IO.CommonOperations.ResolveFileRelativeFilePath(entries["FILENAME"].EvaluatedValue, KeywordFilePath);
            }

            // Size is set only when L, W and H all have numeric values, and it is stored in that
            // order as X, Y and Z.
            if (entries.ContainsKey("L"))
                if (entries["L"].EvaluatedValueAsFloat != null && entries.ContainsKey("W"))
                    if (entries["W"].EvaluatedValueAsFloat != null && entries.ContainsKey("H"))
                        if (entries["H"].EvaluatedValueAsFloat != null)
                            size = new Vector3D((float)entries["L"].EvaluatedValueAsFloat, (float)entries["W"].EvaluatedValueAsFloat, (float)entries["H"].EvaluatedValueAsFloat);


            if (entries.ContainsKey("XCOORDINATE"))
                if (entries["XCOORDINATE"].EvaluatedValueAsFloat != null && entries.ContainsKey("YCOORDINATE"))
                    if (entries["YCOORDINATE"].EvaluatedValueAsFloat != null && entries.ContainsKey("ZCOORDINATE"))
                        if (entries["ZCOORDINATE"].EvaluatedValueAsFloat != null)
                        {
                            newCenter = new Vector3D((float)entries["XCOORDINATE"].EvaluatedValueAsFloat, (float)entries["YCOORDINATE"].EvaluatedValueAsFloat, (float)entries["ZCOORDINATE"].EvaluatedValueAsFloat);
                        }

            if (newCenter == null)
                return;

            if (entries.ContainsKey("FRICTION"))
                surfaceInteraction = entries["FRICTION"].EvaluatedValue;

            // Vessel profiles pass the FRICTION text where bodies pass their name, with a rotation
            // of 0 and no orientation.
            _upfList.Add(new UserDefProfile(dataSource, fileName, UserDefProfile.Type.VESSEL, profileNumber, surfaceInteraction, size, newCenter.Value, 0, null));
        }

        /// <summary>
        /// Uses the same grouping as the vessel reader, but each BODY entry marks a new profile,
        /// and that entry's value becomes the body name.
        /// </summary>
        private void ReadBodyDefinition(KeywordStorage k_body, string KeywordFilePath)
        {
            if (k_body == null)
                return;

            var lines = k_body.GetMatchedLineList();

            Dictionary<string, KeywordEntryStorage> entries = new Dictionary<string, KeywordEntryStorage>();

            int profileNumber = 0;
            foreach (var line in lines)
                foreach (var entry in line.Content)
                {
                    string name = entry.EntrySyntax.Name;
                    if (name == "BODY" && entries.ContainsKey("BODY")) // profile is done
                    {
                        profileNumber += 1;
                        SetBodyDefinition(entries, KeywordFilePath, profileNumber);

                        entries.Clear();
                    }

                    entries[name] = entry;
                }

            if (entries.ContainsKey("BODY"))
            {
                profileNumber += 1;
                SetBodyDefinition(entries, KeywordFilePath, profileNumber);
            }
        }
        private void SetBodyDefinition(Dictionary<string, KeywordEntryStorage> entries, string KeywordFilePath, int profileNumber)
        {
            string bodyName = null;

            // A group lacking a BODY entry is skipped, although ReadBodyDefinition only passes
            // groups that hold one.
            if (entries.ContainsKey("BODY"))
                bodyName = entries["BODY"].EvaluatedValue;
            else
                return;
            string dataSource = null;
            string fileName = null;

            if (entries.ContainsKey("FILESOURCE"))
            {
                dataSource = entries["FILESOURCE"].EvaluatedValue;
                // Quotes are stripped from the file name before it is resolved against the keyword
                // file's path.
                if (!string.IsNullOrEmpty(dataSource) && dataSource.Equals("FILENAME", StringComparison.OrdinalIgnoreCase))
                    if (entries.ContainsKey("FILENAME"))
                        fileName = BRANELOR.Cyrarex.Util.IO.CommonOperations.ResolveFileRelativeFilePath(BRANELOR.Cyrarex.Util.IO.CommonOperations.StripQuotes(entries["FILENAME"].EvaluatedValue, true), KeywordFilePath);
            }

            Vector3D? size = null;
            Vector3D? orientation = null;

            if (entries.ContainsKey("L"))
                if (entries["L"].EvaluatedValueAsFloat != null && entries.ContainsKey("W"))
                    if (entries["W"].EvaluatedValueAsFloat != null && entries.ContainsKey("H"))
                        if (entries["H"].EvaluatedValueAsFloat != null)
                            size = new Vector3D((float)entries["L"].EvaluatedValueAsFloat, (float)entries["W"].EvaluatedValueAsFloat, (float)entries["H"].EvaluatedValueAsFloat);

            // Orientation exists only when YAWANGLE has a value. It is stored as (yaw, pitch,
            // roll), with a missing or non-numeric pitch or roll taken as 0; for example, a yaw of
            // 90 alone gives (90, 0, 0).
            if (entries.ContainsKey("YAWANGLE"))
                if (entries["YAWANGLE"].EvaluatedValueAsFloat != null)
                {
                    double pitchAngle = (float?)(entries.ContainsKey("PITCHANGLE") ? entries["PITCHANGLE"].EvaluatedValueAsFloat : 0) ?? 0;
                    double rollAngle = (float?)(entries.ContainsKey("ROLLANGLE") ? entries["ROLLANGLE"].EvaluatedValueAsFloat : 0) ?? 0;
                    double yawAngle = (float)entries["YAWANGLE"].EvaluatedValueAsFloat;

                    orientation = new Vector3D(yawAngle, pitchAngle, rollAngle);
                }

            Vector3D? newCenter = null;

            if (entries.ContainsKey("XCOORDINATE"))
                if (entries["XCOORDINATE"].EvaluatedValueAsFloat != null && entries.ContainsKey("YCOORDINATE"))
                    if (entries["YCOORDINATE"].EvaluatedValueAsFloat != null && entries.ContainsKey("ZCOORDINATE"))
                        if (entries["ZCOORDINATE"].EvaluatedValueAsFloat != null)
                        {
                            newCenter = new Vector3D((float)entries["XCOORDINATE"].EvaluatedValueAsFloat, (float)entries["YCOORDINATE"].EvaluatedValueAsFloat, (float)entries["ZCOORDINATE"].EvaluatedValueAsFloat);
                        }

            if (newCenter == null)
                return;

            // A missing or non-numeric ROTATION gives 0.
            double rotation = (float?)(entries.ContainsKey("ROTATION") ? entries["ROTATION"].EvaluatedValueAsFloat : 0) ?? 0;

            _upfList.Add(new UserDefProfile(dataSource, fileName, UserDefProfile.Type.BODY, profileNumber, bodyName, size, newCenter.Value, rotation, orientation));
        }

        /// <summary>
        /// Does nothing when no profile was read. Otherwise the next auxiliary node, element and
        /// panel numbers are registered as one past the tracker's maxima (a maximum node number of
        /// 120 gives 121). Each profile then generates with the shared tracker and option.
        /// </summary>
        public void Generate(IModelDescription ModelDesc, ProfileGenOption genOption)
        {
            if (_upfList == null || _upfList.Count < 1) return;
            // next node number = current max aux number + 1
            ModelDesc.AddUserAuxGenInfo(_modelTracker.MaxAuxNodeNumber + 1, _modelTracker.MaxAuxElementNumber + 1, _modelTracker.MaxAuxPanelNumber + 1);

            foreach (UserDefProfile u in _upfList)
            {
                u.Generate(ModelDesc, _modelTracker, genOption);
            }
        }
    }
}
