/*
 * Each test starts with a new VisionMock and a plug-in that has just been initialised. Each test
 * ends by setting the editor back to standard mode, de-initialising the plug-in and disposing the
 * mock, so no mode or creator carries into the next test. Shapes are made only through the
 * registered creators, via Create, which sets the spawn position, asks the creator for an instance
 * and adds it to the scene. Results are read back from the engine joint that Engine casts out of
 * _engineInstance. The four shape fields hold the tests' layout only after CreateLinkedJoint has
 * filled them.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;

using CSharpFramework;
using CSharpFramework.TestManager;
using CSharpFramework.Actions;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Math;
using CSharpFramework.Shapes;
using CSharpFramework.Scene;
using CSharpFramework.View;

using PhysXEditorPlugin.Shapes;
using PhysXManaged;
using VisionEditorPlugin.Shapes;

namespace PhysXEditorPlugin.Tests {

    /// <summary>
    /// What the plug-in does, each through the editor's way in: the creators that InitPluginModule
    /// registers, the scene, the link action and the property-changed event.
    /// </summary>
    [TestFixture]
    public class PhysXJointTest {

        VisionMock mock;
        EditorPlugin plugin;
        EntityShape entity;
        /// <summary>
        /// Set by CreateLinkedJoint: entityAnchor is a child of entity, and worldAnchor sits at the
        /// scene root.
        /// </summary>
        PhysXJointAnchorShape entityAnchor, worldAnchor;
        /// <summary>
        /// The joint from CreateLinkedJoint, linked to both anchors; tests that need an unlinked
        /// joint use a local instead.
        /// </summary>
        PhysXJointBaseShape joint;

        [SetUp]
        public void SetUp() {
            mock = new VisionMock();
            plugin = new EditorPlugin();
            // Registers the shape creators that Creator looks up by name, so every helper here
            // depends on it.
            plugin.InitPluginModule();
        }

        [TearDown]
        public void TearDown() {
            // EditorMode is static editor state; TestRender leaves it on Playing, which would
            // otherwise carry into the next test.
            EditorManager.EditorMode = EditorManager.Mode.Standard;
            // Empties EditorManager.ShapeCreatorPlugins, as TestLoadAndUnload checks; without it
            // the next SetUp would add a second pair of creators, and the two-name list in that
            // test would no longer match.
            plugin.DeInitPluginModule();
            mock.Dispose();
        }

        [Test]
        public void TestLoadAndUnload() {
            CollectionAssert.AreEqual(new[] { "vPhysX" }, EditorPlugin.EDITOR_PLUGIN_INFO.NativePluginNames);
            // CollectionAssert.AreEqual compares order too, so the anchor creator must be
            // registered before the joint creator, and no other creator may exist.
            CollectionAssert.AreEqual(new[] { "Joint Anchor", "Joint" }, EditorManager.ShapeCreatorPlugins.Select(c => c.GetPluginName()));
            // The suite holds the plug-in's own fixtures, this one among them.
            Assert.That(TestManager.TestSuites.Last().TestCount, Is.GreaterThan(0));

            // De-initialising must undo both creator registrations and shut down the managed PhysX
            // module.
            plugin.DeInitPluginModule();
            Assert.IsEmpty(EditorManager.ShapeCreatorPlugins);
            Assert.IsFalse(ManagedModule.Initialized);
        }

        [Test]
        public void TestCreators() {
            // With no parent the anchor goes to the scene root, at the spawn position (1, 2, 3)
            // that Create sets.
            var anchor = Create<PhysXJointAnchorShape>("Joint Anchor", null, 1, 2, 3);
            Assert.AreEqual(new Vector3F(1, 2, 3), anchor.Position);
            Assert.IsTrue(anchor.IsHintSet(HintFlags_e.INDIVIDUAL_SELECTION));
            // Single throws if the anchor offers no link target or more than one, so this also
            // checks the count.
            Assert.IsInstanceOf<LinkTargetPhysXJoint>(anchor.LinkTargets.Single());
            // The creator's icon index is read through the explicit IEditorPlugin interface; the
            // shape must report the same one.
            Assert.AreEqual(((IEditorPlugin)Creator("Joint Anchor")).IconIndex, anchor.GetIconIndex());

            var newJoint = Create<PhysXJointBaseShape>("Joint", null, 4, 5, 6);
            Assert.AreEqual(new Vector3F(4, 5, 6), newJoint.Position);
            Assert.AreEqual("PhysX", Creator("Joint").GetPluginCategory());
            Assert.IsTrue(newJoint.IsHintSet(HintFlags_e.INDIVIDUAL_SELECTION));
            // A new joint starts as a fixed joint: the shape's type properties and the engine's
            // joint type must both agree on that.
            Assert.IsInstanceOf<FixedJointState>(newJoint.TypeProperties);
            Assert.IsInstanceOf<LinkSourcePhysXJoint>(newJoint.LinkSources.Single());
            Assert.AreEqual(PhysXJointType_e.FIXED_, Engine(newJoint).JointType);
            // Anchors and joints must show different icons in the shape tree.
            Assert.AreNotEqual(anchor.GetIconIndex(), newJoint.GetIconIndex());
        }

        [Test]
        public void TestLinkRulesAndActors() {
            CreateLinkedJoint();
            // The test keeps this reference and checks it again after the unlink, so it expects
            // the engine joint to update the same dictionary in place.
            var actors = Engine(joint).Actors;
            Assert.AreSame(entity._engineInstance, actors[entityAnchor.UniqueID].Entity);
            // The actor under the entity holds a local position: anchor (12, 0, 1) minus entity
            // (10, 0, 0) gives (2, 0, 1).
            Assert.AreEqual(new Vector3F(2, 0, 1), actors[entityAnchor.UniqueID].Position);
            Assert.IsNull(actors[worldAnchor.UniqueID].Entity);
            // The world anchor has no entity, so its actor keeps the world position (0, 0, 5)
            // unchanged.
            Assert.AreEqual(new Vector3F(0, 0, 5), actors[worldAnchor.UniqueID].Position);

            // An existing partner may be linked again, a third anchor may not.
            Assert.IsTrue(Link(joint, worldAnchor));
            // When either side refuses, Do returns false and adds no link, so the source still
            // holds exactly two.
            Assert.IsFalse(Link(joint, Create<PhysXJointAnchorShape>("Joint Anchor", null, 0, 0, 0)));
            Assert.AreEqual(2, joint.LinkSources[0].Links.Count);

            // Undo removes the link on both sides and calls OnUnlink on both owners; the joint
            // must then drop that anchor's actor.
            new LinkAction(joint.LinkSources[0], worldAnchor.LinkTargets[0]).Undo();
            Assert.IsFalse(actors.ContainsKey(worldAnchor.UniqueID));
            // With room for a partner, other link kinds are still refused on both sides.
            Assert.IsFalse(joint.LinkSources[0].CanLink(new LinkTarget(entity, "other", "LT_Other")));
            // CanLink is called directly on foreign link ends that no shape holds, so no
            // LinkAction runs and nothing is added.
            Assert.IsFalse(worldAnchor.LinkTargets[0].CanLink(new LinkSource(entity, "other", "LS_Other")));
        }

        [Test]
        public void TestJointType() {
            var newJoint = Create<PhysXJointBaseShape>("Joint", null, 0, 0, 0);
            // Kept to check that setting the type the joint already has does not replace this
            // properties object.
            JointStateBase userProperties = newJoint.TypeProperties;
            // A fixed joint uses the big gizmo; the revolute joint set below must not.
            Assert.IsTrue(newJoint.IsHintSet(HintFlags_e.USE_BIG_GIZMO));

            newJoint.JointType = PhysXJointType_e.FIXED_;
            Assert.AreSame(userProperties, newJoint.TypeProperties);

            // Changing the type must swap in the properties class of that type, drop the big gizmo
            // hint, and push both the type and this same properties object to the engine.
            newJoint.JointType = PhysXJointType_e.REVOLUTE;
            Assert.IsInstanceOf<RevoluteJointState>(newJoint.TypeProperties);
            Assert.IsFalse(newJoint.IsHintSet(HintFlags_e.USE_BIG_GIZMO));
            Assert.AreEqual(PhysXJointType_e.REVOLUTE, Engine(newJoint).JointType);
            Assert.AreSame(newJoint.TypeProperties, Engine(newJoint).JointProperties);
        }

        [Test]
        public void TestPropertyChanged() {
            var newJoint = Create<PhysXJointBaseShape>("Joint", null, 0, 0, 0);
            var edited = new FixedJointState();
            // Assigning TypeProperties alone must not reach the engine; only the property-changed
            // event pushes it, as the asserts that follow show.
            newJoint.TypeProperties = edited;

            // An object of another assembly is not the joint's business.
            IScene.OnPropertyChanged(new PropertyChangedArgs("text"));
            Assert.AreNotSame(edited, Engine(newJoint).JointProperties);
            Assert.IsFalse(newJoint.ParentLayer.Modified);

            // Any object of the plug-in, such as the joint itself, pushes the type properties.
            IScene.OnPropertyChanged(new PropertyChangedArgs(newJoint));
            Assert.AreSame(edited, Engine(newJoint).JointProperties);
            Assert.IsTrue(newJoint.ParentLayer.Modified);

            // Clears the flag and locks the layer: with a layer that is not modifiable, the event
            // must neither push the new properties nor mark the layer.
            newJoint.ParentLayer.Modified = false;
            newJoint.ParentLayer.Modifiable = false;
            newJoint.TypeProperties = new FixedJointState();
            IScene.OnPropertyChanged(new PropertyChangedArgs(newJoint.TypeProperties));
            Assert.AreSame(edited, Engine(newJoint).JointProperties);
            Assert.IsFalse(newJoint.ParentLayer.Modified);
        }

        [Test]
        public void TestRender() {
            // Every draw call appends one string to this log, so the count and the text of each
            // entry stand for what was drawn.
            var drawCalls = EditorManager.EngineManager.DrawCalls;
            var newJoint = Create<PhysXJointBaseShape>("Joint", null, 0, 0, 0);
            drawCalls.Clear();
            // A joint with no linked anchors must draw a single call, its warning sprite.
            newJoint.RenderShape(EditorManager.ActiveView, ShapeRenderMode.SELECTED);
            Assert.AreEqual(1, drawCalls.Count);
            StringAssert.Contains("warning32.dds", drawCalls[0]);

            // Valid and selected: the carabiner and the joint state's cross at each of the two actors.
            CreateLinkedJoint();
            drawCalls.Clear();
            joint.RenderShape(EditorManager.ActiveView, ShapeRenderMode.SELECTED);
            // The carabiner sprite comes first, then one cross per actor: 1 + 2 = 3 calls.
            Assert.AreEqual(3, drawCalls.Count);
            StringAssert.Contains("carabiner32.dds", drawCalls[0]);

            joint.AddHint(HintFlags_e.ALWAYS_HIDDEN);
            drawCalls.Clear();
            joint.RenderShape(EditorManager.ActiveView, ShapeRenderMode.SELECTED);
            // A joint hinted ALWAYS_HIDDEN must still draw exactly one call; the test does not
            // check which one.
            Assert.AreEqual(1, drawCalls.Count);

            drawCalls.Clear();
            worldAnchor.RenderShape(EditorManager.ActiveView, ShapeRenderMode.SELECTED);
            // An anchor draws its nail sprite, then a cross.
            StringAssert.Contains("nail32.dds", drawCalls[0]);
            StringAssert.StartsWith("RenderCross", drawCalls[1]);
            // In playing mode the anchor must draw nothing; TearDown sets the mode back.
            EditorManager.EditorMode = EditorManager.Mode.Playing;
            drawCalls.Clear();
            worldAnchor.RenderShape(EditorManager.ActiveView, ShapeRenderMode.SELECTED);
            Assert.IsEmpty(drawCalls);
        }

        [Test]
        public void TestSaveReopenAndClone() {
            CreateLinkedJoint();
            // Set before saving, so the reopened joint has to restore a type other than the
            // default.
            joint.JointType = PhysXJointType_e.PRISMATIC;
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            EditorManager.Scene.Save(fileName);
            Helpers.OpenSceneFromFile(fileName);
            // The file is deleted once the scene has been opened again; nothing later reads it.
            File.Delete(fileName);

            // The reopened scene holds new shape objects, so the joint is found by name. The old
            // entityAnchor's UniqueID still serves as the key, so saved IDs must survive
            // reopening.
            var reopened = (PhysXJointBaseShape)EditorManager.Scene.FindShapeByName("Joint");
            Assert.IsInstanceOf<PrismaticJointState>(reopened.TypeProperties);
            Assert.AreEqual(PhysXJointType_e.PRISMATIC, Engine(reopened).JointType);
            Assert.IsTrue(reopened.IsHintSet(HintFlags_e.INDIVIDUAL_SELECTION));
            Assert.AreEqual(2, reopened.LinkSources[0].Links.Count);
            // The actor must point to the engine instance of the reopened entity, not the old one.
            Assert.AreSame(EditorManager.Scene.FindShapeByName("Entity")._engineInstance, Engine(reopened).Actors[entityAnchor.UniqueID].Entity);
            Assert.IsTrue(Engine(reopened).IsConfigurationValid());

            // The clone must get its own properties object of the same class and keep the
            // selection hint.
            var clone = (PhysXJointBaseShape)reopened.Clone();
            Assert.IsInstanceOf<PrismaticJointState>(clone.TypeProperties);
            Assert.AreNotSame(reopened.TypeProperties, clone.TypeProperties);
            Assert.IsTrue(clone.IsHintSet(HintFlags_e.INDIVIDUAL_SELECTION));
        }

        [Test]
        public void TestAnchorFollowsParent() {
            CreateLinkedJoint();
            var actors = Engine(joint).Actors;
            JointActor actor = actors[entityAnchor.UniqueID];

            // A component other than a rigid body must leave the actor object as it is.
            entity.AddComponent(new ShapeComponent(new DynamicPropertyCollectionType("vLightGrid")));
            Assert.AreSame(actor, actors[entityAnchor.UniqueID]);
            // Adding a vPhysXRigidBody component to the parent must make the joint replace the
            // anchor's actor.
            entity.AddComponent(new ShapeComponent(new DynamicPropertyCollectionType("vPhysXRigidBody")));
            Assert.AreNotSame(actor, actors[entityAnchor.UniqueID]);

            // Re-creating the entity gives it a new engine instance. The current actor must follow
            // it, while the actor saved before the replacement keeps the old one.
            entity.ReCreateEngineInstance();
            Assert.AreSame(entity._engineInstance, actors[entityAnchor.UniqueID].Entity);
            Assert.AreNotSame(actor.Entity, entity._engineInstance);
        }

        /// <summary>
        /// An entity at (10, 0, 0) with an anchor at (12, 0, 1), a world anchor at (0, 0, 5) and a
        /// joint linked to both.
        /// </summary>
        void CreateLinkedJoint() {
            // The entity is added directly because the plug-in registers no entity creator.
            entity = new EntityShape("Entity");
            entity.Position = new Vector3F(10, 0, 0);
            EditorManager.Scene.AddShape(entity, null);
            // Passing entity as parent puts the anchor in its child collection, which is what
            // gives its actor the entity and a local position.
            entityAnchor = Create<PhysXJointAnchorShape>("Joint Anchor", entity, 12, 0, 1);
            worldAnchor = Create<PhysXJointAnchorShape>("Joint Anchor", null, 0, 0, 5);
            joint = Create<PhysXJointBaseShape>("Joint", null, 6, 0, 3);
            Assert.IsTrue(Link(joint, entityAnchor));
            Assert.IsTrue(Link(joint, worldAnchor));
        }

        static IShapeCreatorPlugin Creator(string name) {
            // First throws if no creator has that name, for example after DeInitPluginModule.
            return EditorManager.ShapeCreatorPlugins.First(c => c.GetPluginName() == name);
        }

        /// <summary>
        /// Creates a shape with the plug-in's creator at the spawn position and adds it to the scene.
        /// </summary>
        static T Create<T>(string creatorName, ShapeBase parent, float x, float y, float z) where T : ShapeBase {
            // Must be set before CreateShapeInstance, because the creators place the new shape at
            // this position, as TestCreators checks.
            EditorManager.Scene.CurrentShapeSpawnPosition = new Vector3F(x, y, z);
            // The cast throws if the creator makes a type other than T.
            T shape = (T)Creator(creatorName).CreateShapeInstance();
            EditorManager.Scene.AddShape(shape, parent);
            return shape;
        }

        static bool Link(ShapeBase joint, ShapeBase anchor) {
            // Links the first link source to the first link target; Do returns false and links
            // nothing when either side refuses.
            return new LinkAction(joint.LinkSources[0], anchor.LinkTargets[0]).Do();
        }

        static EngineInstancePhysXJoint Engine(ShapeBase joint) {
            // Throws InvalidCastException if the instance is of another type; a null instance
            // stays null.
            return (EngineInstancePhysXJoint)joint._engineInstance;
        }
    }
}
