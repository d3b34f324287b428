using System.Collections.Generic;
using Example;
using MelvaTor;
using MelvaTor.Save;
using ObvoLin.Animation;
using ObvoLin.DialogSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A GameActor's saved state on the example's scene: facing, state, visibility and enabled,
    /// kept in its save reference or under its own GUID, shown again by the area's reset and load.
    /// </summary>
    public class GameActorSaveTests : HostTest
    {
        const float Frame = 1f / 30f;

        public GameActorSaveTests()
        {
            DialogSystemInternal.StopAllConversations(true);
        }

        /// <summary>The skeleton's X scale: 1 facing right, -1 facing left.</summary>
        static float ScaleX(GameActor a) => a.animator.skeleton.Skeleton.ScaleX;

        /// <summary>
        /// The example's scene after its opening, the trees on the given save references and in the
        /// game area's reset listeners.
        /// </summary>
        static ForestScene Scene(params SaveReferenceGameActor[] saves)
        {
            ForestScene scene = ForestScene.Build(activate: false);
            for (int i = 0; i < saves.Length; i++)
                Host.SetField(scene.Trees[i], "_saveObject", saves[i]);
            Host.SetField(scene.Area, "m_areaResetListenersObjs", new List<Component>(scene.Trees));
            scene.Activate();
            scene.RunOpening(Frame);
            return scene;
        }

        /// <summary>Turns the tree to the left, facing the player, and hides it, each change saved.</summary>
        static void Change(GameActor tree)
        {
            tree.SetFacingDirection(FacingDirection.Left, true);
            tree.SetActorState(GameActorState.Face_Player, true);
            tree.SetActorVisible(false);
        }

        /// <summary>The tree enabled and showing what <see cref="Change"/> saved.</summary>
        static void AssertChanged(GameActor tree)
        {
            Assert.True(tree.isActorActive);
            Assert.Equal(FacingDirection.Left, tree.facingDirection);
            Assert.Equal(-1, ScaleX(tree));
            Assert.False(tree.isActorVisible);
            Assert.Equal(GameActorState.Face_Player, tree.actorState);
        }

        /// <summary>A tree's save reference: facing right and visible at first, both reset on rewind.</summary>
        static SaveReferenceGameActor SaveReference()
        {
            var save = ScriptableObject.CreateInstance<SaveReferenceGameActor>();
            Host.SetField(save.facingDirection, "_initValue", FacingDirection.Right);
            Host.SetField(save.isVisible, "_initValue", true);
            save.facingDirection.ResetOnRewind = true;
            save.isVisible.ResetOnRewind = true;
            return save;
        }

        [Fact]
        public void FacingStateAndVisibilityAreSavedAndRestoredThroughTheSaveReference()
        {
            SaveReferenceGameActor save = SaveReference();
            ForestScene scene = Scene(save);
            GameActor tree = scene.Trees[0];
            // Entering the first area enabled its tree and saved that (global bool 0); nothing else is stored.
            Assert.True(tree.isActorActive && save.GetGlobalBoolValue(0, false));
            Assert.Equal(-1, save.GetIntValue(1, -1));

            Change(tree);
            Assert.Equal(-1, ScaleX(tree));
            Assert.False(tree.isActorVisible);
            // Values reset on rewind go to the object store, the others to the global one
            // (int 1 facing, bool 1 visible, int 0 state).
            Assert.Equal((int)FacingDirection.Left, save.GetIntValue(1, 0));
            Assert.Equal(0, save.GetGlobalIntValue(1, 0));
            Assert.False(save.GetBoolValue(1, true));
            Assert.True(save.GetGlobalBoolValue(1, true));
            Assert.Equal((int)GameActorState.Face_Player, save.GetGlobalIntValue(0, -1));
            Assert.Equal(-1, save.GetIntValue(0, -1));

            // The area reset shows the initial values without saving them.
            scene.Area.ResetArea();
            Assert.False(tree.isActorActive);
            Assert.Equal(1, ScaleX(tree));
            Assert.True(tree.isActorVisible);
            Assert.Equal((int)FacingDirection.Left, save.GetIntValue(1, 0));

            // Loading reads every value back through the save reference, even with its running values lost.
            save.actorState.value = GameActorState.None;
            save.facingDirection.value = FacingDirection.Right;
            scene.Area.LoadSaveData();
            AssertChanged(tree);
        }

        [Fact]
        public void WithoutASaveReferenceTheActorKeepsItsValuesUnderItsOwnGuid()
        {
            ForestScene scene = Scene();
            GameActor tree = scene.Trees[0], other = scene.Trees[1];
            tree.isVisible.ResetOnRewind = true;
            Assert.True(tree.GetGlobalBoolValue(0, false));
            Assert.True(tree.GetGlobalBoolValue(1, true));

            Change(tree);
            // Its own keys: bool 1 facing right and int 0 state globally, bool 2 visible per object.
            Assert.False(tree.GetGlobalBoolValue(1, true));
            Assert.Equal((int)GameActorState.Face_Player, tree.GetGlobalIntValue(0, -1));
            Assert.False(tree.GetBoolValue(2, true));
            Assert.True(tree.GetGlobalBoolValue(2, true));
            Assert.True(other.GetGlobalBoolValue(1, true));

            scene.Area.ResetArea();
            Assert.Equal(FacingDirection.Right, tree.facingDirection);
            Assert.True(tree.isVisible.value && tree.isActorVisible);
            Assert.False(tree.isActorActive);

            // Changes made without saving are not stored: the load brings back what was saved, or
            // the initial value where nothing was.
            tree.SetActorState(GameActorState.None, true, false);
            other.SetFacingDirection(FacingDirection.Left, true, false);
            scene.Area.LoadSaveData();
            AssertChanged(tree);
            Assert.Equal(FacingDirection.Right, other.facingDirection);
            Assert.Equal(1, ScaleX(other));
        }

        [Fact]
        public void TwoActorsOnOneSaveReferenceShareItsState()
        {
            SaveReferenceGameActor save = SaveReference();
            ForestScene scene = Scene(save, save);
            GameActor a = scene.Trees[0], b = scene.Trees[1];
            // Entering the first area enabled its tree, and with it the other one.
            Assert.True(b.isActorActive);

            a.SetFacingDirection(FacingDirection.Left, true);
            a.SetActorState(GameActorState.Face_Player, true);
            Assert.Equal(FacingDirection.Left, b.facingDirection);
            Assert.Equal(GameActorState.Face_Player, b.actorState);
            b.SetActorActive(false);
            Assert.False(a.isActorActive);
            a.SetActorVisibleInspector(false);
            Assert.False(a.isActorVisible || b.isActorVisible);

            // A destroyed actor leaves the reference; the others still follow it.
            Object.DestroyImmediate(b.gameObject);
            a.SetActorActiveInspector(true);
            Assert.True(a.isActorActive);
            Assert.DoesNotContain(b, Host.GetField<List<GameActor>>(save, "_actors"));
        }
    }
}
