/*
 * Serves as the target end of a joint link. PhysXJointAnchorShape.CreateAllLinks adds one to each
 * anchor. Any joint link source is accepted here, and every other kind of link is decided by the
 * base class.
 */
using System;

using CSharpFramework;
using CSharpFramework.Serialization;
using CSharpFramework.Shapes;
using CSharpFramework.Scene;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Actions;

namespace PhysXEditorPlugin.Shapes
{
	#region LinkTargetPhysXJoint



	/// <summary>
	/// Link target for a PhysX joint
	/// </summary>
	[Serializable]
	public class LinkTargetPhysXJoint : LinkTarget
	{
		public LinkTargetPhysXJoint(Shape3D owner)
            : base(owner, "add joint here", "LT_PhysJoint")
		{
		}

        public LinkTargetPhysXJoint(Shape3D ownerShape, string linkName, string primaryStringId)
            : base(ownerShape, linkName, primaryStringId)
        {
        }


        /// <summary>
        /// No partner count is enforced on this side. The two-partner limit comes only from
        /// LinkSourcePhysXJoint.CanLink, so one anchor can be the target of several joints.
        /// </summary>
        public override bool CanLink(ShapeLink other)
        {
            if (other is LinkSourcePhysXJoint)
            {
                return true;
            }

            return base.CanLink(other);
        }
        #region Override virtual functions from VBase

        /// <summary>
        /// There is no state of its own, so deserializing only restores the base link data.
        /// </summary>
        protected LinkTargetPhysXJoint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
			
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion
    }

    #endregion
}
