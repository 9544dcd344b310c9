/*
 * Plays the terrain scene for about ten seconds and exports it. It then closes the scene, reloads
 * the exported file and renders that for another ten seconds with an on-screen label.
 * CommonSubtestInit and CommonSubtestDeInit bracket the test by switching play mode on and off and
 * closing the project. TearDown closes the test project only if one is still open.
 */
using System;
using System.IO;
using NUnit.Framework;

using CSharpFramework;
using CSharpFramework.TestManager;
using CSharpFramework.Actions;
using CSharpFramework.Dialogs;
using CSharpFramework.Commands;
using CSharpFramework.Display;
using CSharpFramework.Serialization;
using CSharpFramework.Shapes;
using CSharpFramework.Scene;
using CSharpFramework.Layers;

using VisionEditorPlugin.Shapes;

namespace PhysXEditorPlugin.Tests {

    [TestFixture]
    public class PhysXTerrainTest {

        [SetUp]
        public void SetUp() {
        }

        [Test]
        public void TestTerrainHoles() {
            // Opens the scene from the test data folder, positions the camera and enters playing
            // mode.
            CommonSubtestInit("PhysXBinding\\Terrain.scene");

            DateTime start = DateTime.Now;
            // Forces a view update on every pass for ten seconds of wall-clock time, so the
            // terrain is rendered repeatedly in play mode.
            while ((DateTime.Now - start).TotalSeconds < 10) {
                EditorManager.ActiveView.UpdateView(true);
            }

            // The scene is exported while still loaded and is closed only afterwards, because the
            // export needs the open scene.
            EditorManager.Scene.ExportScene(null, false);
            EditorManager.Scene.Close();

            Helpers.LoadExportedScene("Terrain.vscene");

            start = DateTime.Now;
            while ((DateTime.Now - start).TotalSeconds < 10) {
                // The label is written before each update so that every rendered frame of the
                // exported scene carries it.
                EditorManager.EngineManager.WriteText2D(10, 10, "This is the exported version", CSharpFramework.VisionColors.White);
                EditorManager.ActiveView.UpdateView(true);
            }

            // The exported scene is closed before CommonSubtestDeInit leaves play mode and closes
            // the project.
            Helpers.CloseExportedScene();

            CommonSubtestDeInit();
        }

        [TearDown]
        public void TearDown() {
            // The null check lets TearDown run even after CommonSubtestDeInit has already closed
            // the active project.
            if (EditorManager.Project != null)
                Helpers.CloseTestProject();
        }

        /// <summary>
        /// Shared setup: the scene path is combined with the test data directory.
        /// </summary>
        private void CommonSubtestInit(string sceneName) {
            Helpers.OpenSceneFromFile(Path.Combine(Helpers.TestDataDir, sceneName));

            // set some view properties
            ShapeBase cameraShape = EditorManager.Scene.FindShapeByName("CameraPosition");
            // A shape named "CameraPosition" is optional. When present, double-clicking it moves
            // the view to it before playback starts.
            if (cameraShape != null)
                cameraShape.OnDoubleClick();
            EditorManager.EditorMode = EditorManager.Mode.Playing;
            Helpers.ProcessEvents();
        }

        /// <summary>
        /// Undoes CommonSubtestInit: it leaves playing mode, turns off engine use of the visibility
        /// builder, then closes the project.
        /// </summary>
        private void CommonSubtestDeInit() {
            EditorManager.EditorMode = EditorManager.Mode.Standard;
            EditorManager.VisibilityBuilder.UseInEngine = false;
            Helpers.CloseActiveProject();
        }
    }
}
