// Stand-in for the editor's test manager and its test helpers (CSharpFramework.TestManager). It is
// not the real editor.
using System.Collections.Generic;
using System.IO;

using NUnit.Core;
using NUnit.Framework;

using CSharpFramework.Scene;

namespace CSharpFramework.TestManager
{
    /// <summary>
    /// Holds the NUnit suites that plug-ins add.
    /// </summary>
    public static class TestManager
    {
        public static List<TestSuite> TestSuites = new List<TestSuite>();

        /// <summary>
        /// Initialises NUnit's core before plug-ins load; a suite built without it holds no test.
        /// </summary>
        public static void InitTestManager()
        {
            if (!CoreExtensions.Host.Initialized)
                CoreExtensions.Host.InitializeService();
        }
    }

    public static class Helpers
    {
        /// <summary>
        /// The folder of the editor's test data.
        /// </summary>
        public static string TestDataDir = Path.Combine(EditorManager.AppDataDir, "TestData");

        /// <summary>
        /// Opens a saved scene in a new project; a scene that is not there ignores the test.
        /// </summary>
        public static void OpenSceneFromFile(string fileName)
        {
            fileName = fileName.Replace('\\', '/');
            if (!File.Exists(fileName))
                Assert.Ignore("Scene not found: " + fileName);
            CloseActiveProject();
            EditorManager.Project = new EditorProject(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            EditorManager.Scene = IScene.Load(fileName);
        }

        /// <summary>
        /// Lets the editor run one frame.
        /// </summary>
        public static void ProcessEvents()
        {
            EditorManager.ActiveView.UpdateView(false);
        }

        public static void CloseActiveProject()
        {
            if (EditorManager.Scene != null)
                EditorManager.Scene.Close();
            EditorManager.Project = null;
        }

        public static void CloseTestProject()
        {
            CloseActiveProject();
        }

        /// <summary>
        /// Opens a scene that IScene.ExportScene wrote into the project folder.
        /// </summary>
        public static void LoadExportedScene(string fileName)
        {
            EditorManager.Scene = IScene.Load(Path.Combine(EditorManager.Project.ProjectDir, fileName));
        }

        public static void CloseExportedScene()
        {
            EditorManager.Scene.Close();
        }
    }
}
