using CSharpFramework;
using CSharpFramework.Dialogs;
using CSharpFramework.Shapes;
using System.Drawing;
using System.IO;

namespace PhysXEditorPlugin.Shapes
{
    /// <summary>
    /// Class that can instantiate new joint shapes
    /// </summary>
    class PhysXJointBaseShapeCreator : IShapeCreatorPlugin
    {
        /// <summary>
        /// Registers the icon once when the creator is built; the shape's GetIconIndex registers
        /// the same bitmap again.
        /// </summary>
        public PhysXJointBaseShapeCreator()
        {
            ((IEditorPlugin)this).IconIndex = EditorManager.GUI.ShapeTreeImages.AddBitmap(Path.Combine(EditorManager.AppDataDir, "bitmaps\\Shapes\\carabiner.png"), Color.Black);
        }

        /// <summary>
        /// Returns the name of the plugin.
        /// </summary>
        /// <returns>The plugin name</returns>
        public override string GetPluginName()
        {
            // The name and category are what the editor's shape list shows under PhysX.
            return "Joint";
        }

        public override string GetPluginCategory()
        {
            return "PhysX";
        }

        public override string GetPluginDescription()
        {
            return "This shape describes various sub-types of PhysX joints. To establish a joint, two instances of joint anchor shapes can be conected using the linking mode.";
        }

        /// <summary>
        /// Returns a shape instance.
        /// </summary>
        /// <returns>ShapeBase instance</returns>
        public override ShapeBase CreateShapeInstance()
        {
            // The new joint starts with the default joint type, and its type properties are
            // created in the constructor.
            PhysXJointBaseShape newShape = new PhysXJointBaseShape("Joint");
            // Places the shape at the scene's current spawn position rather than at the origin.
            newShape.Position = EditorManager.Scene.CurrentShapeSpawnPosition;
            return newShape;
        }
    }
}
