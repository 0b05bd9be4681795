/*
 * Builds the catalogs of choices an editor offers: variable setters, effects, dice changers, log
 * filters, triggers, targets and commands. Every call creates fresh instances. Several lists read
 * UserDataManager state. The user's type adds the administrator-only effects and decides whether
 * commands are filtered by BrowsableAttribute. Whether the current character is master adds the
 * variable-based triggers and targets. Trigger and target lists are narrowed by an
 * EditableTimingType through IsSuit, which checks nest flags and timing flags separately.
 * ReplaceItem puts an edited instance back into such a list, at the position of the entry with the
 * same type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuestNotesCommon.Effect.DiceChanger;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Target;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Log.LogFilter;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Command;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Effect;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// Stateless helpers; the only state they consult is what UserDataManager exposes at the time
    /// of the call.
    /// </summary>
    public static class EditableUtility
    {
        /// <summary>
        /// 変数定義の種類の一覧を取得する
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<VariableSetterBase> GetVariableList()
        {
            // A new collection of new setters is built per call, so callers can edit the returned
            // items without touching another caller's copies; the sequence order is the order of
            // the Add calls below.
            var list = new ObservableCollection<VariableSetterBase>();
            list.Add(new EnvironmentVariableSetter());
            list.Add(new DateTimeVariableSetter());
            list.Add(new BoardVariableSetter());
            list.Add(new ControlVariableSetter());
            list.Add(new TargetVariableSetter());
            list.Add(new CharacterItemVariableSetter());
            list.Add(new CharacterVariableSetter());
            list.Add(new CharacterSkillVariableSetter());
            list.Add(new RandomDiceVariableSetter());
            list.Add(new RandomVariableSetter());
            list.Add(new ScenarioVariableSetter());
            list.Add(new WebVariableSetter());
            list.Add(new EventVariableSetter());
            return list;
        }

        /// <summary>
        /// 引数に渡す変数定義タイプの一覧を取得
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Type GetSetterArgumentType(Type type)
        {
            // Maps a setter type to the enum type that describes its argument, by exact type
            // equality, so a subclass of a listed setter does not match.
            if (type == typeof(EnvironmentVariableSetter))
            {
                return typeof(EnvironmentVariableType);
            }
            else if (type == typeof(BoardVariableSetter))
            {
                return typeof(BoardVariableType);
            }
            else if (type == typeof(ControlVariableSetter))
            {
                return typeof(ControlVariableType);
            }
            else if (type == typeof(CharacterVariableSetter))
            {
                return typeof(CharacterVariableType);
            }
            else if (type == typeof(CharacterItemVariableSetter))
            {
                return typeof(CharacterItemVariableType);
            }
            else if (type == typeof(CharacterSkillVariableSetter))
            {
                return typeof(CharacterSkillVariableType);
            }
            else if (type == typeof(ScenarioVariableSetter))
            {
                return typeof(ScenarioVariableType);
            }
            // Reached for the setters not mapped above, such as DateTimeVariableSetter,
            // TargetVariableSetter, RandomDiceVariableSetter, RandomVariableSetter,
            // WebVariableSetter and EventVariableSetter, as well as for any other type; null means
            // there is no argument enum.
            return null;
        }

        /// <summary>
        /// 効果の種類の一覧を取得する
        /// </summary>
        /// <param name="timingType"></param>
        /// <param name="isRootEffect"></param>
        /// <returns></returns>
        public static IEnumerable<EffectBase> GetEffectList(EditableTimingType timingType, Boolean isRootEffect)
        {
            // 呼びだしタイミングにより、使用できる効果が限られる場合があるため、使用不能なものは除外する

            // 行動
            if (timingType == EditableTimingType.Command)
            {
                // Command timing is filtered as Action, so an effect whose timing includes Action
                // is also offered for commands; the reassignment only affects this call's local
                // parameter.
                timingType = EditableTimingType.Action;
            }

            // Each entry only carries its ClientEffectType; the matching EffectBase comes from
            // GetEffect further down.
            var effectDataList = new List<EffectData>();

            //// 状態変化
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Status });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.ActionSupport });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Support });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.StatusCondition });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.StatusChangeType });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.TolerantStatusChangeType });

            //// HP/MP変化
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Damage });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.DamageSP });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.DamageAP });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.DamageWill });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Recover });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.RecoverSP });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.RecoverAP });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.RecoverWill });

            //// 状態制御
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.GetCondition });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.ClearCondition });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Move });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Hitch });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Knockback });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.GetSkill });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Event });

            //// その他
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Target });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Dodge });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.ReduceDamage });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Resist });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Deny });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Replace });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Interrupt });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Dice });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Check });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Trigger });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Round });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Count });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.ChangeEffect });
            effectDataList.Add(new EffectData() { ClientEffectType = EffectType.ActionDetect });

            // User is null-checked here, so with no user logged in the list simply lacks the three
            // administrator effects below.
            if (UserDataManager.User != null && UserDataManager.User.UserType == UserType.Administrator)
            {
                effectDataList.Add(new EffectData() { ClientEffectType = EffectType.GetDrop });
                effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Material });
                effectDataList.Add(new EffectData() { ClientEffectType = EffectType.Recipe });
            }

            // Select is deferred, so GetEffect runs again each time the returned sequence is
            // enumerated, and each enumeration yields new effect objects.
            var list = effectDataList.Select(p => p.GetEffect());
            // For All timing no filtering is applied and every effect built above is returned.
            if (timingType != EditableTimingType.All)
            {
                // Keeps an effect whose timing is All or contains every bit of the requested
                // timing; e.g. a request for Action keeps an effect marked Action|Passive but
                // drops one marked only Passive.
                list = list.Where(p => p.EditableTimingType == EditableTimingType.All || p.EditableTimingType.HasFlag(timingType));
            }
            return list;
        }

        /// <summary>
        /// 指定されたデータ構造と同一の型のアイテムと入れ替えて返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="currentItem"></param>
        /// <returns></returns>
        public static IEnumerable<T> ReplaceItem<T>(IEnumerable<T> items, T currentItem)
        {
            // Works on a copy, so the caller's sequence is never modified.
            var list = items.ToList();
            // Finds the first entry whose GetActualType equals the replacement's runtime type; a
            // null currentItem throws here on GetType.
            var item = list.Where(p => p.GetActualType() == currentItem.GetType()).FirstOrDefault();
            // If no entry matched, item is the default value, which is normally absent from the
            // list, so index is -1 and the Remove below removes nothing.
            var index = list.IndexOf(item);
            list.Remove(item);

            // Example: [A, B, C] with a new B-typed item gives index 1, B is removed and the new
            // item is inserted at 1, giving [A, newB, C] with the same length.
            if (index != -1)
            {
                // Re-inserting at the old index keeps the replaced item in the same slot it
                // occupied before.
                list.Insert(index, currentItem);
            }
            else
            {
                // 無かったら先頭に突っ込む
                list.Insert(0, currentItem);
            }

            return list;
        }

        /// <summary>
        /// ダイスの取得方式の一覧を取得する
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<DiceChangerBase> GetDiceChangerList()
        {
            // An iterator, so new changer instances are created on each enumeration rather than
            // once.
            yield return new AllDiceChanger();
            yield return new OrderDiceChanger();
            yield return new ValueDiceChanger();
        }

        /// <summary>
        /// ログフィルターの条件の一覧を取得する
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<LogFilterBase> GetLogFilterList()
        {
            // Same lazy pattern as the dice changers: each enumeration yields new filter instances
            // in this fixed order.
            yield return new CharacterTypeLogFilter();
            yield return new ContentLogFilter();
            yield return new DataLogFilter();
            yield return new FromLogFilter();
            yield return new TypeLogFilter();
        }

        /// <summary>
        /// トリガーの種類の一覧を取得する
        /// </summary>
        /// <param name="timingType"></param>
        /// <returns></returns>
        public static IEnumerable<TriggerBase> GetTriggerList(EditableTimingType timingType)
        {
            // Every call below reads UserDataManager.Character.CharacterBase without a null check,
            // so a current character must be set before calling this method.
            var list = new List<TriggerBase>();

            // Variable-based triggers are only offered when the current character is master.
            if (UserDataManager.Character.CharacterBase.IsMaster())
            {
                list.Add(new VariableTrigger());
                list.Add(new VariableCollectionTrigger());
            }

            list.Add(new SideTrigger());
            list.Add(new RandomTrigger());
            list.Add(new StatusTrigger());
            list.Add(new ConditionTrigger());
            list.Add(new CountTrigger());
            list.Add(new RoundTrigger());
            // The sex, age, class and equip triggers are added for a master, or when the requested
            // timing carries the OnlyNest or Target flag.
            if (UserDataManager.Character.CharacterBase.IsMaster() ||
                timingType.HasFlag(EditableTimingType.OnlyNest) ||
                timingType.HasFlag(EditableTimingType.Target))
            {
                list.Add(new SexTrigger());
                list.Add(new AgeTrigger());
                list.Add(new ClassTrigger());
                list.Add(new EquipTrigger());
            }
            list.Add(new CharacterItemTrigger());
            list.Add(new CharacterSkillTrigger());
            list.Add(new ItemTrigger());
            list.Add(new SkillTrigger());
            list.Add(new RangeTrigger());
            list.Add(new TargetTrigger());
            // The character-ID trigger needs a master and a timing without the Command flag.
            if (UserDataManager.Character.CharacterBase.IsMaster() && !timingType.HasFlag(EditableTimingType.Command))
            {
                list.Add(new CharacterIdTrigger());
            }
            
            list.Add(new ActionTrigger());
            list.Add(new TargetActionTrigger());
            list.Add(new PlotTrigger());
            // This is an exact comparison, not a HasFlag test, so a combined timing that merely
            // includes Passive gets the non-passive reaction triggers.
            if (timingType == EditableTimingType.Passive)
            {
                list.Add(new EffectTypeReactionPassiveTrigger());
                list.Add(new ActionTypeReactionPassiveTrigger());
            }
            else
            {
                list.Add(new EffectTypeReactionTrigger());
                list.Add(new ActionTypeReactionTrigger());
            }
                
            // MultiTrigger is always added, last, in every branch.
            list.Add(new MultiTrigger());
            
            // With All timing the complete list is returned; otherwise the nest flag passed to
            // IsSuit follows whether the request contains OnlyNest, and every other request is
            // checked as NotNest.
            if (timingType != EditableTimingType.All)
            {
                if (timingType.HasFlag(EditableTimingType.OnlyNest))
                {
                    return list.Where(p => IsSuit(p.EditableTimingType, timingType, EditableTimingType.OnlyNest));
                }
                else
                {
                    return list.Where(p => IsSuit(p.EditableTimingType, timingType, EditableTimingType.NotNest));
                }
            }
            return list;
        }

        /// <summary>
        /// タイミングが適正かチェックする
        /// </summary>
        /// <param name="targetTimingType"></param>
        /// <param name="requiredTimingType"></param>
        /// <param name="nestFlag"></param>
        /// <returns></returns>
        private static Boolean IsSuit(EditableTimingType targetTimingType, EditableTimingType requiredTimingType, EditableTimingType nestFlag = EditableTimingType.CanNest)
        {
            // The nest check runs only when a caller passes OnlyNest or NotNest; with the default
            // CanNest it is skipped.
            if (nestFlag == EditableTimingType.OnlyNest || nestFlag == EditableTimingType.NotNest)
            {
                var nestFlagTiming = targetTimingType.GetNestFlag();
                // A candidate fails when its nest flags contain neither the requested nest flag
                // nor CanNest, so a CanNest candidate fits both nested and non-nested requests.
                if (!nestFlagTiming.HasFlag(nestFlag) && !nestFlagTiming.HasFlag(EditableTimingType.CanNest))
                {
                    return false;
                }
            }

            // A candidate whose timing, after RemoveNestFlag, equals All fits every request that
            // passed the nest check.
            if (targetTimingType.RemoveNestFlag() == EditableTimingType.All)
            {
                return true;
            }

            var check = requiredTimingType.RemoveNestFlag();
            // If the request has only nest flags (check is 0), any candidate fits; otherwise the
            // candidate must hold every remaining bit, e.g. a request of OnlyNest|Target gives
            // check = Target, which a candidate marked Target|Action passes.
            return check == 0 || targetTimingType.HasFlag(check);
        }

        /// <summary>
        /// ターゲットの種類の一覧を取得する
        /// </summary>
        /// <param name="timingType"></param>
        /// <returns></returns>
        public static IEnumerable<TargetBase> GetTargetList(EditableTimingType timingType)
        {
            // Built and filtered the same way as GetTriggerList, including its need for a current
            // character with a CharacterBase.
            var list = new ObservableCollection<TargetBase>();
            list.Add(new TriggerTarget());
            list.Add(new CharacteristicTarget());
            list.Add(new RangeTarget());
            list.Add(new RandomTarget());
            list.Add(new StatusTarget());
            list.Add(new AwayTarget());
            list.Add(new ActionTarget());
            list.Add(new TargetActionTarget());
            list.Add(new BetweenTarget());
            list.Add(new LocationTarget());
            
            // VariableTarget is only offered when the current character is master.
            if (UserDataManager.Character.CharacterBase.IsMaster())
            {
                list.Add(new VariableTarget());
            }
            list.Add(new MultiTarget());

            // Uses the same OnlyNest/NotNest choice as the trigger list, so both lists filter a
            // given timing in the same way.
            if (timingType != EditableTimingType.All)
            {
                if (timingType.HasFlag(EditableTimingType.OnlyNest))
                {
                    return list.Where(p => IsSuit(p.EditableTimingType, timingType, EditableTimingType.OnlyNest));
                }
                else
                {
                    return list.Where(p => IsSuit(p.EditableTimingType, timingType, EditableTimingType.NotNest));
                }
            }
            return list;
        }

        /// <summary>
        /// コマンドの種類の一覧を取得する
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<CommandBase> GetCommandList(Boolean isReference = false)
        {
            var list = new List<CommandBase>();
            list.Add(new MessageCommand());
            list.Add(new TalkMessageCommand());
            list.Add(new BranchCommand());
            list.Add(new LoopCommand());
            list.Add(new CheckCommand());
            list.Add(new VariableCommand());
            list.Add(new VariableCollectionCommand());
            list.Add(new VariableSpecialCommand());
            list.Add(new EventInvokeCommand());
            list.Add(new EventOperationCommand());
            list.Add(new EventSyncCommand());
            list.Add(new EventSenderCommand());
            list.Add(new NavigateCommand());
            list.Add(new QuestStateCommand());
            list.Add(new SceneCommand());
            list.Add(new MoveCommand());
            list.Add(new StopCommand());
            list.Add(new CreateObjectCommand());
            list.Add(new CreateTipObjectCommand());
            list.Add(new TipCommand());
            list.Add(new FocusCommand());
            list.Add(new ChangeVisibilityCommand());
            list.Add(new ChangeObjectPropertyCommand());
            list.Add(new DeleteObjectCommand());
            list.Add(new DeleteTipObjectCommand());
            list.Add(new BackgroundCommand());
            list.Add(new SoundCommand());
            list.Add(new BoardEffectCommand());
            list.Add(new PartyCommand());
            list.Add(new SystemControlCommand());
            list.Add(new ButtonControlCommand());
            list.Add(new WindowCommand());
            list.Add(new ImageControlCommand());
            list.Add(new TextControlCommand());
            list.Add(new AnimationCommand());
            list.Add(new HomePointCommand());
            list.Add(new CharacterRefreshCommand());
            list.Add(new CharacterEquipCommand());
            list.Add(new MoneyCommand());
            list.Add(new ItemCommand());
            list.Add(new SkillCommand());
            list.Add(new ClassCommand());
            list.Add(new ShopCommand());
            list.Add(new WaitCommand());
            list.Add(new DisableCommand());
            list.Add(new ColorBalanceCommand());
            list.Add(new LoadDataCommand());
            list.Add(new CommentCommand());
            list.Add(new ResetStatusCommand());

            // User is dereferenced without a null check, so a user must be set before calling this
            // method.
            if (UserDataManager.User.UserType != UserType.Administrator)
            {
                // Non-administrators only get the command types that
                // BrowsableAttribute.GetIsBrowsable approves; ToList evaluates the filter once,
                // here.
                return list.Where(p => Attribute.BrowsableAttribute.GetIsBrowsable(p.GetType())).ToList();
            }
            else
            {
                // Administrators get every command, including those marked as not browsable.
                return list;
            }
        }
    }
}
