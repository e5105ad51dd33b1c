/*
 * Tests of the grid path finder and of a character following a path. Both tests build the same 6x6
 * grid with a wall and check a way from (0, 0) to (4, 0) through AssertPathAroundWall. The walking
 * test reads the anchor's cell on each frame that FrameLoop runs, so the cells it visits must form
 * that same path. Dispose resets FrameLoop after each test.
 */
using System;
using System.Collections.Generic;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NavigationTests : IDisposable
    {
        private static readonly GridNodeID start = new GridNodeID(0, 0);
        private static readonly GridNodeID destination = new GridNodeID(4, 0);

        /// <summary>
        /// A 6x6 grid with a wall on x = 2 from y = 0 to y = 4, and a destination cell one unit
        /// high: the way from (0, 0) to (4, 0) goes round the wall's end at (2, 5).
        /// </summary>
        private static NavigationGridComponentBase CreateGrid()
        {
            var grid = new GameObject("Grid").AddComponent<NavigationGridComponentBase>();
            var cells = new List<GridNode>();
            for (int y = 0; y < 5; y++)
            {
                // Cells (2, 0) to (2, 4) are obstacles, which leaves (2, 5) as the only free cell
                // in that column.
                cells.Add(new GridNode(2, y, 0.0f, CellFlags.Obstacle));
            }
            // The destination is given a height of 1, which the walking test later checks on the
            // character's position.
            cells.Add(new GridNode(destination.x, destination.y, 1.0f));
            grid.Initialize(6, 6, 1.0f, cells);
            return grid;
        }

        private static void AssertPathAroundWall(NavigationGridComponentBase grid, List<NavigationNode> path)
        {
            // Seven steps from (0, 0) to (2, 5) and seven from there to (4, 0) make 14 steps, so
            // 15 nodes with both ends.
            Assert.Equal(15, path.Count);
            Assert.Equal(grid.GetNavigationNode(start), path[0]);
            Assert.Equal(grid.GetNavigationNode(destination), path[^1]);
            Assert.Contains(grid.GetNavigationNode(new GridNodeID(2, 5)), path);
            for (int i = 1; i < path.Count; i++)
            {
                Assert.False(path[i].HasFlag(CellFlags.Obstacle));
                // Each step moves exactly one cell along one axis, so no diagonal or jump appears.
                Assert.Equal(1.0f, grid.ComputeManhatanDistance(path[i - 1], path[i], DistanceUnit.Cells));
            }
        }

        [Fact]
        public void AStarFindsThePathAroundBlockedCells()
        {
            var grid = CreateGrid();

            var path = grid.FindPath(grid.GetNavigationNode(start), grid.GetNavigationNode(destination), CellFlags.None);

            AssertPathAroundWall(grid, path);
            // (2, 2) is an obstacle, and FindPath returns null for it.
            Assert.Null(grid.FindPath(grid.GetNavigationNode(start), grid.GetNavigationNode(new GridNodeID(2, 2)), CellFlags.None));
        }

        [Fact]
        public void CharacterWalksThePathCellByCellOverFrames()
        {
            var grid = CreateGrid();
            var character = new GameObject("Hero");
            var anchor = character.AddComponent<NavigationAnchorComponentBase>();
            var locomotion = character.AddComponent<LocomotionComponent>();
            // Puts the character on the start cell before the walk.
            locomotion.SnapToCell(grid.GetNavigationNode(start));
            int completions = 0;
            locomotion.onFollowPathComplete.AddListener(gameObject => completions++);

            // MoveTo returns the 15 nodes of the path.
            Assert.Equal(15, locomotion.MoveTo(grid.GetNavigationNode(destination), CellFlags.None));
            var cellsVisited = new List<NavigationNode> { anchor.CurrentCell };
            Assert.True(FrameLoop.RunUntil(() =>
            {
                // A cell is recorded only when it changes, so frames spent between two cells add
                // nothing.
                if (anchor.CurrentCell != cellsVisited[^1])
                {
                    cellsVisited.Add(anchor.CurrentCell);
                }
                return !locomotion.IsMoving();
            }, 2000));

            AssertPathAroundWall(grid, cellsVisited);
            Assert.Equal(1, completions);
            Assert.Equal(grid.GetNavigationNode(destination).GetPosition(), character.transform.position);
            // The character ends at the destination cell's height of 1.
            Assert.Equal(1.0f, character.transform.position.y);
            // The anchor is now found on the destination cell and no longer on the start cell.
            Assert.Same(anchor, grid.GetNavigationNode(destination).FindFirstAnchorsWithComponent<NavigationAnchorComponentBase>());
            Assert.Empty(grid.GetNavigationNode(start).FindAnchorsWithComponent<NavigationAnchorComponentBase>());
        }

        public void Dispose()
        {
            FrameLoop.Reset();
        }
    }
}
