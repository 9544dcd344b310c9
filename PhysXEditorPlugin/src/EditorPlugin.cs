/*
 * Registers the PhysX plugin with the editor. InitPluginModule names the native "vPhysX" plugin on
 * the shared EDITOR_PLUGIN_INFO and starts the managed module. It then registers the joint anchor
 * and joint shape creators and adds this assembly's NUnit tests to the test manager.
 * DeInitPluginModule stops the managed module and unregisters the same creator instances, so it
 * relies on InitPluginModule having filled the creators field first.
 */
using CSharpFramework;
using CSharpFramework.Serialization;
using CSharpFramework.Scene;
using CSharpFramework.Shapes;
using CSharpFramework.DynamicProperties;
using System.Collections.Generic;
using CSharpFramework.Dialogs;
using CSharpFramework.Actions;
using PhysXEditorPlugin.Shapes;
using NUnit.Framework;
using NUnit.Core;
using CSharpFramework.TestManager;
using System.Reflection;
using PhysXManaged;


namespace PhysXEditorPlugin
{
	public class EditorPlugin : IEditorPluginModule
	{
		public EditorPlugin()
		{
			_version = 0; // version 0
			_name = "PhysXEditorPlugin";
		}

        // EDITOR_PLUGIN_INFO defines the list of native plugins that is loaded with this managed plugin.
        public static EditorPluginInfo EDITOR_PLUGIN_INFO = new EditorPluginInfo();

		public override bool InitPluginModule()
		{
            // The joint and anchor shapes return this shared object from GetPluginInformation, so
            // the native plugin list set here is what they report.
            EDITOR_PLUGIN_INFO.NativePluginNames = new string[] {"vPhysX"};
            ManagedModule.InitManagedModule();
            // Kept in a field so that DeInitPluginModule removes exactly these instances.
            creators = new IShapeCreatorPlugin[]
                {
                    new PhysXJointAnchorShapeCreator(),
                    new PhysXJointBaseShapeCreator(),
                };

            foreach (var creator in creators)
                EditorManager.ShapeCreatorPlugins.Add(creator);

            TestSuiteBuilder builder = new TestSuiteBuilder();
            // The suite is built from this assembly's own file, so fixtures defined here, such as
            // JointShapeTest and PhysXTerrainTest, are picked up.
            TestSuite suite = builder.Build(new TestPackage(typeof(EditorPlugin).Assembly.Location));
            TestManager.TestSuites.Add(suite);

            return true;
		}

        /// <summary>
        /// Assigned only in InitPluginModule and read back in DeInitPluginModule.
        /// </summary>
        IShapeCreatorPlugin[] creators;

		public override bool DeInitPluginModule()
		{
            // Shutdown reverses the first step of InitPluginModule before the creators are
            // unregistered.
            ManagedModule.DeInitManagedModule();
            foreach (var creator in creators)
                EditorManager.ShapeCreatorPlugins.Remove(creator);

			return true;
		}
	}
}
