/*
 * Tests the data model classes built on the keyword core, together with project folders, element
 * force results, calls into the native wave library and hashing helpers. The native wave tests
 * read back a record of calls kept inside the loaded library through four imported functions, and
 * each test resets that record and reads it while holding a shared lock. The force-source tests
 * write a results file with the DbImage helper from RKSolverTests and then point the source at it.
 * The project-folder tests drive the folder model by raising ProjectManager's folder events by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.DataModels.FileModels;
using BRANELOR.Cyrarex.DynDispImage;
using BRANELOR.Cyrarex.Units;
using Xunit;

// The keyword parser loads its template rules once, on first use, without a lock
// (KeywordTemplateInfo.LoadRules): test classes that parse keyword files at the same time see the
// rules half loaded. The tests therefore run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyrarex.Tests
{
    /// <summary>
    /// The data models (009) under Mono: keyword file model, project folder models, element force
    /// source, wave data sent to the wave library stand-in (stubs/branelor_vw), hashing helpers.
    /// </summary>
    public class DataModelsTests
    {
        /// <summary>
        /// Calling this clears the library's call record, so later reads see only the calls of the
        /// current test.
        /// </summary>
        [DllImport("branelor_vw.dll")] private static extern void vw_stub_reset();
        [DllImport("branelor_vw.dll")] private static extern int vw_stub_call_count();
        /// <summary>
        /// The name of the i-th recorded call comes back as a pointer to an ANSI string owned by
        /// the library; vw_stub_call_double gives the k-th double argument of that call.
        /// </summary>
        [DllImport("branelor_vw.dll")] private static extern IntPtr vw_stub_call_name(int i);
        [DllImport("branelor_vw.dll")] private static extern double vw_stub_call_double(int i, int k);

        /// <summary>
        /// The call record is process-wide state in the native library; holding this lock keeps
        /// each reset, run and read-back together.
        /// </summary>
        private static readonly object NativeRecord = new object();

        private static List<string> CallNames()
        {
            // The count is read once, and each name is copied into a managed string.
            return Enumerable.Range(0, vw_stub_call_count()).Select(i => Marshal.PtrToStringAnsi(vw_stub_call_name(i))).ToList();
        }

        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dm_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void KeywordFileModel_MissingFile_GivesOneErrorAndStaysInvalid()
        {
            // The model reads its file when it is constructed, so a missing file is reported at
            // once as a single error.
            var file = new KeywordFileDM(Path.Combine(TempDir(), "absent.dat"));

            Assert.Single(file.OutputMessages);
            Assert.Equal(IssueDM.Levels.Error, file.OutputMessages[0].Level);
            Assert.NotEqual(ModelStates.Valid, file.State);
        }

        [Fact]
        public void KeywordDocument_LinesSectionsAndPartEdits()
        {
            string text = "C Sample\n$Input\n*TITLE\n Mooring line check\n$GEOMETRY\n*LINE\n L1, 100, DIA=0.5\n L2, 250mm";
            KeywordFileStorage storage = KeywordParser.KeywordFileStorageFromText(text.Split('\n').Select(l => Tuple.Create(l, false)).ToList(), UnitSystem.SI);
            var document = new KeywordDocumentDM(storage, null);

            // Sections are named without their '$'.
            Assert.Equal(new[] { "Input", "GEOMETRY" }, document.Children.OfType<KeywordDocumentSectionDM>().Select(s => s.Name));
            Assert.Equal(KeywordLineTypes.Comment, document.GetLine(1).LineType);
            Assert.Equal(KeywordLineTypes.Section, document.GetLine(2).LineType);
            Assert.Equal(KeywordLineTypes.Keyword, document.GetLine(6).LineType);
            // " L1, 100, DIA=0.5" splits into three parts.
            Assert.Equal(3, document.GetLine(7).Parts.Count());
            Assert.Null(document.GetLine(0));

            // Index 1 puts the new line second, straight after the first comment.
            document.InsertPartAt(1, "C inserted", UnitSystem.SI, null);
            Assert.Equal("C Sample|C inserted|$Input", string.Join("|", Lines(document).Take(3)));
            document.RemovePartAt(1, null);
            // Removing the inserted part gives back exactly the original lines.
            Assert.Equal(text.Split('\n'), Lines(document));
            // Here an index beyond the last part throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => document.RemovePartAt(10, null));
        }

        [Fact]
        public void MenuDocument_RowsAddMoveRemoveAndCellEdit()
        {
            string text = "$GEOMETRY\n*LINE\n L1, 100, DIA=0.5\n L2, 250mm";
            KeywordFileStorage storage = KeywordParser.KeywordFileStorageFromText(text.Split('\n').Select(l => Tuple.Create(l, false)).ToList(), UnitSystem.SI);
            // The one section with its one keyword gives a single section holding a single menu.
            var menus = new MenuDocumentDM(KeywordParser.MenuFileStorageFromKeywordStorage(storage, false), null);
            MenuDM lines = menus.Children.Single().Children.Single();
            Func<string> rows = () => string.Join("|", lines.Children.Select(r => r.ToCSVText(false)));

            // The columns come from the template, so Type is listed even though no line fills it.
            Assert.Equal(new[] { "Name", "Length", "Diameter", "Type" }, lines.Columns.Select(c => c.Name));
            // A row's CSV text holds only the cells the line gave, so L2 has two fields.
            Assert.Equal("L1,100,0.5|L2,250mm", rows());

            // Trace: adding gives L1, L2, L3; moving L3 to 0 gives L3, L1, L2; removing index 1
            // drops L1; then L3's second cell is set to 310.
            lines.AddRow(new[] { "L3", "300", "0.4" });
            lines.MoveRow(lines.Children[2], 0);
            lines.RemoveRow(lines.Children[1]);
            lines.Children[0].Children[1].Value = "310";

            Assert.Equal("L3,310,0.4|L2,250mm", rows());
        }

        private static string[] Lines(KeywordDocumentDM document)
        {
            return document.GetText(true).Replace("\r\n", "\n").Split('\n');
        }

        [Fact]
        public void ProjectFolder_TakesWhatItsScansFind_FindsNestedAndDropsRemoved()
        {
            string dir = TempDir();
            File.WriteAllText(Path.Combine(dir, "a.dat"), "");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "b.dat"), "");
            var folder = new ManagedFolderDM(dir);

            // What the folder's first scan hands on, then a later scan of its sub-folder.
            ProjectManager.RaiseFolderUpdated(folder.FullName, new[] { "a.dat", "sub" });
            Assert.Equal(new[] { "a.dat", "sub" }, folder.Subitems.Select(s => s.Name).OrderBy(n => n));
            // Files reported under the sub-folder's path are attached below the "sub" item.
            ProjectManager.RaiseFilesAdded(Path.Combine(dir, "sub"), new[] { "b.dat" });
            var nested = folder.FindSubItem(Path.Combine("sub", "b.dat"));
            Assert.IsType<ManagedFileDM>(nested);
            // A nested file records the folder it sits in relative to the project root.
            Assert.Equal("sub", nested.ProjectRelativeFolder);
            Assert.Null(folder.FindSubItem("missing.dat"));

            // Passing a.dat here removes that item from the folder's subitems.
            ProjectManager.RemoveHandlerToFolderUpdates(folder.FullName, new[] { "a.dat" });
            Assert.Equal(new[] { "sub" }, folder.Subitems.Select(s => s.Name));
        }

        [Fact]
        public void ProjectFolder_AddItemsRejectsMissingItem()
        {
            string dir = TempDir();
            var folder = new ManagedFolderDM(dir);

            // Adding a name that does not exist in the folder throws ArgumentException.
            Assert.Throws<ArgumentException>(() => folder.AddItems(new[] { "nothere.dat" }));
        }

        [Fact]
        public void ForceSource_WithoutDatabase_OffersOnlyNoColour()
        {
            var source = new ModelForceValuesSource();
            // The path names no existing results file, so no force data is available.
            source.SetDatabase(Path.Combine(TempDir(), "results"));

            // NoColour is always offered, and it has no description.
            Assert.True(source.ElementForceVariableAvailable(ElementColourChoice.NoColour));
            Assert.False(source.ElementForceVariableAvailable(ElementColourChoice.ForceAxialA));
            Assert.Null(source.GetElementForceValues(ElementColourChoice.ForceAxialA));
            Assert.Null(source.GetElementForceDescription(ElementColourChoice.NoColour));
            // Both ends of an element read the same quantity.
            Assert.Equal(source.GetElementForceDescription(ElementColourChoice.ForceAxialA), source.GetElementForceDescription(ElementColourChoice.ForceAxialB));
            Assert.NotEqual(source.GetElementForceDescription(ElementColourChoice.ForceAxialA), source.GetElementForceDescription(ElementColourChoice.ForceTorsionA));
        }

        [Fact]
        public void ForceSource_ReadsBothEndsOfEachElementFromTheResultsFile()
        {
            // The results database of RKSolverTests (two elements; axial force and torque), saved
            // under the stub name with the results extension the source asks for.
            string stub = Path.Combine(TempDir(), "run");
            var db = new RKSolverTests.DbImage(0, 3, 1, 12, new[] { 0, 0, 0, 0, 1, 0, 0, 1 });
            db.PutSlice(3, 0, 0, 1000f, 1500f, 2000f, 3000f, 3500f, 4000f);
            db.PutSlice(3, 0, 1, 7f, 8f, 9f, 10f, 11f, 12f);
            db.PutSlice(3, 0, 2, 0.5f, 0f, 0f, 0f, 0f);
            // The file is written under the run name with the extension the source looks for,
            // holding the header records plus three more.
            db.Save(Path.ChangeExtension(stub, StringResources.LookupString(1233764175)), RKSolverTests.DbImage.HeaderRecords + 3);
            var source = new ModelForceValuesSource();
            int changed = 0;
            source.DatabaseChanged += (s, e) => changed++;

            // Pointing the source at a readable results file raises DatabaseChanged once.
            source.SetDatabase(stub);

            Assert.Equal(1, changed);
            Assert.True(source.ElementForceVariableAvailable(ElementColourChoice.ForceAxialA));
            // Shear is not among the quantities this file holds, so it is reported as unavailable.
            Assert.False(source.ElementForceVariableAvailable(ElementColourChoice.ForceShearYA));
            Assert.Equal(new[] { 1000f, 2000f, 3000f, 4000f }, source.GetElementForceValues(ElementColourChoice.ForceAxialB));
            Assert.Equal(12f, source.GetElementForceValues(ElementColourChoice.ForceTorsionA)[3]);
            Assert.NotNull(source.GetElementForceRanges(ElementColourChoice.ForceTorsionB));
        }

        [Fact]
        public void Feature_CanExecuteOnlyWhenAllItsMenusAreDefined()
        {
            string text = "$GEOMETRY\n*LINE\n L1, 100, DIA=0.5";
            KeywordFileStorage storage = KeywordParser.KeywordFileStorageFromText(text.Split('\n').Select(l => Tuple.Create(l, false)).ToList(), UnitSystem.SI);
            var section = new MenuDocumentDM(KeywordParser.MenuFileStorageFromKeywordStorage(storage, false), null).Children.Single();
            string menu = section.Children.Single().Name;

            Assert.True(new FeatureDM(new FeatureDefinition { Name = "Lines", MenuDefinitionNames = new[] { menu } }).CanExecute(section));
            Assert.False(new FeatureDM(new FeatureDefinition { Name = "More", MenuDefinitionNames = new[] { menu, "NOMENU" } }).CanExecute(section));
        }

        [Fact]
        public void ForceSource_WithoutResultsFile_QueriesRaiseNoChange_UntilTheFileComesBack()
        {
            string stub = Path.Combine(TempDir(), "run");
            // This is the path the source checks; the file does not exist yet.
            string results = Path.ChangeExtension(stub, StringResources.LookupString(1233764175));
            var db = new RKSolverTests.DbImage(0, 3, 1, 12, new[] { 0, 0, 0, 0, 1, 0, 0, 1 });
            var source = new ModelForceValuesSource();
            int changed = 0;
            source.DatabaseChanged += (s, e) => changed++;

            source.SetDatabase(stub);
            // Repeated queries while the file is still missing raise no further change, so the
            // count stays at the 1 from SetDatabase.
            source.GetElementForceRanges(ElementColourChoice.ForceAxialA);
            source.GetElementForceRanges(ElementColourChoice.ForceAxialA);
            Assert.Equal(1, changed);

            // Written, deleted, then put back with its old write time (restored).
            DateTime stamp = new DateTime(2024, 1, 1, 12, 0, 0);
            db.Save(results, RKSolverTests.DbImage.HeaderRecords + 3);
            // The fixed write time is used again when the file is put back, so its return is
            // noticed even though the time is unchanged.
            File.SetLastWriteTime(results, stamp);
            Assert.NotNull(source.GetElementForceRanges(ElementColourChoice.ForceAxialA));
            File.Delete(results);
            // This query notices the deletion, and the next one returns null.
            source.GetElementForceRanges(ElementColourChoice.ForceAxialA);
            Assert.Null(source.GetElementForceRanges(ElementColourChoice.ForceAxialA));
            db.Save(results, RKSolverTests.DbImage.HeaderRecords + 3);
            File.SetLastWriteTime(results, stamp);
            Assert.NotNull(source.GetElementForceRanges(ElementColourChoice.ForceAxialA));
            // Changes counted: SetDatabase, the file appearing, the deletion and the return,
            // giving four.
            Assert.Equal(4, changed);
        }

        [Fact]
        public void MasterSlave_ObservedListTakesTheMastersOfANewMaster_AndARemovedMasterKeepsNoSlaves()
        {
            var links = new MasterSlaveStorage();
            links.AddLink("a", "b");
            // The observed list is taken before the b→c link exists and is expected to follow
            // later changes.
            var observed = links.Observe("c");

            links.AddLink("b", "c");
            Assert.Equal(links.GetAllReverse("c").OrderBy(n => n), observed.OrderBy(n => n));
            links.RemoveNode("a");
            // After removing a, no unresolved forward link is left for it.
            Assert.Empty(links.GetUnresolvedForward("a"));
        }

        [Fact]
        public void WaveGenerator_SendsEachWaveInOrder_AndAnswersTheWaveCount()
        {
            lock (NativeRecord)
            {
                // The record is reset first, so the list below holds only this generator's calls.
                vw_stub_reset();
                var generator = new WaveGenerator();
                var ea = new JonswapEaNormalWave();
                ea.SetHeight(3);
                ea.SetPeriod(9);
                var gp = new JonswapGpNormalWave();
                gp.SetHeight(4);
                gp.SetPeriod(11);
                generator.GetWaves().Add(ea);
                generator.GetWaves().Add(new RegularManyWave());
                generator.GetWaves().Add(gp);

                // SubmitData returns the answer of the final wave_count call, 2 for the two
                // JONSWAP waves.
                int result = generator.SubmitData();

                // The RegularManyWave adds no call of its own; the JONSWAP calls sit at record
                // positions 3 and 4.
                Assert.Equal(new[] { "gen_wave_data", "allocate_wave_arrays", "gen_num_seas", "wave_jons_ea_norm", "wave_jons_gp_norm", "wave_count" }, CallNames());
                Assert.Equal(2, result);
                // The two JONSWAP wrappers send (hsig, tp, depth, yjonalpha, g2) in their slots.
                Assert.Equal(new[] { 3, 9, 0.05, 0.0081, 0.5 }, Enumerable.Range(0, 5).Select(k => vw_stub_call_double(3, k)));
                Assert.Equal(new[] { 4, 11, 0.02, 0.0081, 0.5 }, Enumerable.Range(0, 5).Select(k => vw_stub_call_double(4, k)));
            }
        }

        [Fact]
        public void TimeStepAndRao_CallTheLibraryOnlyForKnownData()
        {
            lock (NativeRecord)
            {
                vw_stub_reset();
                int entries;

                // Without keyword input the time step uses the fixed-time routine.
                Assert.Equal(0, new TimeStepKeyword().ComputeTime(out entries));
                // An RAO table that the keyword does not name is refused before the library.
                Assert.Equal(-1, new RaoKeywordInfo().FormatKeyword("RAO1"));

                Assert.Equal(new[] { "fixed_time" }, CallNames());
            }
        }

        [Fact]
        public void StringHasher_IsFnv1aOverCharacters()
        {
            // null hashes to 0. The empty string gives the FNV-1a 32-bit offset basis, because no
            // character is folded in. "a" adds one step: XOR with the character, then multiply by
            // the FNV prime.
            Assert.Equal(0u, StringHasher.ComputeHash(null));
            Assert.Equal(2166136261u, StringHasher.ComputeHash(""));
            Assert.Equal(0xE40C292Cu, StringHasher.ComputeHash("a"));
        }

        [Fact]
        public void AnalysisJobKey_SameRequestSameHash_OtherFileOtherHash()
        {
            // The two keys differ only in the second file name, so the hash must depend on the
            // file list.
            Func<string, AnalysisJobKey> key = f => new AnalysisJobKey("job", false, new[] { "a.dat", f },
                BRANELOR.Cyrarex.DataModels.AnalysisInteraction.JobTypes.Single, "root", false, false, null);

            Assert.Equal(key("b.dat").GetHashCode(), key("b.dat").GetHashCode());
            Assert.NotEqual(key("b.dat").GetHashCode(), key("c.dat").GetHashCode());
        }
    }
}
