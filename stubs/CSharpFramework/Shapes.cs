// Stand-in for the editor's shapes, links and link action (CSharpFramework.Shapes, .Actions,
// .DynamicProperties), the engine's managed entity (VisionManaged) and the editor's entity shape
// (VisionEditorPlugin.Shapes). It is not the real editor or engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

using CSharpFramework.Actions;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Layers;
using CSharpFramework.Math;
using CSharpFramework.Serialization;
using CSharpFramework.View;

namespace CSharpFramework.Shapes
{
    [Flags]
    public enum HintFlags_e { INDIVIDUAL_SELECTION = 1, USE_BIG_GIZMO = 2, ALWAYS_HIDDEN = 4 }

    public enum ParentingModes { ParentMode_PARENTED_UPDATED_THISTICK }

    public class ShapeTypeNiceNameAttribute : Attribute
    {
        public readonly string NiceName;

        public ShapeTypeNiceNameAttribute(string niceName)
        {
            NiceName = niceName;
        }
    }

    /// <summary>
    /// A component of a shape, such as a rigid body.
    /// </summary>
    public class ShapeComponent : DynamicPropertyCollection
    {
        public ShapeComponent(DynamicPropertyCollectionType collectionType) : base(collectionType)
        {
        }
    }

    /// <summary>
    /// A shape of the scene tree, with its children, links, hints and engine instance.
    /// </summary>
    [Serializable]
    public abstract class ShapeBase : ISerializable
    {
        static ulong _lastUniqueID;

        string _shapeName;
        HintFlags_e _hints;
        public object _engineInstance;
        public ShapeBase Parent;
        public Layer ParentLayer;
        public List<ShapeBase> ChildCollection = new List<ShapeBase>();
        public List<ShapeComponent> Components = new List<ShapeComponent>();

        protected ShapeBase(string name)
        {
            _shapeName = name;
            UniqueID = ++_lastUniqueID;
            CreateAllLinks();
        }

        public string ShapeName
        {
            get { return _shapeName; }
        }

        public ulong UniqueID { get; private set; }
        public LinkCollection LinkSources { get; private set; }
        public LinkCollection LinkTargets { get; private set; }

        public void AddHint(HintFlags_e hint)
        {
            _hints |= hint;
        }

        public void RemoveHint(HintFlags_e hint)
        {
            _hints &= ~hint;
        }

        public bool IsHintSet(HintFlags_e hint)
        {
            return (_hints & hint) != 0;
        }

        public virtual int GetIconIndex()
        {
            return -1;
        }

        protected virtual ParentingModes ParentingMode
        {
            get { return ParentingModes.ParentMode_PARENTED_UPDATED_THISTICK; }
        }

        public virtual EditorPluginInfo GetPluginInformation()
        {
            return null;
        }

        #region Engine instance

        public virtual void CreateEngineInstance(bool bCreateChildren)
        {
            if (bCreateChildren)
                foreach (ShapeBase child in ChildCollection)
                    child.CreateEngineInstance(true);
        }

        public virtual void RemoveEngineInstance(bool bRemoveChildren)
        {
            if (bRemoveChildren)
                foreach (ShapeBase child in ChildCollection)
                    child.RemoveEngineInstance(true);
            _engineInstance = null;
        }

        /// <summary>
        /// Pushes the shape's members to its engine instance; the stand-in's instances hold none.
        /// </summary>
        public virtual void SetEngineInstanceBaseProperties()
        {
        }

        public bool HasEngineInstance()
        {
            return _engineInstance != null;
        }

        /// <summary>
        /// Re-creates the engine instance, as the editor does, and tells the children.
        /// </summary>
        public void ReCreateEngineInstance()
        {
            RemoveEngineInstance(false);
            CreateEngineInstance(false);
            foreach (ShapeBase child in ChildCollection)
                child.OnParentRecreated(this);
        }

        public void AddComponent(ShapeComponent component)
        {
            Components.Add(component);
            foreach (ShapeBase child in ChildCollection)
                child.OnParentComponentChanged(this, component, true);
        }

        public void RemoveComponent(ShapeComponent component)
        {
            Components.Remove(component);
            foreach (ShapeBase child in ChildCollection)
                child.OnParentComponentChanged(this, component, false);
        }

        #endregion

        #region Editor events

        public virtual void RenderShape(VisionViewBase view, ShapeRenderMode mode)
        {
        }

        public virtual void OnParentRecreated(ShapeBase parentShape)
        {
        }

        public virtual void OnParentComponentChanged(ShapeBase parent, ShapeComponent component, bool bAdded)
        {
        }

        public virtual void OnDoubleClick()
        {
        }

        #endregion

        #region Links

        /// <summary>
        /// Gives the shape new, empty link collections; shapes add their links after this.
        /// </summary>
        public virtual void CreateAllLinks()
        {
            LinkSources = new LinkCollection();
            LinkTargets = new LinkCollection();
        }

        public virtual void OnLink(ShapeLink src, ShapeLink target)
        {
        }

        public virtual void OnUnlink(ShapeLink src, ShapeLink target)
        {
        }

        #endregion

        #region ISerializable members

        protected ShapeBase(SerializationInfo info, StreamingContext context)
        {
            _shapeName = info.GetString("_shapeName");
            UniqueID = info.GetUInt64("_uniqueID");
            ChildCollection = (List<ShapeBase>)info.GetValue("_children", typeof(List<ShapeBase>));
            LinkSources = (LinkCollection)info.GetValue("_linkSources", typeof(LinkCollection));
            LinkTargets = (LinkCollection)info.GetValue("_linkTargets", typeof(LinkCollection));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_shapeName", _shapeName);
            info.AddValue("_uniqueID", UniqueID);
            info.AddValue("_children", ChildCollection);
            info.AddValue("_linkSources", LinkSources);
            info.AddValue("_linkTargets", LinkTargets);
        }

        /// <summary>
        /// A copy made through the shape's serialization members: a new shape with its own ID and
        /// links, no children and no engine instance.
        /// </summary>
        public virtual ShapeBase Clone()
        {
            SerializationInfo info = new SerializationInfo(GetType(), new FormatterConverter());
            StreamingContext context = new StreamingContext(StreamingContextStates.Clone);
            GetObjectData(info, context);
            ShapeBase copy = (ShapeBase)Activator.CreateInstance(GetType(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { info, context }, null);
            copy.UniqueID = ++_lastUniqueID;
            copy.ChildCollection = new List<ShapeBase>();
            copy.CreateAllLinks();
            return copy;
        }

        #endregion
    }

    /// <summary>
    /// A shape with a position; LocalSpacePosition is relative to a Shape3D parent.
    /// </summary>
    [Serializable]
    public abstract class Shape3D : ShapeBase
    {
        protected Shape3D(string name) : base(name)
        {
        }

        public Vector3F Position { get; set; }

        public Vector3F LocalSpacePosition
        {
            get
            {
                Shape3D parent = Parent as Shape3D;
                return parent != null ? Position - parent.Position : Position;
            }
        }

        public Vector3F RenderPosition
        {
            get { return Position; }
        }

        protected Shape3D(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Position = (Vector3F)info.GetValue("_position", typeof(Vector3F));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("_position", Position);
        }
    }

    /// <summary>
    /// One end of a link: Links holds the partners it is linked to.
    /// </summary>
    [Serializable]
    public abstract class ShapeLink : ISerializable
    {
        public readonly Shape3D OwnerShape;
        public readonly string LinkName;
        public readonly string PrimaryStringId;
        public readonly List<ShapeLink> Links;

        protected ShapeLink(Shape3D ownerShape, string linkName, string primaryStringId)
        {
            OwnerShape = ownerShape;
            LinkName = linkName;
            PrimaryStringId = primaryStringId;
            Links = new List<ShapeLink>();
        }

        /// <summary>
        /// The base rule links nothing; link classes say what they accept.
        /// </summary>
        public virtual bool CanLink(ShapeLink other)
        {
            return false;
        }

        public bool HasLinkTo(ShapeLink other)
        {
            return Links.Contains(other);
        }

        protected ShapeLink(SerializationInfo info, StreamingContext context)
        {
            OwnerShape = (Shape3D)info.GetValue("_ownerShape", typeof(Shape3D));
            LinkName = info.GetString("_linkName");
            PrimaryStringId = info.GetString("_primaryStringId");
            Links = (List<ShapeLink>)info.GetValue("_links", typeof(List<ShapeLink>));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_ownerShape", OwnerShape);
            info.AddValue("_linkName", LinkName);
            info.AddValue("_primaryStringId", PrimaryStringId);
            info.AddValue("_links", Links);
        }
    }

    [Serializable]
    public class LinkSource : ShapeLink
    {
        public LinkSource(Shape3D ownerShape, string linkName, string primaryStringId)
            : base(ownerShape, linkName, primaryStringId)
        {
        }

        protected LinkSource(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class LinkTarget : ShapeLink
    {
        public LinkTarget(Shape3D ownerShape, string linkName, string primaryStringId)
            : base(ownerShape, linkName, primaryStringId)
        {
        }

        protected LinkTarget(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A shape's link sources or targets.
    /// </summary>
    [Serializable]
    public class LinkCollection : List<ShapeLink>
    {
        /// <summary>
        /// Unlinks every partner and links it again, so both owners see OnUnlink, then OnLink.
        /// </summary>
        public void BreakAndReconnectAll()
        {
            foreach (ShapeLink link in this)
                foreach (ShapeLink partner in link.Links.ToArray())
                {
                    LinkAction action = link is LinkSource ? new LinkAction(link, partner) : new LinkAction(partner, link);
                    action.Undo();
                    action.Do();
                }
        }
    }
}

namespace CSharpFramework.Actions
{
    using CSharpFramework.Shapes;

    /// <summary>
    /// The editor's linking mode: links a source to a target when both agree; Undo unlinks them.
    /// </summary>
    public class LinkAction
    {
        public readonly ShapeLink Source, Target;

        public LinkAction(ShapeLink source, ShapeLink target)
        {
            Source = source;
            Target = target;
        }

        /// <summary>
        /// Returns false, and links nothing, when one side refuses.
        /// </summary>
        public bool Do()
        {
            if (!Source.CanLink(Target) || !Target.CanLink(Source))
                return false;
            if (!Source.HasLinkTo(Target))
            {
                Source.Links.Add(Target);
                Target.Links.Add(Source);
            }
            NotifyOwners();
            return true;
        }

        public void Undo()
        {
            Source.Links.Remove(Target);
            Target.Links.Remove(Source);
            Source.OwnerShape.OnUnlink(Source, Target);
            Target.OwnerShape.OnUnlink(Source, Target);
        }

        /// <summary>
        /// Calls OnLink on both owners; opening a scene calls it for the links it restores.
        /// </summary>
        public void NotifyOwners()
        {
            Source.OwnerShape.OnLink(Source, Target);
            Target.OwnerShape.OnLink(Source, Target);
        }
    }
}

namespace CSharpFramework.DynamicProperties
{
    public class DynamicPropertyCollectionType
    {
        public readonly string UniqueName;

        public DynamicPropertyCollectionType(string uniqueName)
        {
            UniqueName = uniqueName;
        }
    }

    public class DynamicPropertyCollection
    {
        public readonly DynamicPropertyCollectionType CollectionType;

        public DynamicPropertyCollection(DynamicPropertyCollectionType collectionType)
        {
            CollectionType = collectionType;
        }
    }
}

namespace VisionManaged
{
    /// <summary>
    /// An entity of the engine; each re-created entity shape gets a new one.
    /// </summary>
    public class EngineInstanceEntity
    {
    }
}

namespace VisionEditorPlugin.Shapes
{
    using CSharpFramework.Shapes;

    [Serializable]
    public class EntityShape : Shape3D
    {
        public EntityShape(string name) : base(name)
        {
        }

        protected EntityShape(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void CreateEngineInstance(bool bCreateChildren)
        {
            _engineInstance = new VisionManaged.EngineInstanceEntity();
            base.CreateEngineInstance(bCreateChildren);
        }
    }
}
