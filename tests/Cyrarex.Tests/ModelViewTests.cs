using System;
using System.Collections.Generic;
using System.IO;
using BRANELOR.Cyrarex.DataModels;
using Xunit;

namespace Cyrarex.Tests
{
    /// <summary>
    /// The part of the model view that runs without WPF: the visual model of a keyword file
    /// (ModelVisualDM, 009), its frames and times taken from the motions file (.dbm) beside it.
    /// ModelViewUC and its dialogs are WPF and are not run here.
    /// </summary>
    public class ModelViewTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ModelViewTests-" + Guid.NewGuid().ToString("N"));

        public ModelViewTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string WriteKeywordFile()
        {
            string path = Path.Combine(_dir, "run.keyxm");
            File.WriteAllText(path, "C Sample\n$Input\n*TITLE\n Frames\n");
            return path;
        }

        // Job: step through the frames of a .dbm (frame commands and slider snapping ask the model).
        [Fact]
        public void FramesAndTimesComeFromTheMotionsFileBesideTheKeywordFile()
        {
            string keywordFile = WriteKeywordFile();
            // Three slices at 0.5, 1.0 and 1.5 s (motions of 3 nodes, then the time record).
            var db = new RKSolverTests.DbImage(8, 0, 3, 12, new[] { 1, 0, 0, 0, 0, 0, 0, 0 });
            for (int s = 0; s < 3; s++)
            {
                var motions = new List<object>();
                for (int j = 0; j < 3; j++)
                {
                    motions.AddRange(new object[] { 10f * s + j, 2f * j, -1f * j, 0f, 0f, 0f });
                }
                db.PutSlice(8, s, 0, motions.ToArray());
                db.PutSlice(8, s, 7, 0.5f * (s + 1), 0f, 0.5f, 0f, 0f);
            }
            db.Save(Path.ChangeExtension(keywordFile, ".dbm"), RKSolverTests.DbImage.HeaderRecords + 24);

            var visual = new ModelVisualDM(new KeywordFileDM(keywordFile));

            Assert.True(visual.DynamicResultsAvailable);
            Assert.False(visual.IsModesDatabase);
            Assert.Equal(0.5f, visual.DynamicStartTime);
            Assert.Equal(1.5f, visual.DynamicEndTime);
            Assert.Equal(1.5f, visual.CustomEndTime);
            // Previous and next frame, stopping at the first and last.
            Assert.Equal(0.5f, visual.FindFrameBeforeTime(1.0f));
            Assert.Equal(0.5f, visual.FindFrameBeforeTime(0.5f));
            Assert.Equal(1.5f, visual.FindFrameAfterTime(1.1f));
            Assert.Equal(1.5f, visual.FindFrameAfterTime(1.5f));
            // A typed time snaps to the nearest frame.
            Assert.Equal(1.0f, visual.ClosestFrameTime(1.2f));
            Assert.Equal(1.5f, visual.ClosestFrameTime(9f));

            visual.IsAnimating = true;
            Assert.True(visual.IsAnimating);
            visual.IsAnimating = false;
        }

        // Without a motions file there is nothing to step through or animate.
        [Fact]
        public void NoMotionsFileGivesNoFramesAndNoAnimation()
        {
            var visual = new ModelVisualDM(new KeywordFileDM(WriteKeywordFile()));

            Assert.False(visual.DynamicResultsAvailable);
            Assert.Equal(0f, visual.DynamicEndTime);
            Assert.Equal(0.7f, visual.ClosestFrameTime(0.7f));
            visual.IsAnimating = true;
            Assert.False(visual.IsAnimating);
        }

        // A keyword file that is not there (KeywordFileDM reports it) has no results either.
        [Fact]
        public void MissingKeywordFileGivesNoFramesAndNoAnimation()
        {
            var visual = new ModelVisualDM(new KeywordFileDM(Path.Combine(_dir, "missing.keyxm")));

            Assert.False(visual.DynamicResultsAvailable);
            visual.IsAnimating = true;
            Assert.False(visual.IsAnimating);
        }
    }
}
