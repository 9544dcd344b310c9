using System;
using System.Runtime.Serialization;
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

using PhysXManaged;

namespace PhysXEditorPlugin.Shapes
{
    /// <summary>
    /// This shape is a link target for PhysX joint shapes. This shape is just a position proxy so there is no native counterpart of it.
    /// </summary>
    [Serializable]
    [ShapeTypeNiceName("PhysX Attachment Proxy")]
    class PhysXJointAnchorShape : Shape3D
    {
        #region constructor

        /// <summary>
        /// Default constructor which initializes the shapes
        /// Visibility: only public and internal constructors allowed
        /// </summary>
        /// <param name="nodeName">The name of the shape.</param>
        public PhysXJointAnchorShape(string nodeName)
            : base(nodeName)
        {
            // Single selected only (no multiselection for shape instances with the same unique name)
            this.AddHint(HintFlags_e.INDIVIDUAL_SELECTION);
        }

        #endregion

        #region Redefinded base functions (IDisplayElement members)
        /// <summary>
        /// Returns the index of the icon in the gui ShapeTreeImageList.
        /// </summary>
        /// <returns>The index of the icon</returns>
        public override int GetIconIndex()
        {
            return EditorManager.GUI.ShapeTreeImages.AddBitmap(Path.Combine(EditorManager.AppDataDir, "bitmaps\\Shapes\\nail.png"), Color.Black);
        }

        protected override ParentingModes ParentingMode
        {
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
            // With no native counterpart, _engineInstance stays null for this shape, so this call
            // returns early.
            SetEngineInstanceBaseProperties();
            base.CreateEngineInstance(bCreateChildren);
        }

        public override void OnParentRecreated(ShapeBase parentShape)
        {
            if (parentShape == Parent)
            {
                // Recreating the parent replaces its entity instance, so links are rebuilt. Joints
                // then pick up the new entity and local position again.
                LinkTargets.BreakAndReconnectAll();
            }
            base.OnParentRecreated(parentShape);
        }

        public override void OnParentComponentChanged(ShapeBase parent, ShapeComponent component, bool bAdded)
        {
            // Only adding or removing the rigid-body component changes how the anchor is attached.
            // The cast assumes the component is a DynamicPropertyCollection.
            if (parent == Parent && ((DynamicPropertyCollection)component).CollectionType.UniqueName == "vPhysXRigidBody")
            {
                LinkTargets.BreakAndReconnectAll();
            }

            base.OnParentComponentChanged(parent, component, bAdded);
        }

        /// <summary> 
        /// This function has to be called whenever a member was changed
        /// </summary>
        public override void SetEngineInstanceBaseProperties()
        {
            if (_engineInstance == null)
                return;

            base.SetEngineInstanceBaseProperties();
        }

        /// <summary>
        /// Renders the shape (virtual method from ShapeBase)
        /// </summary>
        public override void RenderShape(VisionViewBase view, ShapeRenderMode mode)
        {
            base.RenderShape(view, mode);

            if ((mode == ShapeRenderMode.SELECTED) || (mode == ShapeRenderMode.VISIBLE_AND_IN_ACTIVE_LAYER && (ParentLayer == EditorManager.Scene.ActiveLayer)))
            {
                // While playing, the anchor draws nothing, so only the joints stay visible in play
                // mode.
                if (EditorManager.InPlayingMode)
                {
                    return;
                }

                float gizmoSize = 3.0f * EditorManager.Settings.GlobalUnitScaling; // 3m
                view.EngineManager.RenderSprite(RenderPosition, "textures\\nail32.dds", VisionColors.White, gizmoSize, gizmoSize);

                // The cross is drawn at twice the icon size, 6 units at a scaling of 1, so it can
                // be seen past the sprite.
                view.RenderCross(RenderPosition, gizmoSize * 2.0f, VisionColors.Grey, 1.0f);
            }
        }

        #endregion

        #region ISerializable members

        /// <summary>
        /// For serialization and for cloning
        /// </summary>
        protected PhysXJointAnchorShape(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Single selected only (no multiselection for shape instances with the same unique name)
            this.AddHint(HintFlags_e.INDIVIDUAL_SELECTION);
        }

        /// <summary>
        /// For serialization
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override ShapeBase Clone()
        {
            return base.Clone();
        }

        public override void CreateAllLinks()
        {
            base.CreateAllLinks();

            // This target is what allows a joint's source to link to this anchor.
            LinkTargets.Add(new LinkTargetPhysXJoint(this));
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
