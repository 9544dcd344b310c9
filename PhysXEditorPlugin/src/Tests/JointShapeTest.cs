/*
 * Holds an NUnit fixture that the suite built in EditorPlugin runs. SetUp opens the JointMuseum
 * scene before each test and TearDown closes the project afterwards. The test passes if nothing
 * throws during about ten seconds of play mode.
 */
using System;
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
    public class JointShapeTest {

        [SetUp]
        public void SetUp() {
            Helpers.OpenSceneFromFile(Helpers.TestDataDir + "\\PhysXBinding\\JointMuseum.scene");
            Helpers.ProcessEvents();
        }

        [TearDown]
        public void TearDown() {
            Helpers.CloseActiveProject();
        }

        [Test]
        public void TestJointsNotCrashing() {
            // The editor switches to playing mode so the joints in the scene are actually
            // simulated.
            EditorManager.EditorMode = EditorManager.Mode.Playing;
            Helpers.ProcessEvents();

            // Wall-clock time is used: the loop pumps editor events until more than 10 seconds
            // have passed, then exits.
            DateTime start = DateTime.Now;
            while (true) {
                if ((DateTime.Now - start).TotalSeconds > 10)
                    break;

                Helpers.ProcessEvents();
            }

            // Standard mode is restored before TearDown closes the project.
            EditorManager.EditorMode = EditorManager.Mode.Standard;
        }
    }
}
