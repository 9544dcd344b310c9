// The start: does the editor's part with the plug-in on the stand-in editor, and prints what the
// plug-in's objects hold at each step.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

using CSharpFramework;
using CSharpFramework.Actions;
using CSharpFramework.Math;
using CSharpFramework.Scene;
using CSharpFramework.Shapes;
using CSharpFramework.TestManager;
using CSharpFramework.View;
using PhysXEditorPlugin;
using PhysXManaged;
using VisionEditorPlugin.Shapes;

static class Program
{
    static void Main()
    {
        // Starts the test manager, gives the editor a project in the temp folder and an empty
        // scene; it must run before any shape is added, since AddShape needs EditorManager.Scene.
        Module1.aog();
        EditorPlugin plugin = new EditorPlugin();
        plugin.InitPluginModule();
        foreach (IShapeCreatorPlugin creator in EditorManager.ShapeCreatorPlugins)
            Console.WriteLine("creator: {0} / {1}, icon {2}", creator.GetPluginCategory(), creator.GetPluginName(), ((IEditorPlugin)creator).IconIndex);
        // Initialising the plug-in adds its fixtures to these suites, so at least one suite lists
        // its tests.
        foreach (NUnit.Core.TestSuite suite in TestManager.TestSuites)
            Console.WriteLine("test suite: {0}, {1} tests", suite.TestName.Name, suite.TestCount);

        EntityShape entity = new EntityShape("Crate");
        entity.Position = new Vector3F(10, 0, 0);
        EditorManager.Scene.AddShape(entity, null);
        ShapeBase entityAnchor = Create("Joint Anchor", new Vector3F(12, 0, 1), entity);
        ShapeBase worldAnchor = Create("Joint Anchor", new Vector3F(0, 0, 5), null);
        ShapeBase joint = Create("Joint", new Vector3F(6, 0, 3), null);
        EngineInstancePhysXJoint engineJoint = (EngineInstancePhysXJoint)joint._engineInstance;
        // Rendered before any link, so it shows the warning sprite of a joint without actors.
        Render(joint);

        Console.WriteLine("link to the anchor under the entity: {0}", Link(joint, entityAnchor));
        Console.WriteLine("link to the world anchor: {0}", Link(joint, worldAnchor));
        // The third anchor is created and added to the scene, then refused, so this prints false.
        Console.WriteLine("link to a third anchor: {0}", Link(joint, Create("Joint Anchor", new Vector3F(0, 0, 0), null)));
        PrintJoint(engineJoint);
        Render(joint);

        // The property grid sets the joint type and raises the property-changed event.
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(joint);
        // The descriptor runs the same setter the property grid would, which swaps in the
        // properties class of the new type.
        properties["JointType"].SetValue(joint, PhysXJointType_e.REVOLUTE);
        object typeProperties = properties["TypeProperties"].GetValue(joint);
        Console.WriteLine("type properties: {0}, big gizmo: {1}", typeProperties.GetType().Name, joint.IsHintSet(HintFlags_e.USE_BIG_GIZMO));
        // Raising the event for the type properties object marks the joint's layer modified, as
        // long as that layer is modifiable.
        IScene.OnPropertyChanged(new PropertyChangedArgs(typeProperties));
        Console.WriteLine("layer modified: {0}", joint.ParentLayer.Modified);

        // A folder of its own, deleted with its contents at the very end.
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        EditorManager.Scene.Save(Path.Combine(folder, "Joints.scene"));
        // Opening the file replaces EditorManager.Scene, and the locals still refer to the old
        // shapes, so the reopened joint is found by name.
        Helpers.OpenSceneFromFile(Path.Combine(folder, "Joints.scene"));
        ShapeBase reopened = EditorManager.Scene.FindShapeByName("Joint");
        // The descriptor collection was built for the joint's type, which the reopened shape
        // shares, so it can read the reopened joint too.
        Console.WriteLine("reopened joint: type properties {0}, {1} links", properties["TypeProperties"].GetValue(reopened).GetType().Name, reopened.LinkSources[0].Links.Count);
        PrintJoint((EngineInstancePhysXJoint)reopened._engineInstance);

        plugin.DeInitPluginModule();
        Console.WriteLine("creators left: {0}", EditorManager.ShapeCreatorPlugins.Count);
        // Closes the project only after the plug-in has removed its creators; the folder goes
        // last.
        Module1.aof();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Creates a shape with the plug-in's creator at the spawn position and adds it to the scene.
    /// </summary>
    static ShapeBase Create(string creatorName, Vector3F spawnPosition, ShapeBase parent)
    {
        EditorManager.Scene.CurrentShapeSpawnPosition = spawnPosition;
        ShapeBase shape = EditorManager.ShapeCreatorPlugins.First(creator => creator.GetPluginName() == creatorName).CreateShapeInstance();
        EditorManager.Scene.AddShape(shape, parent);
        // The cast assumes each creator makes a positioned shape; another kind would throw here.
        Console.WriteLine("created {0} #{1} at {2}", shape.GetType().Name, shape.UniqueID, ((Shape3D)shape).Position);
        return shape;
    }

    static bool Link(ShapeBase joint, ShapeBase anchor)
    {
        return new LinkAction(joint.LinkSources[0], anchor.LinkTargets[0]).Do();
    }

    static void PrintJoint(EngineInstancePhysXJoint engineJoint)
    {
        Console.WriteLine("engine joint: {0}, {1}, configuration valid: {2}", engineJoint.JointType, engineJoint.JointProperties.GetType().Name, engineJoint.IsConfigurationValid());
        foreach (var actor in engineJoint.Actors)
            Console.WriteLine("  actor of #{0}: {1} at {2}", actor.Key, actor.Value.Entity != null ? "entity, local" : "world", actor.Value.Position);
    }

    static void Render(ShapeBase joint)
    {
        // Cleared first so that only this render's calls are printed.
        EditorManager.EngineManager.DrawCalls.Clear();
        joint.RenderShape(EditorManager.ActiveView, ShapeRenderMode.SELECTED);
        Console.WriteLine("render the selected joint:");
        foreach (string call in EditorManager.EngineManager.DrawCalls)
            Console.WriteLine("  " + call);
    }
}
