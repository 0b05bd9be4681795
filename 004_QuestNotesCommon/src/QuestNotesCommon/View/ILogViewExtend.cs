/*
 * Applies the face shown with a broadcast message to a character. For Board and Party broadcasts
 * it sets or clears the character's temporary face image URL. For any other type it sets the face
 * id on the matching attendee in the log view's view model.
 */
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.View
{
    public static class ILogViewExtend
    {
        public static void SetTempFace(this ILogView logView, BroadcastType type, FragmentCollection fragments, Character character)
        {
            string faceImageId = null;

            // Only the first FaceFragment is used; with none, faceImageId stays null, which clears
            // the face in both branches.
            var faceFragment = fragments.OfType<FaceFragment>().FirstOrDefault();
            if (faceFragment != null) faceImageId = faceFragment.Id;

            if (type == BroadcastType.Board || type == BroadcastType.Party)
            {
                if (string.IsNullOrEmpty(faceImageId))
                {
                    character.TempFaceImage = null;
                }
                else
                {
                    character.TempFaceImage = CharacterUtility.GetFaceImage(character, faceImageId).ToSecureUrl();
                }
            }
            else
            {
                // If no attendee has this character's id, nothing is changed.
                var attendee = logView.ViewModel.Attendees.Where(p => p.CharacterId == character.Id).FirstOrDefault();
                if (attendee != null) attendee.FaceId = faceImageId;
            }
        }
    }
}
