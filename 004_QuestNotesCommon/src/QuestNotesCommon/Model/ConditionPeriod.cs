/*
 * Describes when a status condition ends and turns that description into Japanese text. The end
 * can be on receiving an effect (Trigger), after the character performs an action (ActionDetect),
 * or at the end of a round (Round, shifted by RevisionRound and optionally rolled with RoundDice).
 * ToString joins whichever of these are set with "、または" and closes the text with "まで、".
 */
using QuestNotesCommon.Effect;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using System;
using System.Linq;
using System.Text;

namespace QuestNotesCommon.Model
{
  /// <summary>
  /// 状態異常の終了条件
  /// </summary>
  [Bridge.Reflectable(Inherits = true)]
  public class ConditionPeriod
  {
    /// <summary>
    /// 修整ラウンド値
    /// </summary>
    public int RevisionRound { get; set; }

    /// <summary>
    /// ラウンド終了時の終了ラウンド値
    /// </summary>
    public int? Round { get; set; }
        
    /// <summary>
    /// ラウンド終了時のラウンドダイス値
    /// </summary>
    public int RoundDice { get; set; }

    /// <summary>
    /// 修正後の値を切り上げ、切り捨てのときにダイスを2分の1にするかのフラグ
    /// </summary>
    public bool IsDiceHalf { get; set; }
    /// <summary>
    /// ○○を受けた時のトリガー
    /// </summary>
    public EffectTypeReactionTrigger Trigger { get; set; }
    /// <summary>
    /// ○○をした時のトリガー
    /// </summary>
    public ActionDetectEffect ActionDetect { get; set; }    

    public ConditionPeriod()
    {
      Round = null;
      Trigger = null;
      ActionDetect = null;
    }

    /// <summary>
    /// Requires Round to be set, because Round.Value throws when it is null. For example, Round 2
    /// with RevisionRound -2 gives 0.
    /// </summary>
    public int GetActualRound()
    {
      return Round.Value + RevisionRound;
    }

    public override string ToString()
    {
      var conditions = new StringBuilder();
      if (Trigger != null)
      {
        conditions.Append(Trigger.CreateEffectTrigger().ToString() + "を受ける");
      }
      if (ActionDetect != null)
      {
        if (conditions.Length != 0)
        {
          conditions.Append("、または");
        }
        conditions.Append(ActionDetect.ToString().Replace("をした時、", "する"));
      }
      // The round clause appears only when Round is set, so ToString never calls GetActualRound
      // with a null Round.
      if (Round != null)
      {
        if (conditions.Length != 0)
        {
          conditions.Append("、または");
        }
        // With no dice and an adjusted round of 0 (for example Round 1, RevisionRound -1), the
        // text is plain "ラウンド終了時" and carries no number.
        if (RoundDice == 0 && GetActualRound() == 0)
        {
          conditions.Append("ラウンド終了時");
        }
        else
        {
          var diceMod = DiceModifierType.None;
          if (IsDiceHalf)
          {
            diceMod = DiceModifierType.HalfRoundUp;
          }
          conditions.Append($"{TextUtility.GetDiceValueText(RoundDice, GetActualRound(), false, diceMod)}ラウンド終了時");
        }
      }
      // When no condition is set the result is an empty string, with no trailing "まで、".
      if (conditions.Length != 0)
      {
        conditions.Append("まで、");
      }
      return conditions.ToString();
    }
  }
}
