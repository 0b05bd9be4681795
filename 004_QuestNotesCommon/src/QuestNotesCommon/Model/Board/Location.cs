/*
 * Immutable-style value type for a board square. Distance counts a diagonal as one square, so the
 * distance is the larger of the X and Y differences. It also supports neighbour tests and
 * eight-way direction flags. Equality, hashing and the == and != operators all compare X and Y.
 */
using System;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Model.Board
{
    /// <summary>
    /// ボード上の地点（マスの座標）を表します。
    /// 斜めも1マスと数える正方形のマス目上の座標です。
    /// </summary>
    public partial struct Location : IEquatable<Location>
    {
        /// <summary>
        /// 地点を持たないことを表す値を取得します。
        /// </summary>
        public static Location NoLocation
        {
            // A new (-1, -1) value is built on every read; since equality compares coordinates,
            // checks such as location == NoLocation work.
            get { return new Location(-1, -1); }
        }

        /// <summary>
        /// Location のインスタンスを生成します。
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public Location(int x, int y)
            : this()
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// X座標を取得または設定します。
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Y座標を取得または設定します。（下向きが正）
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// X方向に移動した地点を取得します。
        /// </summary>
        /// <param name="value">移動量</param>
        /// <returns>移動先の地点</returns>
        public Location AddX(int value)
        {
            return new Location(this.X + value, this.Y);
        }

        /// <summary>
        /// Y方向に移動した地点を取得します。
        /// </summary>
        /// <param name="value">移動量</param>
        /// <returns>移動先の地点</returns>
        public Location AddY(int value)
        {
            return new Location(this.X, this.Y + value);
        }

        /// <summary>
        /// 指定した地点までの距離（マス数）を取得します。
        /// 斜めの移動も1マスと数えます。
        /// </summary>
        /// <param name="location">対象の地点</param>
        /// <returns>距離</returns>
        public int GetDistance(Location location)
        {
            // For example, from (0,0) to (3,-2) the differences are 3 and 2, so the distance is 3.
            return Math.Max(Math.Abs(location.X - this.X), Math.Abs(location.Y - this.Y));
        }

        /// <summary>
        /// 指定した地点と隣接しているか（同じ地点を含む）を判定します。
        /// </summary>
        /// <param name="location">対象の地点</param>
        /// <returns>隣接している場合はtrue</returns>
        public bool IsNext(Location location)
        {
            // Distance 0 passes, so a location counts as next to itself.
            return this.GetDistance(location) <= 1;
        }

        /// <summary>
        /// 指定した地点への向きを取得します。
        /// 地点がない場合、同じ地点の場合は <see cref="Directions.None"/> を返します。
        /// </summary>
        /// <param name="location">対象の地点</param>
        /// <returns>向き</returns>
        public Directions GetDirection(Location? location)
        {
            // The comparison uses the value, so only a null argument or identical coordinates give
            // None.
            if (location == null || location.Value == this)
            {
                return Directions.None;
            }

            // Vertical and horizontal flags are OR-ed together. Y grows downward, so from (2,2) to
            // (3,1) the result is Up | Right, and a purely horizontal target sets only Right or
            // Left.
            Directions direction = 0;
            if (location.Value.Y < this.Y)
            {
                direction |= Directions.Up;
            }
            else if (location.Value.Y > this.Y)
            {
                direction |= Directions.Down;
            }

            if (location.Value.X > this.X)
            {
                direction |= Directions.Right;
            }
            else if (location.Value.X < this.X)
            {
                direction |= Directions.Left;
            }
            return direction;
        }

        public bool Equals(Location other)
        {
            return this.X == other.X && this.Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is Location && this.Equals((Location)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Overflow in the multiplication wraps instead of throwing; equal locations always
                // hash equally.
                return (this.X * 397) ^ this.Y;
            }
        }

        /// <summary>
        /// 地点を「x,y」の文字列で取得します。
        /// </summary>
        public override string ToString()
        {
            // For example, (3,-1) becomes "3,-1".
            return this.X + "," + this.Y;
        }

        public static bool operator ==(Location left, Location right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Location left, Location right)
        {
            return !left.Equals(right);
        }
    }
}
