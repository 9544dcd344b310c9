/*
 * Serves as the source end of a joint link. PhysXJointBaseShape.CreateAllLinks adds one to each
 * joint shape. It accepts only LinkTargetPhysXJoint partners and at most two of them. It has no
 * fields of its own, so serialization is left entirely to the base class.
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
	#region Link Source



	/// <summary>
	/// Link source for PhysX joint
	/// </summary>
	[Serializable]
	public class LinkSourcePhysXJoint : LinkSource
	{
		/// <summary>
		/// The joint shape uses this constructor, which supplies a fixed display name and string
		/// id.
		/// </summary>
		public LinkSourcePhysXJoint(Shape3D owner)
            : base(owner, "attach to proxy", "LS_PhysJoint")
		{
		}

        public LinkSourcePhysXJoint(Shape3D ownerShape, string linkName, string primaryStringId)
            : base(ownerShape, linkName, primaryStringId)
        {
        }


        /// <summary>
        /// HasLinkTo is checked before the count. With two links already present, a third anchor is
        /// refused, but asking again about one of the two existing partners still returns true.
        /// </summary>
        public override bool CanLink(ShapeLink other)
        {
            if (!(other is LinkTargetPhysXJoint))
                return false;

            // Already connected, yes -> ok
            if (HasLinkTo(other))
                return true;

            // max 2 partners
            if (this.Links.Count >= 2)
                return false;

            return true;
        }
        #region Override virtual functions from VBase

        /// <summary>
        /// There is no state of its own, so deserializing only restores the base link data.
        /// </summary>
        protected LinkSourcePhysXJoint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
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
