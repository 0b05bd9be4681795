/*
 * Bundles one action with the reactions it provoked, and resolves them into a result that can be
 * loaded, broadcast and shown. Create runs the action and then each reaction against it. If any
 * Run call returns true, Restart calls Restart on every piece and runs Create again. After a
 * failed hit, only reactions whose skill allows it are run. Broadcast serializes the whole result
 * into an EffectMessage for other clients and then shows it locally through the action manager.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Presenter;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model
{
  [DataContract]
  public class ResultData
  {
    public ResultData()
    {
    }

    [DataMember]
    public ActionData ActionData { get; set; }
    [DataMember]
    public List<ReactionData> ReactionDatas { get; set; }

    /// <summary>
    /// Starts loading the action and every reaction and returns the tasks without awaiting them.
    /// Null parts are skipped, so an empty result gives an empty sequence.
    /// </summary>
    public IEnumerable<Task> Load()
    {
      var tasks = new List<Task>();
      if (ActionData != null)
      {
        tasks.Add(ActionData.Load());
      }
      if (ReactionDatas != null)
      {
        foreach(var reactionData in ReactionDatas)
        {
          tasks.Add(reactionData.Load());
        }
      }
      return tasks;
    }
    
    public Task<bool> Broadcast(bool isAction, bool isRound, string operatorId)
    {

      var msg = new EffectMessage();
      msg.IsAction = isAction;
      msg.IsRound = isRound;
      msg.OperatorId = operatorId;
      // The message carries the full JSON of this result, including the reaction list in its final
      // order.
      msg.SerializedData = SerializeUtility.SerializeJson(this);

      UserDataManager.QuestNotesClient.SendMessage(msg, true);

      // The display is told to include everything when either isAction or isRound is true.
      return UserDataManager.ActionManager.ShowResultAsync(this, isAction || isRound, operatorId);
    }

    /// <summary>
    /// 生成時に予め実行することで、予め生成を確定しておき、他のアクションに影響受けないようにできる
    /// </summary>
    /// <param name="actionData"></param>
    /// <param name="reactions"></param>
    /// <returns></returns>
    public static ResultData CreateWithPrepare(ActionData actionData, List<ReactionData> reactions)
    {
      // Every piece is prepared before Create runs, so their generated values are fixed first. The
      // reactions argument must not be null, because the foreach would throw.
      actionData.Prepare();
      foreach (var data in reactions)
      {
        data.Prepare();
      }
      return Create(actionData, reactions);
    }

    private static ResultData Restart(ActionData actionData, List<ReactionData> reactionDatas = null)
    {
      actionData.Restart();
      // The action is marked as restarted. Reactions only call Restart, and whatever they do with
      // IsRestartCalled drives the sort at the end of Create.
      actionData.IsRestartCalled = true;
      if (reactionDatas != null)
      {
        foreach (var data in reactionDatas)
        {
          data.Restart();
        }
      }
      // Calls Create again with the full, unfiltered reaction list, even when the first pass only
      // used the reactions allowed after a failure.
      return Create(actionData, reactionDatas);
    }

    /// <summary>
    /// 照準器ならば、行動失敗時に影響を受けないのでレスポンスに含める
    /// </summary>
    /// <param name="reacion"></param>
    /// <returns></returns>
    private static bool IsEnableToFailedAction(ReactionData reacion)
    {
      // Only reactions that come from a CharacterSkill can qualify; any other EffectableData gives
      // false.
      var effectableData = reacion.EffectableData as CharacterSkill;
      if (effectableData == null) return false;
      return effectableData.Skill.IsEnableToFailedAction;
    }

    /// <summary>
    /// レスポンスも含めて結果データを生成する
    /// </summary>
    /// <param name="actionData"></param>
    /// <param name="reactionDatas"></param>
    /// <returns></returns>
    public static ResultData Create(ActionData actionData, List<ReactionData> reactionDatas = null)
    {
      var result = new ResultData();
      result.ActionData = actionData;

      bool isValidCharacter = false;
      //行動失敗したと思われる場合は飛ばす
      if (actionData.Character != null && !actionData.HitResult.IsFailed())
      {
        //行動用の使用者を取って、効果を生成する
        isValidCharacter = actionData.Run();
        // The || keeps true if either the action's Run or any reaction's Run returned true. The
        // reactions are still run even when the action already returned true.
        isValidCharacter = CreateReactionEffect(actionData, reactionDatas, result) || isValidCharacter;

        //行動する側としても使用できる効果があったら適用する
        actionData.SetAdditionalResultEffect();
      }
      //行動失敗した場合のみ、反応する側の一部のエフェクトを実行
      else
      {
        // When reactionDatas is null, ?.Where gives null, and result.ReactionDatas stays null.
        isValidCharacter = CreateReactionEffect(actionData, reactionDatas?.Where(p =>
          IsEnableToFailedAction(p)), result);
      }

      //レスポンス側がRestartCalledの場合は実行
      if (isValidCharacter)
      {
        return Restart(actionData, reactionDatas);
      }

      //RestartCalledのものを先頭に並べる
      if (result.ReactionDatas != null)
      {
        // OrderByDescending on a bool puts true before false, and the sort is stable. For
        // reactions [A(false), B(true), C(false)] the order becomes [B, A, C].
        result.ReactionDatas = result.ReactionDatas.OrderByDescending(p => p.IsRestartCalled)
          .ToList();
      }

      return result;
    }

    private static bool CreateReactionEffect(ActionData actionData, IEnumerable<ReactionData> reactionDatas, ResultData result)
    {
      bool isValidCharacter = false;
      //登録されたレスポンスの実行
      if (reactionDatas != null)
      {
        // This replaces the list even when the sequence is empty, so a non-null input always
        // leaves a non-null (possibly empty) list.
        result.ReactionDatas = new List<ReactionData>();
        foreach (var data in reactionDatas)
        {
          if (data.Character != null)
          {
            //リアクションの実行
            if (data.Run(actionData))
            {
              isValidCharacter = true;
            }

            //リアクションしたキャラクターに対して効果の実行
            data.SetAdditionalResultEffect();

            // Reactions with a null Character are neither run nor included in the result.
            result.ReactionDatas.Add(data);
          }
        }
      }
      return isValidCharacter;
    }

    /// <summary>
    /// テキストウインドウを生成する
    /// </summary>
    public Task Show()
    {
      var presentar = new ActionDataPresenter(ActionData, ReactionDatas);
      return presentar.Show();
    }
  }
}
