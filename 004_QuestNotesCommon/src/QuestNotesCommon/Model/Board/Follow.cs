/*
 * Keeps a doubly linked follow chain between board objects: on each object, Followed is the next
 * object behind it and Following is the one it trails. Add appends to the tail of the chain, Reset
 * splices the owner out, and Clear drops both links without touching the neighbours. Move hands a
 * copied move context to the first object down the chain that is free to move.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Board
{
    public class Follow
    {
        private readonly BoardObject _ownObject;

        public Follow(BoardObject own)
        {
            _ownObject = own;
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public BoardObject Followed { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public BoardObject Following { get; set; }

        public void Clear()
        {
            Followed = null;
            Following = null;
        }

        public void FollowOwner()
        {
            // Only when the local character owns its party and this object is one of that party's
            // characters is it appended to the local character's chain.
            if (UserDataManager.Character.Party != null &&
                UserDataManager.Character.Party.OwnerId == UserDataManager.Character.Id &&
                UserDataManager.Character.Party.Character.Find(_ownObject.Id) != null)
            {
                var board = UserDataManager.Scene.GetBoardObject(UserDataManager.Character.Id);
                if (board != null)
                {
                    board.Follow.Add(_ownObject);
                }
            }
        }

        public void Reset()
        {
            if (Following != null)
            {
                // The predecessor is detached first, then relinked to the successor if there is
                // one, so A→B→C becomes A→C when B resets.
                Following.Follow.Followed = null;
                if (Followed != null)
                {
                    Following.Follow.Followed = Followed;
                    Followed.Follow.Following = Following;
                }
                Following = null;
            }
            Followed = null;
        }

        public void Add(BoardObject boardObject)
        {
            // Duplicates are caught only against the immediate follower and the owner itself, not
            // against deeper chain members.
            if (Followed != null && Followed.Id == boardObject.Id ||
                _ownObject.Id == boardObject.Id) return;

            if (Followed != null)
            {
                // Recursion walks down to the tail, so adding D to A→B→C gives A→B→C→D.
                Followed.Follow.Add(boardObject);
            }
            else
            {
                if (boardObject.Follow.Following != null)
                {
                    // An object already trailing someone is first unhooked from its old leader;
                    // anything behind it keeps following it.
                    boardObject.Follow.Following.Follow.Followed = null;
                }
                Followed = boardObject;
                boardObject.Follow.Following = _ownObject;
            }
        }

        public BoardObject GetAvailableFollowed()
        {
            if (Followed == null) return null;

            var followed = Followed.Character;
            // A follower is skipped while it has an Action or Move condition or is not attending
            // the scene, and the search continues down the chain; null means none qualified.
            if (!followed.HasCondition(ConditionType.Action) &&
                followed.IsAttendScene() &&
                !followed.HasCondition(ConditionType.Move))
            {
                return Followed;
            }
            else
            {
                return Followed.Follow.GetAvailableFollowed();
            }
        }

        public bool IsRequireMove(MoveContext context)
        {
            return !UserDataManager.IsActiveScene && !context.IgnoreWait;
        }

        public Task<bool> Move(Location target, MoveContext context)
        {
            var followed = GetAvailableFollowed();
            if (followed != null)
            {
                var subContext = context.CopyFor(target);
                subContext.Notification = MoveNotificationType.Both;
                return followed.Move(subContext);
            }
            else
            {
                return TaskUtility.True;
            }
        }
    }
}
