using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using CSharpFramework;
using CSharpFramework.Serialization;
using CSharpFramework.Shapes;
using CSharpFramework.Scene;
using CSharpFramework.Actions;
using CSharpFramework.View;
using CSharpFramework.Math;
using CSharpFramework.Dialogs;
using CSharpFramework.DynamicProperties;
using CSharpFramework.UndoRedo;

using PhysXManaged;

using VisionEditorPlugin.Shapes;

namespace PhysXEditorPlugin.Shapes
{
    // This is the normal PhysX joint shape (to be added as a child object)

    /// <summary>
    /// This shape describes various sub-types of PhysX joints. To establish a joint, two instances of joint anchor shapes can be conected using the linking mode.
    /// </summary>
    [Serializable]
    [ShapeTypeNiceName("PhysX Joint")]
    class PhysXJointBaseShape : Shape3D
    {
        #region constructor
		
        /// <summary>
		/// Default constructor which initializes the shapes
        /// Visibility: only public and internal constructors allowed
		/// </summary>
		/// <param name="nodeName">The name of the shape.</param>
        public PhysXJointBaseShape(string nodeName) : base(nodeName)
        {
            // Single selected only (no multiselection for shape instances with the same unique name)
            this.AddHint(HintFlags_e.INDIVIDUAL_SELECTION);

            // Creates type properties that match the default joint type, so TypeProperties is not
            // null on a new shape.
            UpdateTypePropertyClass();
        }
		
		#endregion
		
		#region Redefinded base functions (IDisplayElement members)
		/// <summary>
		/// Returns the index of the icon in the gui ShapeTreeImageList.
		/// </summary>
		/// <returns>The index of the icon</returns>
		public override int GetIconIndex()
		{
            return EditorManager.GUI.ShapeTreeImages.AddBitmap(Path.Combine(EditorManager.AppDataDir, "bitmaps\\Shapes\\carabiner.png"), Color.Black);
		}

        protected override ParentingModes ParentingMode
        {
            // Joints and anchors are refreshed with their parent in the same tick, so a joint
            // follows moving objects without lagging one frame behind.
            get { return ParentingModes.ParentMode_PARENTED_UPDATED_THISTICK; }
        }

		#endregion

        #region Redefined base

		/// <summary>
		/// Creates the native engine instance.
		/// </summary>
		/// <param name="bCreateChildren">true if children should be created/mounted, false otherwise.</param>
		public override void CreateEngineInstance(bool bCreateChildren)
		{
			// The engine instance is assigned before the base properties are pushed;
			// SetEngineInstanceBaseProperties returns early while it is null.
			_engineInstance = new EngineInstancePhysXJoint();
			SetEngineInstanceBaseProperties();
            // Subscribed here and removed in RemoveEngineInstance. Each create must be paired with
            // a remove, otherwise the handler fires more than once.
            IScene.PropertyChanged += new PropertyChangedEventHandler(IScene_PropertyChanged);
            base.CreateEngineInstance(bCreateChildren);
        }

        public override void RemoveEngineInstance(bool bRemoveChildren)
        {
            base.RemoveEngineInstance(bRemoveChildren);

            // Removing works with a new delegate because delegates on the same target and method
            // compare equal.
            IScene.PropertyChanged -= new PropertyChangedEventHandler(IScene_PropertyChanged);
        }

		/// <summary>
		/// Shortcut property for the managed engine instance (type-safe instead of unsafe _engineInstance)
		/// </summary>
        private EngineInstancePhysXJoint EngineJoint
		{
			get
            {
				return ((EngineInstancePhysXJoint) _engineInstance);
			}
		}

		/// <summary> 
		/// This function has to be called whenever a member was changed
		/// </summary>
		public override void SetEngineInstanceBaseProperties()
		{
			if (_engineInstance==null)
				return;

			base.SetEngineInstanceBaseProperties();

            // WORKAROUND: for some reason the type properties are not deserialized from project zip files when sticking with base.SetEngineInstanceBaseProperties()
            // so this little code fragment fixes that.
            if (_typeProperties == null)
                UpdateTypePropertyClass();

            // Pushes the type and its properties again whenever the base properties change.
            EngineJoint.SetJointType(_jointType, _typeProperties);
		}
        /// <summary>
        /// Renders the shape (virtual method from ShapeBase)
        /// </summary>
        public override void RenderShape(VisionViewBase view, ShapeRenderMode mode)
        {
            base.RenderShape(view, mode);

            // An invalid setup, such as a missing anchor, draws only the warning sprite and skips
            // the normal gizmo.
            if (EngineJoint != null && !EngineJoint.IsConfigurationValid())
            {
                // Sized at 10 units times the global scaling; with a scaling of 1 that is 10, more
                // than three times the normal 3-unit icon.
                float gizmoSize = 10.0f * EditorManager.Settings.GlobalUnitScaling;
                view.EngineManager.RenderSprite(RenderPosition, "textures\\warning32.dds", VisionColors.White,
                    gizmoSize, gizmoSize);
                return;
            }

            if ((mode == ShapeRenderMode.SELECTED) || (mode == ShapeRenderMode.VISIBLE_AND_IN_ACTIVE_LAYER && (ParentLayer == EditorManager.Scene.ActiveLayer)))
            {
                float gizmoSize = 3.0f * EditorManager.Settings.GlobalUnitScaling; // 3m
                view.EngineManager.RenderSprite(RenderPosition, "textures\\carabiner32.dds", VisionColors.White, gizmoSize, gizmoSize);

                if (_engineInstance == null)
                    return;
                // Hidden shapes still draw the icon above, but never the joint-state gizmo.
                if (IsHintSet(HintFlags_e.ALWAYS_HIDDEN))
                    return;

                if (mode == ShapeRenderMode.SELECTED)
                {
                    // gizmo            
                    EngineJoint.VisualizeJointState(view, mode);
                }
            }
        }

        #region Joint type

        protected const string CAT_JOINTTYPE = "Joint Type";
        protected const int CATORDER_JOINTTYPE = 5;
        public const int LAST_CATEGORY_ORDER_ID = CATORDER_JOINTTYPE;

        PhysXJointType_e _jointType;
        [SortedCategory(CAT_JOINTTYPE, CATORDER_JOINTTYPE), DependentProperties(new string[] { "TypeProperties" })]
        [Description("The joint type (based on the types available in PhysX)")]
        [PropertyOrder(1)]
        public PhysXJointType_e JointType
        {
            get { return _jointType; }
            set
            {
                // An unchanged value returns early, so the user's type properties are not replaced
                // by fresh defaults.
                if (value == _jointType)
                    return;

                _jointType = value;
                // Switching the type discards the old property object and creates new defaults for
                // the new type.
                UpdateTypePropertyClass();

                if (_engineInstance == null)
                    return;

                EngineJoint.SetJointType(_jointType, _typeProperties);
            }
        }

        JointStateBase _typeProperties;
        [TypeConverter(typeof(UndoableObjectConverter))]
        [SortedCategory(CAT_JOINTTYPE, CATORDER_JOINTTYPE)]
        [PropertyOrder(2)]
        public JointStateBase TypeProperties
        {
            get { return _typeProperties; }
            set { _typeProperties = value; }
        }

        private void UpdateTypePropertyClass()
        {
            switch (_jointType)
            {
                // A type without a case here keeps the previous property object.
                case PhysXJointType_e.FIXED_: _typeProperties = new FixedJointState(); break;
                case PhysXJointType_e.DISTANCE: _typeProperties = new DistanceJointState(); break;
                case PhysXJointType_e.PRISMATIC: _typeProperties = new PrismaticJointState(); break;
                case PhysXJointType_e.REVOLUTE: _typeProperties = new RevoluteJointState(); break;
            }

            if (_typeProperties == null)
                return;

            // Types that support rotation keep the small gizmo, so the rotation handles stay
            // usable.
            if (_typeProperties.SupportsRotation())
            {
                // small gizmo
                this.RemoveHint(HintFlags_e.USE_BIG_GIZMO);
            }
            else
            {
                this.AddHint(HintFlags_e.USE_BIG_GIZMO);
            }

        }

        /// <summary>
        /// Just reset the native joint properties when a property changes, the native code will synchronize all the joints according to linkages
        /// </summary>
        private void IScene_PropertyChanged(object sender, PropertyChangedArgs e)
        {
            // Reacts to changes on its own properties and on any component from this plug-in or
            // the joint-state assembly. Changes on other joints therefore also resync this one.
            if ((e._component == _typeProperties) || e._component.GetType().Assembly == this.GetType().Assembly || e._component.GetType().Assembly == typeof(JointStateBase).Assembly)
            {
                // Changes are only written to the engine and marked as modified when the layer is
                // editable.
                if (_engineInstance != null && ParentLayer.Modifiable)
                {
                    EngineJoint.SetJointProperties(_typeProperties);
                    ParentLayer.Modified = true;
                }
            }
        }

#endregion
#endregion
		
		#region ISerializable members
		
        /// <summary>
		/// For serialization and for cloning
		/// </summary>
        protected PhysXJointBaseShape(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Single selected only (no multiselection for shape instances with the same unique name)
			AddHint(HintFlags_e.INDIVIDUAL_SELECTION);

            _jointType = (PhysXJointType_e) info.GetValue("_jointType", typeof(PhysXJointType_e));
            _typeProperties = (JointStateBase) info.GetValue("_typeProperties", typeof(JointStateBase));
		}
		
        /// <summary>
		/// For serialization
        /// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);

            info.AddValue("_jointType", _jointType);
            info.AddValue("_typeProperties", _typeProperties);
		}

        public override ShapeBase Clone()
        {
            PhysXJointBaseShape newShape = (PhysXJointBaseShape)base.Clone();
            // Deep-copies the type properties so the clone and the original never share one
            // mutable state object.
            newShape._typeProperties = _typeProperties.Clone() as JointStateBase;
            return newShape;
        }

        public override void CreateAllLinks()
        {
            base.CreateAllLinks();

            // Each joint carries exactly one source; anchors carry the matching targets.
            LinkSources.Add(new LinkSourcePhysXJoint(this));
        }

        public override void OnLink(ShapeLink src, ShapeLink target)
        {
            base.OnLink(src, target);
            // OnLink also fires on the target's owner, so only the joint side registers the actor.
            if (src.OwnerShape != this)
                return;

            var anchor = GetAnchorFromLink(target);
            if (anchor == null || !HasEngineInstance())
                return;

            // An anchor under an entity is added in local space so it follows that entity;
            // otherwise it is fixed to its world position.
            var entity = GetEntityFromAnchor(anchor);
            if (entity != null)
            {
                Vector3F pos = anchor.LocalSpacePosition;
                EngineJoint.AddEntityActor(anchor.UniqueID, entity, ref pos);
            }
            else
            {
                Vector3F pos = anchor.Position;
                EngineJoint.AddWorldActor(anchor.UniqueID, ref pos);
            }
        }

        public override void OnUnlink(ShapeLink src, ShapeLink target)
        {
            base.OnUnlink(src, target);
            if (src.OwnerShape != this)
                return;

            var anchor = GetAnchorFromLink(target);
            if (anchor == null || !HasEngineInstance())
                return;

            // Actors are keyed by the anchor's UniqueID, which must match the ID used in OnLink.
            EngineJoint.RemoveActor(anchor.UniqueID);
        }

        private PhysXJointAnchorShape GetAnchorFromLink(ShapeLink linkTarget)
        {
            return linkTarget.OwnerShape as PhysXJointAnchorShape;
        }

        private VisionManaged.EngineInstanceEntity GetEntityFromAnchor(PhysXJointAnchorShape anchorShape)
        {
            // Only a direct parent that is an EntityShape counts; an anchor under any other shape
            // is treated as a world anchor.
            var anchorEntity = anchorShape.Parent as VisionEditorPlugin.Shapes.EntityShape;
            if (anchorEntity == null)
                return null;

            return anchorEntity._engineInstance as VisionManaged.EngineInstanceEntity;
        }
        #endregion

        #region IXmlSerializable Members

        public override EditorPluginInfo GetPluginInformation()
        {
            return EditorPlugin.EDITOR_PLUGIN_INFO;
        }

        #endregion


    }
}
