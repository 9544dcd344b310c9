// Stand-in for the level editor and its framework (CSharpFramework): the editor's state, its
// plug-in interfaces and the attributes of its property grid. It is not the real editor.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using CSharpFramework;
using CSharpFramework.Commands;
using CSharpFramework.Dialogs;
using CSharpFramework.Display;
using CSharpFramework.Scene;
using CSharpFramework.Shapes;
using CSharpFramework.View;

/// <summary>
/// The editor's property-changed delegate; in the global namespace it is found before the one of
/// System.ComponentModel.
/// </summary>
public delegate void PropertyChangedEventHandler(object sender, PropertyChangedArgs e);

/// <summary>
/// Brings the editor up with a new project and an empty scene (aog) and closes them (aof).
/// </summary>
public static class Module1
{
    public static void aog()
    {
        CSharpFramework.TestManager.TestManager.InitTestManager();
        EditorManager.Project = new EditorProject(Path.GetTempPath());
        EditorManager.Scene = new IScene();
    }

    public static void aof()
    {
        CSharpFramework.TestManager.Helpers.CloseActiveProject();
    }
}

namespace CSharpFramework
{
    /// <summary>
    /// The editor's global state.
    /// </summary>
    public static class EditorManager
    {
        public enum Mode { Standard, Playing }

        public static List<IShapeCreatorPlugin> ShapeCreatorPlugins = new List<IShapeCreatorPlugin>();
        public static EditorGUI GUI = new EditorGUI();
        public static string AppDataDir = AppDomain.CurrentDomain.BaseDirectory;
        public static EditorProject Project;
        public static IScene Scene;
        public static EditorSettings Settings = new EditorSettings();
        public static Mode EditorMode = Mode.Standard;
        public static VisionEngineManager EngineManager = new VisionEngineManager();
        public static VisionViewBase ActiveView = new VisionViewBase();
        public static VisibilityBuilder VisibilityBuilder = new VisibilityBuilder();

        public static bool InPlayingMode
        {
            get { return EditorMode == Mode.Playing; }
        }
    }

    public class EditorProject
    {
        public readonly string ProjectDir;

        public EditorProject(string projectDir)
        {
            ProjectDir = projectDir;
        }
    }

    public class EditorSettings
    {
        public float GlobalUnitScaling = 1.0f;
    }

    public static class VisionColors
    {
        public static readonly Color White = Color.White;
        public static readonly Color Grey = Color.Gray;
    }

    /// <summary>
    /// A managed plug-in of the editor; the editor creates it and calls InitPluginModule.
    /// </summary>
    public abstract class IEditorPluginModule
    {
        protected int _version;
        protected string _name;

        public abstract bool InitPluginModule();
        public abstract bool DeInitPluginModule();
    }

    public interface IEditorPlugin
    {
        int IconIndex { get; set; }
    }

    /// <summary>
    /// A creator that the editor lists in its shape creators (EditorManager.ShapeCreatorPlugins).
    /// </summary>
    public abstract class IShapeCreatorPlugin : IEditorPlugin
    {
        int _iconIndex = -1;

        int IEditorPlugin.IconIndex
        {
            get { return _iconIndex; }
            set { _iconIndex = value; }
        }

        public abstract string GetPluginName();
        public abstract string GetPluginCategory();
        public abstract string GetPluginDescription();
        public abstract ShapeBase CreateShapeInstance();
    }

    /// <summary>
    /// A property grid category, sorted by its order.
    /// </summary>
    public class SortedCategoryAttribute : CategoryAttribute
    {
        public readonly int Order;

        public SortedCategoryAttribute(string category, int order) : base(category)
        {
            Order = order;
        }
    }

    /// <summary>
    /// Properties that the property grid refreshes when this one changes.
    /// </summary>
    public class DependentPropertiesAttribute : Attribute
    {
        public readonly string[] Properties;

        public DependentPropertiesAttribute(string[] properties)
        {
            Properties = properties;
        }
    }

    public class PropertyOrderAttribute : Attribute
    {
        public readonly int Order;

        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }
    }
}

namespace CSharpFramework.Serialization
{
    /// <summary>
    /// Names the native plug-ins that a scene needs for a shape.
    /// </summary>
    public class EditorPluginInfo
    {
        public string[] NativePluginNames;
    }
}

namespace CSharpFramework.UndoRedo
{
    /// <summary>
    /// Expands an object in the property grid; the editor records its edits for undo.
    /// </summary>
    public class UndoableObjectConverter : ExpandableObjectConverter
    {
    }
}

namespace CSharpFramework.Dialogs
{
    public class EditorGUI
    {
        public ShapeTreeImageList ShapeTreeImages = new ShapeTreeImageList();
    }

    /// <summary>
    /// The shape tree's image list: one index per bitmap file, added the first time. No image is
    /// loaded.
    /// </summary>
    public class ShapeTreeImageList
    {
        readonly List<string> _fileNames = new List<string>();

        public int AddBitmap(string fileName, Color transparentColor)
        {
            int index = _fileNames.IndexOf(fileName);
            if (index >= 0)
                return index;
            _fileNames.Add(fileName);
            return _fileNames.Count - 1;
        }
    }
}

namespace CSharpFramework.Commands
{
    /// <summary>
    /// The visibility build; UseInEngine says whether the engine uses its result.
    /// </summary>
    public class VisibilityBuilder
    {
        public bool UseInEngine = true;
    }
}
