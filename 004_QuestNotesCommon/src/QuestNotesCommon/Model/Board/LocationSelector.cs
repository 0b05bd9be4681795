/*
 * Answers grid movement questions for characters on a board. CanMove is the base test: a cell
 * needs a tip and every character standing on it must be passable according to CanMoveOverBy.
 * GetNeighbors and IsAvaiableLocation build the surrounding cells on top of it, blocking diagonal
 * steps that cut a corner. GetShortestPath runs a breadth-first search over them, and
 * GetNextLocation takes its first step or falls back to a direct step. Characters on a cell come
 * from the container given to the constructor, defaulting to UserDataManager.Scene, while
 * GetNearestAvailableLocation reads the scene directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Interface;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Model.Board
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// マップ上で場所を指定するクラス
    /// </summary>
    public class LocationSelector
    {
        /// <summary>
        /// Only CanMove reads this, to list the characters on a cell.
        /// </summary>
        private ILocationContainer _locationContainer;

        /// <summary>
        /// LocationSelectorのインスタンスを生成します
        /// </summary>
        /// <param name="locationContainer"></param>
        public LocationSelector(ILocationContainer locationContainer = null)
        {
            _locationContainer = locationContainer;

            // Without a container the current scene is used.
            if (_locationContainer == null)
                _locationContainer = UserDataManager.Scene;
        }

        /// <summary>
        /// 指定したキャラクターの最短経路を取得します
        /// </summary>
        /// <param name="character">対象のキャラクター</param>
        /// <param name="goal">指定場所</param>
        /// <param name="passThroughObjects">オブジェクトをすり抜けるか</param>
        /// <returns></returns>
        public List<Location> GetShortestPath(Character character, Location goal, bool passThroughObjects = false)
        {
            Location start = character.Location;
            Queue<Location> q = new Queue<Location>();
            // prev maps each reached cell to the cell it was first reached from and doubles as the
            // visited set; start is never a key, so it is excluded explicitly below.
            Dictionary<Location, Location> prev = new Dictionary<Location, Location>();

            q.Enqueue(start);

            while (q.Count > 0)
            {
                Location point = q.Dequeue();

                // Stops once the goal is dequeued; cells still queued are ignored.
                if (point.Equals(goal))
                    break;

                // passThroughObjects picks the noCharacterObject rule, otherwise Tip. Passing goal
                // as the exception lets the goal cell count even if CanMove rejects it, such as
                // when a character stands there. Ordering by Manhattan distance puts the four
                // straight steps before the diagonals, so straight moves win ties.
                foreach (Location neighbor in GetNeighbors(point, passThroughObjects ? BoardUtility.AcceptableNeighbors.noCharacterObject : BoardUtility.AcceptableNeighbors.Tip, character, goal).OrderBy(p => Math.Abs(p.X - point.X) + Math.Abs(p.Y - point.Y)))
                {
                    if (!prev.ContainsKey(neighbor) && !neighbor.Equals(start))
                    {

                        prev[neighbor] = point;
                        q.Enqueue(neighbor);
                    }
                }
            }

            List<Location> path = new List<Location>();
            // With no route, or when the goal equals the start, prev never holds the goal and an
            // empty list is returned.
            if (prev.ContainsKey(goal))
            {
                Location walk = goal;
                // Walking back from the goal yields a list without the start and ending at the
                // goal: from (0,0) to (2,0) over open cells it is [(1,0),(2,0)].
                while (!walk.Equals(start))
                {
                    path.Add(walk);
                    walk = prev[walk];
                }
                path.Reverse();
            }

            return path;
        }

        /// <summary>
        /// キャラクターが移動可能な場所かを判定します
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public bool CanMove(Location location, Character character)
        {
            if (!BoardUtility.HasTip(location))
                return false;

            foreach (var attendCharacter in _locationContainer.GetAttendCharactersByLocation(location))
            {
                var locationSelector = new LocationSelector(null);
                if (!locationSelector.CanMoveOverBy(attendCharacter, character))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 指定したキャラクターが到達可能な場所かどうかを判定します。
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="acceptableNeighbors"></param>
        /// <param name="character"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        private bool IsAvaiableLocation(Location from, Location to, BoardUtility.AcceptableNeighbors acceptableNeighbors, Character character, Location? exception = null)
        {
            // A cell is never its own neighbour, which drops the centre of GetNeighbors' 3x3 loop.
            if (from.Equals(to))
                return false;

            // All skips the target-cell test entirely.
            if (acceptableNeighbors != global::QuestNotesCommon.Utility.BoardUtility.AcceptableNeighbors.All)
            {

                // In Tip mode a cell whose HasTip is true is accepted whoever stands on it; any
                // other case must pass CanMove unless it is the exception cell.
                if (acceptableNeighbors != global::QuestNotesCommon.Utility.BoardUtility.AcceptableNeighbors.Tip || !to.HasTip())
                {
                    if (!CanMove(to, character) && !to.Equals(exception))
                        return false;
                }
            }

            // The corner check applies in every mode: stepping from (0,0) to (1,1) needs both
            // (1,0) and (0,1) to pass CanMove, so diagonals cannot squeeze between two blocked
            // cells.
            if (from.X != to.X && from.Y != to.Y)
            {
                if (!CanMove(new Location(to.X, from.Y), character) || !CanMove(new Location(from.X, to.Y), character))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 指定したキャラクターが到達可能な近隣の場所を取得します。
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private List<Location> GetNeighbors(Location point, BoardUtility.AcceptableNeighbors acceptableNeighbors, Character character, Location? exception = null)
        {
            var locations = new List<Location>();
            // Offsets -1 to 1 on both axes give the eight surrounding cells as candidates.
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    var neighbor = new Location(point.X + x, point.Y + y);
                    if (IsAvaiableLocation(point, neighbor, acceptableNeighbors, character, exception))
                        locations.Add(neighbor);
                }
            }
            return locations;
        }

        /// <summary>
        /// 現在地から最も近い到達可能な地点を取得します。
        /// </summary>
        /// <param name="point"></param>
        /// <param name="maxDepth">最大で何回探索するか</param>
        /// <returns></returns>
        public Location? GetNearestAvailableLocation(Location point, bool isAllowStack, int maxDepth = 50)
        {
            var queue = new Queue<Location>();
            // Visited cells, checked by a linear Contains.
            var prev = new List<Location>();

            queue.Enqueue(point);

            int depth;

            // depth counts dequeued cells, not distance rings, so the default of 50 allows at most
            // 51 expansions before null is returned.
            for (depth = 0; depth <= maxDepth && queue.Count > 0; depth++)
            {
                var current = queue.Dequeue();
                // All with a null character leaves only the corner check, so blocked cells are
                // still expanded and the search can cross them.
                var neighbors = GetNeighbors(current, BoardUtility.AcceptableNeighbors.All, null);

                // Shuffling picks randomly among equally near free cells.
                neighbors.Shuffle();

                if (depth == 0)
                {
                    // On the first pass the starting point is tried before its neighbours, so a
                    // free starting point is returned as is.
                    neighbors.Insert(0, point);
                }

                foreach (var neighbor in neighbors)
                {
                    if (!prev.Contains(neighbor))
                    {
                        var neighborChar = UserDataManager.Scene.GetAttendCharacters().Where(p => p.Location == neighbor).FirstOrDefault();
                        // A cell is returned when CanMove allows it with no mover and, when
                        // isAllowStack is true, no attending scene character stands on it;
                        // otherwise it is queued for expansion.
                        if (CanMove(neighbor, null) && (!isAllowStack || neighborChar == null))
                            return neighbor;
                        else
                        {
                            queue.Enqueue(neighbor);
                            prev.Add(neighbor);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 次に移動する場所を取得します。
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        public Location? GetNextLocation(Character character, bool isThought)
        {
            Location nextLocation = default(Location);

            // Null when there is no target or the character is already on it.
            if (character.Location == character.BoardObject.TargetLocation || character.BoardObject.TargetLocation == null)
            {
                return null;
            }

            // The path excludes the current cell, so its first entry is the next step.
            var path = GetShortestPath(character, (Location)character.BoardObject.TargetLocation);                                                // 最短経路を取得

            if (path.Count > 0)
            {
                nextLocation = path.First();
            }
            else
            {
                // Without a path, up to three single steps toward the target are tried: diagonal,
                // then horizontal, then vertical. For a character at (0,0) aiming at (3,-2) these
                // are (1,-1), (1,0) and (0,-1).
                int xSignum = MathUtility.Sign(character.BoardObject.TargetLocation.Value.X - character.Location.X);     // xの差の値(正負)
                int ySignum = MathUtility.Sign(character.BoardObject.TargetLocation.Value.Y - character.Location.Y);     // yの差の値(正負)

                for (int attempts = 0; attempts < 3; attempts++)
                {
                    int xValue, yValue;
                    switch (attempts)
                    {
                        case 0: xValue = xSignum; yValue = ySignum; break;
                        case 1: xValue = xSignum; yValue = 0; break;
                        default: xValue = 0; yValue = ySignum; break;
                    }

                    nextLocation = new Location(character.Location.X + xValue, character.Location.Y + yValue);

                    // The first movable candidate wins; with isThought the first candidate is
                    // taken unchecked. If none is movable, the vertical candidate is returned
                    // anyway.
                    if (CanMove(nextLocation, character) || isThought)
                    {
                        break;
                    }
                }
            }
            return nextLocation;
        }

        /// <summary>
        /// ノックバック先の場所を取得します。
        /// </summary>
        /// <param name="characterId"></param>
        /// <param name="targetCharacterId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public Location GetKnockbackLocation(string characterId, string targetCharacterId, int count)
        {
            // Missing characters or a NoLocation position give NoLocation.
            Character target = DataContainerManager.CharacterContainer.Get(targetCharacterId);
            Character character = DataContainerManager.CharacterContainer.Get(characterId);

            if (character != null && target != null)
            {
                if (character.Location == Location.NoLocation || target.Location == Location.NoLocation)
                    return Location.NoLocation;

                // The target is pushed away from the character by count cells on each axis where
                // they differ, since -xSub / Math.Abs(xSub) is 1 or -1. With the character at
                // (2,5), the target at (4,5) and count 3, xSub is -2 and the result is (7,5).
                // Diagonal neighbours are pushed diagonally, and the result is not checked with
                // CanMove.
                int xSub = (character.Location.X - target.Location.X);
                int ySub = (character.Location.Y - target.Location.Y);
                int x = target.Location.X;
                int y = target.Location.Y;
                if (xSub != 0)
                {
                    x += (-xSub / Math.Abs(xSub) * count);
                }
                if (ySub != 0)
                {
                    y += (-ySub / Math.Abs(ySub) * count);

                }
                return new Location(x, y);
            }
            return Location.NoLocation;
        }

        /// <summary>
        /// キャラクターが斜め移動可能かを判定します。
        /// </summary>
        /// <returns></returns>
        public bool CanMoveSkew(Character character, Directions direction)
        {
            // Y grows downward here, since Down pairs with AddY(1). A diagonal is allowed only if
            // both straight cells beside it pass CanMove; directions without a diagonal pair
            // return true.
            if (direction.HasFlag(Directions.Down) && direction.HasFlag(Directions.Left))
            {
                if (CanMove(character.Location.AddX(-1), character))
                    return CanMove(character.Location.AddY(1), character);
                else
                    return false;
            }
            else if (direction.HasFlag(Directions.Down) && direction.HasFlag(Directions.Right))
            {
                if (CanMove(character.Location.AddX(1), character))
                    return CanMove(character.Location.AddY(1), character);
                else
                    return false;
            }
            else if (direction.HasFlag(Directions.Up) && direction.HasFlag(Directions.Left))
            {
                if (CanMove(character.Location.AddX(-1), character))
                    return CanMove(character.Location.AddY(-1), character);
                else
                    return false;
            }
            else if (direction.HasFlag(Directions.Up) && direction.HasFlag(Directions.Right))
            {
                if (CanMove(character.Location.AddX(1), character))
                    return CanMove(character.Location.AddY(-1), character);
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 移動要求者がすり抜けられるキャラクターかどうかを判定する。
        /// </summary>
        /// <param name="character"></param>
        /// <param name="moveOwner"></param>
        /// <returns></returns>
        public bool CanMoveOverBy(Character character, Character moveOwner)
        {
            // A character with no board object blocks movement.
            if (character.BoardObject != null)
            {
                // Outside an active scene, player characters never block.
                if (!UserDataManager.IsActiveScene && character.BoardObject.ObjectType == ObjectType.Player)
                {
                    return true;
                }
                // Players, NPCs and objects block unless they share the mover's party or are
                // knocked out or not attending the scene; with a null mover the party exemption
                // never applies.
                if (character.BoardObject.ObjectType == ObjectType.Player || character.BoardObject.ObjectType == ObjectType.Npc || character.BoardObject.ObjectType == ObjectType.Object )
                {
                    //自パーティメンバの場合
                    if (moveOwner != null && moveOwner.IsSamePartyWith(character.Id))
                    {
                        return true;
                    }
                    //気絶中or不参加中
                    if (character.IsKnockedOut() ||
                         !character.IsAttendScene())
                    {
                        return true;
                    }

                    return false;
                }
                else if (character.BoardObject.ObjectType == ObjectType.Item || character.BoardObject.ObjectType == ObjectType.TipObject)
                {
                    // Items and tip objects never block; any other object type does.
                    return true;
                }
            }
            return false;
        }
    }
}
