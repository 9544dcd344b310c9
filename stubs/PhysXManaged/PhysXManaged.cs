// Stand-in for the engine's PhysX binding (PhysXManaged): a joint keeps the type, properties and
// actors that the editor gives it, and nothing is simulated. It is not the real binding.
using System;
using System.Collections.Generic;

using CSharpFramework;
using CSharpFramework.Math;
using CSharpFramework.View;
using VisionManaged;

namespace PhysXManaged
{
    public static class ManagedModule
    {
        public static bool Initialized { get; private set; }

        public static void InitManagedModule()
        {
            Initialized = true;
        }

        public static void DeInitManagedModule()
        {
            Initialized = false;
        }
    }

    public enum PhysXJointType_e { FIXED_, DISTANCE, PRISMATIC, REVOLUTE }

    /// <summary>
    /// The properties of one joint type.
    /// </summary>
    [Serializable]
    public abstract class JointStateBase : ICloneable
    {
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// True for the joints with an axis, whose rotation matters.
        /// </summary>
        public abstract bool SupportsRotation();
    }

    [Serializable]
    public class FixedJointState : JointStateBase
    {
        public override bool SupportsRotation()
        {
            return false;
        }
    }

    [Serializable]
    public class DistanceJointState : JointStateBase
    {
        public override bool SupportsRotation()
        {
            return false;
        }
    }

    [Serializable]
    public class PrismaticJointState : JointStateBase
    {
        public override bool SupportsRotation()
        {
            return true;
        }
    }

    [Serializable]
    public class RevoluteJointState : JointStateBase
    {
        public override bool SupportsRotation()
        {
            return true;
        }
    }

    /// <summary>
    /// One side of a joint: an entity with a position in its local space, or the world (Entity is
    /// null) with a world position.
    /// </summary>
    public class JointActor
    {
        public readonly EngineInstanceEntity Entity;
        public readonly Vector3F Position;

        public JointActor(EngineInstanceEntity entity, Vector3F position)
        {
            Entity = entity;
            Position = position;
        }
    }

    /// <summary>
    /// The engine's joint; actors are keyed by the ID that added them.
    /// </summary>
    public class EngineInstancePhysXJoint
    {
        public readonly Dictionary<ulong, JointActor> Actors = new Dictionary<ulong, JointActor>();

        public EngineInstancePhysXJoint()
        {
            if (!ManagedModule.Initialized)
                throw new InvalidOperationException("The PhysX managed module is not initialised.");
        }

        public PhysXJointType_e JointType { get; private set; }
        public JointStateBase JointProperties { get; private set; }

        public void SetJointType(PhysXJointType_e jointType, JointStateBase properties)
        {
            JointType = jointType;
            JointProperties = properties;
        }

        public void SetJointProperties(JointStateBase properties)
        {
            JointProperties = properties;
        }

        public void AddEntityActor(ulong id, EngineInstanceEntity entity, ref Vector3F localPosition)
        {
            Actors[id] = new JointActor(entity, localPosition);
        }

        public void AddWorldActor(ulong id, ref Vector3F worldPosition)
        {
            Actors[id] = new JointActor(null, worldPosition);
        }

        public void RemoveActor(ulong id)
        {
            Actors.Remove(id);
        }

        /// <summary>
        /// A joint needs exactly two actors.
        /// </summary>
        public bool IsConfigurationValid()
        {
            return Actors.Count == 2;
        }

        /// <summary>
        /// Draws a cross at each actor's position.
        /// </summary>
        public void VisualizeJointState(VisionViewBase view, ShapeRenderMode mode)
        {
            foreach (JointActor actor in Actors.Values)
                view.RenderCross(actor.Position, 1.0f, VisionColors.White, 1.0f);
        }
    }
}
