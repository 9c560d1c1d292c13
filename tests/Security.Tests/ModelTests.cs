/*
 * Checks of the model layer that need no main scene: a rotation recorded and replayed through
 * ActionManager, a stair edit given something that is not a stair, and a wall hole made through
 * WinDoorOperation on a floor with one wall. Tests that touch the engine call EngineHost.Reset
 * first, so each one starts from an empty world.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.HSAction;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class ModelTests
    {
        [Fact]
        public void RotateActionUndoesAndRedoesThroughActionManager()
        {
            EngineHost.Reset();
            Spawn3D obj = Spawn3D.Spawn<Spawn3D>(null, "", Vector3.one, Vector3.zero, Quaternion.identity, Vector3.one);
            ActionManager manager = new ActionManager();

            // The rotation is set between Begin and End. The test expects that pair to give one
            // undoable step.
            manager.Begin<Spawn3DRotateAction>(obj);
            obj.SetRotation(Quaternion.Euler(0f, 90f, 0f));
            manager.End();
            // An edit that changes nothing is not recorded.
            manager.Begin<Spawn3DRotateAction>(obj);
            manager.End();
            // Only the first pair counts, because the second pair changed nothing.
            Assert.Equal(1, manager.UndoCount);

            manager.Undo();
            // Undo restores the identity rotation the object was spawned with (yaw 0). Redo brings
            // back the 90° yaw. Both are compared to two decimal places.
            Assert.Equal(0f, obj.GetRotation().eulerAngles.y, 2);
            manager.Redo();
            Assert.Equal(90f, obj.GetRotation().eulerAngles.y, 2);
        }

        // A stair edit begun on something that is not a stair does nothing and records nothing.
        [Fact]
        public void StairEditOnSomethingElseDoesNothing()
        {
            StairPropertyChangeAction action = new StairPropertyChangeAction();
            action.OnInstantiate(new object());
            Assert.False(action.Execute());
        }

        [Fact]
        public void WallHoleKeepsItsPlaceOnItsWall()
        {
            EngineHost.Reset();
            Floor floor = TSingleton<House>.Instance().CreateDefaultFloor();
            floor.OpLayer.AddLine(new Vector2(0f, 0f), new Vector2(4f, 0f));
            floor.UpdateWalls();
            Wall wall = floor.GetWalls()[0];
            Drag2DInfo info = new Drag2DInfo(DragType.WallHole);
            // The line runs 4 m along x, so a drag point at x = 1 lies a quarter of the way along
            // it. That gives the 0.25 ratio checked below.
            info.InitSegment(floor.OpLayer, wall.Segment, new Vector2(1f, 0f));

            WallHole hole = (WallHole)TSingleton<WinDoorOperation>.Instance().CreateNewWinDoor(floor, info);

            Assert.Contains(hole, floor.GetWallHoles(wall));
            Assert.Equal(0.25f, hole.GetRatio(), 3);
            // Raising the base height must keep the hole on the same wall at the same ratio. Only
            // its y changes, to the floor's start height plus 1.
            hole.SetDragInfoBaseHeight(1f);
            Assert.Same(wall, hole.GetOwner<Wall>());
            Assert.Equal(0.25f, hole.GetRatio(), 3);
            Assert.Equal(floor.GetStartHeight() + 1f, hole.GetPosition().y, 3);

            // The hole opens on the face its normal points out of, and Rotate takes it across.
            Vector2 normal = hole.GetNormal();
            Vector2 face = hole.GetBottomPoints()[0];
            // The bottom point minus the hole's point on the centre line (1, 0), projected on the
            // normal, gives half the wall's thickness.
            Assert.Equal(wall.Thickness * 0.5f, Vector2.Dot(face - new Vector2(1f, 0f), normal), 3);
            hole.Rotate();
            Assert.Equal(-normal, hole.GetNormal());
            Assert.Equal(-wall.Thickness * 0.5f, Vector2.Dot(hole.GetBottomPoints()[0] - new Vector2(1f, 0f), normal), 3);
            Assert.Equal(0.25f, hole.GetRatio(), 3);
        }
    }
}
