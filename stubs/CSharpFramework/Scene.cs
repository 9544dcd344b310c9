// Stand-in for the editor's scene (CSharpFramework.Scene), its layers, views and renderer. The
// renderer draws nothing: it writes each draw call to a log. It is not the real editor.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using CSharpFramework.Actions;
using CSharpFramework.Display;
using CSharpFramework.Layers;
using CSharpFramework.Math;
using CSharpFramework.Shapes;
using CSharpFramework.View;

namespace CSharpFramework.Scene
{
    public class PropertyChangedArgs : EventArgs
    {
        public object _component;

        public PropertyChangedArgs(object component)
        {
            _component = component;
        }
    }

    /// <summary>
    /// The scene: its root shapes, its layer and the files it is saved to.
    /// </summary>
    public class IScene
    {
        public static event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged, as the property grid does after an edit.
        /// </summary>
        public static void OnPropertyChanged(PropertyChangedArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(null, e);
        }

        public readonly List<ShapeBase> Shapes = new List<ShapeBase>();
        public Vector3F CurrentShapeSpawnPosition;
        public Layer ActiveLayer = new Layer();
        public string FileName;

        /// <summary>
        /// Adds a shape under a parent, or at the root when parent is null, and creates its engine
        /// instance.
        /// </summary>
        public void AddShape(ShapeBase shape, ShapeBase parent)
        {
            (parent != null ? parent.ChildCollection : Shapes).Add(shape);
            Attach(shape, parent);
            shape.CreateEngineInstance(true);
        }

        void Attach(ShapeBase shape, ShapeBase parent)
        {
            shape.Parent = parent;
            shape.ParentLayer = ActiveLayer;
            foreach (ShapeBase child in shape.ChildCollection)
                Attach(child, shape);
        }

        /// <summary>
        /// Every shape of the scene, parents before their children.
        /// </summary>
        public IEnumerable<ShapeBase> AllShapes()
        {
            Stack<ShapeBase> stack = new Stack<ShapeBase>(Shapes);
            while (stack.Count > 0)
            {
                ShapeBase shape = stack.Pop();
                yield return shape;
                foreach (ShapeBase child in shape.ChildCollection)
                    stack.Push(child);
            }
        }

        public ShapeBase FindShapeByName(string name)
        {
            foreach (ShapeBase shape in AllShapes())
                if (shape.ShapeName == name)
                    return shape;
            return null;
        }

        /// <summary>
        /// Removes every engine instance and closes the scene.
        /// </summary>
        public void Close()
        {
            foreach (ShapeBase shape in Shapes)
                shape.RemoveEngineInstance(true);
            if (EditorManager.Scene == this)
                EditorManager.Scene = null;
        }

        public void Save(string fileName)
        {
            Write(fileName);
            FileName = fileName;
        }

        /// <summary>
        /// Writes the scene for the engine, by default as [scene name].vscene in the project folder.
        /// </summary>
        public void ExportScene(string fileName, bool bShowProgress)
        {
            Write(fileName ?? Path.Combine(EditorManager.Project.ProjectDir, Path.GetFileNameWithoutExtension(FileName) + ".vscene"));
        }

        void Write(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                new BinaryFormatter().Serialize(stream, Shapes);
        }

        /// <summary>
        /// Reads a saved scene, creates the engine instances, then restores the links so that the
        /// shapes' OnLink runs again.
        /// </summary>
        public static IScene Load(string fileName)
        {
            IScene scene = new IScene();
            scene.FileName = fileName;
            using (FileStream stream = File.OpenRead(fileName))
                scene.Shapes.AddRange((List<ShapeBase>)new BinaryFormatter().Deserialize(stream));
            foreach (ShapeBase shape in scene.Shapes)
            {
                scene.Attach(shape, null);
                shape.CreateEngineInstance(true);
            }
            foreach (ShapeBase shape in scene.AllShapes())
                foreach (ShapeLink source in shape.LinkSources)
                    foreach (ShapeLink target in source.Links)
                        new LinkAction(source, target).NotifyOwners();
            return scene;
        }
    }
}

namespace CSharpFramework.Layers
{
    public class Layer
    {
        public bool Modifiable = true;
        public bool Modified;
    }
}

namespace CSharpFramework.Math
{
    [Serializable]
    public struct Vector3F
    {
        public float X, Y, Z;

        public Vector3F(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3F operator -(Vector3F a, Vector3F b)
        {
            return new Vector3F(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
        }
    }
}

namespace CSharpFramework.View
{
    public enum ShapeRenderMode { VISIBLE_AND_IN_ACTIVE_LAYER, SELECTED }

    public class VisionViewBase
    {
        public VisionEngineManager EngineManager
        {
            get { return EditorManager.EngineManager; }
        }

        public void RenderCross(Vector3F position, float size, Color color, float lineWidth)
        {
            EngineManager.DrawCalls.Add(string.Format(CultureInfo.InvariantCulture, "RenderCross at {0} size {1} {2}", position, size, color.Name));
        }

        /// <summary>
        /// Renders one frame: every shape of the scene.
        /// </summary>
        public void UpdateView(bool bForce)
        {
            if (EditorManager.Scene != null)
                foreach (ShapeBase shape in EditorManager.Scene.AllShapes())
                    shape.RenderShape(this, ShapeRenderMode.VISIBLE_AND_IN_ACTIVE_LAYER);
        }
    }
}

namespace CSharpFramework.Display
{
    /// <summary>
    /// The engine's renderer: every draw call is one line of DrawCalls.
    /// </summary>
    public class VisionEngineManager
    {
        public readonly List<string> DrawCalls = new List<string>();

        public void RenderSprite(Vector3F position, string textureFile, Color color, float sizeX, float sizeY)
        {
            DrawCalls.Add(string.Format(CultureInfo.InvariantCulture, "RenderSprite {0} at {1} size {2}x{3} {4}", textureFile, position, sizeX, sizeY, color.Name));
        }

        public void WriteText2D(float x, float y, string text, Color color)
        {
            DrawCalls.Add(string.Format(CultureInfo.InvariantCulture, "WriteText2D \"{0}\" at ({1}, {2}) {3}", text, x, y, color.Name));
        }
    }
}
