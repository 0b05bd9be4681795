/*
 * Finds the icon URL for an inline image in a log. Load sets Url according to Type: an enum icon
 * path, a default action or reaction, an effect, a character condition, or, for any other type,
 * the loaded detail's thumbnail. Text is empty, so the fragment adds no text.
 */
using System.Threading.Tasks;
using System;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using System.Linq;

namespace QuestNotesCommon.Model.View.Log
{
  public class ImageFragment : DetailFragment
  {
    public const string TypeWill = "will";
    public const string TypeAction = "action";
    public const string TypeCheck = "check";
    public const string TypeEffect = "effect";
    public const string TypeCondition = "condition";
    public const string TypeLicense = "license";
    public const string TypeUrl = "url";

    public virtual string Url { get; set; }
    public override string Text {
      get {
        return "";
      }
      set {
      }
    }

    /// <summary>
    /// Writes the fragment as a token; for example, Type "will" with Id "x" gives "[icon:will:x]".
    /// </summary>
    public String ToExpression()
    {
      return String.Format("[icon:{0}:{1}]", Type, Id);
    }

    public override Task Load()
    {
      // A url fragment keeps whatever Url was assigned and looks nothing up.
      if(Type == TypeUrl) {
        return TaskUtility.True;
      }

      if(Type == TypeLicense) {
        var license = EnumUtility.ToEnum<LicenseType>(Id);
        Url = license.ToIconPath();

        return TaskUtility.True;
      }

      if(Type == TypeWill) {
        var will = EnumUtility.ToEnum<WillType>(Id);
        Url = will.ToIconPath();

        return TaskUtility.True;
      }

      // Id is tried first as an action type, and only if that gives Empty, as a reaction type; if
      // both give Empty, Url stays unchanged.
      if(Type == TypeAction) {
        var actionType = EnumUtility.ToEnum<ActionType> (Id);
        if(actionType != ActionType.Empty) {
          var data = Utility.DefaultFactory.DefaultActionFactory.GetDefaultAction (actionType);
          Url = data.ThumbnailImageUri.ToUrlString ().ToSecureUrl ();
        } else {
          var reactionType = EnumUtility.ToEnum<ReactionType> (Id);
          if (reactionType != ReactionType.Empty) {
            var data = Utility.DefaultFactory.DefaultActionFactory.GetDefaultReaction (reactionType);
            Url = data.ThumbnailImageUri.ToUrlString().ToSecureUrl();
          }
        }

        return TaskUtility.True;
      }

      if(Type == TypeCheck) {
        // Any Id other than exactly "success" shows the miss icon.
        if(Id == "success") {
          Url = HitResult.Hit.ToIconPath();
        } else {
          Url = HitResult.Miss.ToIconPath();
        }

        return TaskUtility.True;
      }

      if(Type == TypeEffect) {
        // Matches the effect whose runtime class name equals Id and uses the ".w.png" variant of
        // its image; for example, "a.png" becomes "a.w.png".
        var effect = EditableUtility
          .GetEffectList(EditableTimingType.All, true)
          .Where(p => p.GetType().Name == Id).FirstOrDefault();

        if(effect != null) {
          Url = effect.Image.Replace(".png", ".w.png");
        }

        return TaskUtility.True;
      }

      if(Type == TypeCondition) {
        // Id has the form characterId:typeId; any other part count, an unknown character or an
        // unknown condition type leaves Url unchanged.
        var ids = Id.Split(':');
        if(ids.Length == 2) {
          var characterId = ids[0];
          var typeId = ids[1];

          var character = DataContainerManager.CharacterContainer.Get(characterId);
          if(character != null) {
            var condition = character
              .Condition
              .Where(p => p.Type == typeId).FirstOrDefault();

            if(condition != null) {
              Url = condition.Thumbnail.ToSecureUrl();
            }
          }
        }

        return TaskUtility.True;
      }

      // Every other Type uses the base detail lookup, then takes the thumbnail of the loaded
      // record.
      return base.Load().ContinueWithHandled(p => {
        if(DetailData != null && DetailData.ThumbnailImageUri != null) {
          Url = DetailData.ThumbnailImageUri.ToUrlString().ToSecureUrl();
        }
      });
    }
  }
}
