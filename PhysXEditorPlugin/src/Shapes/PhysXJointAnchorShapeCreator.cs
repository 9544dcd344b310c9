/*
 * Makes the editor creator entry that lists "Joint Anchor" under the "PhysX" category and produces
 * PhysXJointAnchorShape instances. EditorPlugin.InitPluginModule adds one instance of it to
 * EditorManager.ShapeCreatorPlugins and removes that same instance on shutdown.
 */
using CSharpFramework;
using CSharpFramework.Dialogs;
using CSharpFramework.Shapes;
using System.Drawing;
using System.IO;

namespace PhysXEditorPlugin.Shapes
{
    /// <summary>
    /// Class that can instantiate new joint anchor shapes
    /// </summary>
    class PhysXJointAnchorShapeCreator : IShapeCreatorPlugin
    {
        /// <summary>
        /// The icon is registered once, at construction. It uses the same bitmap as
        /// PhysXJointAnchorShape.GetIconIndex, so the creator list and the shape tree show the same
        /// image.
        /// </summary>
        public PhysXJointAnchorShapeCreator()
        {
            ((IEditorPlugin)this).IconIndex = EditorManager.GUI.ShapeTreeImages.AddBitmap(Path.Combine(EditorManager.AppDataDir, "bitmaps\\Shapes\\nail.png"), Color.Black);
        }

        /// <summary>
        /// Returns the name of the plugin.
        /// </summary>
        /// <returns>The plugin name</returns>
        public override string GetPluginName()
        {
            // Shown as the entry name, and the string returned at 388 groups it with the joint
            // creator.
            return "Joint Anchor";
        }

        public override string GetPluginCategory()
        {
            return "PhysX";
        }

        public override string GetPluginDescription()
        {
            return "This shape is a link target for PhysX joint shapes. If this shape is a child of an entity the anchor moves with it in local space. Otherwise it is a proxy for a static world position. This shape is just a position proxy so there is no native counterpart of it in the engine.";
        }

        /// <summary>
        /// Returns a shape instance.
        /// </summary>
        /// <returns>ShapeBase instance</returns>
        public override ShapeBase CreateShapeInstance()
        {
            // Every new anchor starts with the node name "JointAnchor".
            PhysXJointAnchorShape newShape = new PhysXJointAnchorShape("JointAnchor");
            // The anchor is placed at the scene's current spawn position, not at the origin.
            newShape.Position = EditorManager.Scene.CurrentShapeSpawnPosition;
            return newShape;
        }
    }
}
