/*
 * Plays one resolved action back on the board: a speech message, the action icon, the effect log
 * line, any Will use, a critical or fumble banner, then the reactions, then the result effects.
 * Show is the only public entry point, and it chooses one of two paths. The success path runs
 * these steps one after another on the dispatcher. The failure path adds the action's AP to the
 * actor's DamageAP, logs the failure and cancels item use. ActionDataPresenter adds the reaction
 * stage by overriding OnShowing. Every step reads the ActionData given at construction and writes
 * to the scene, views, log and sound held by UserDataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Model;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.View;
using System.Threading.Tasks;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Action.Presenter
{
    /// <summary>
    /// Presenter for a main action, which can carry reactions that play after its own effects and
    /// before its result effects.
    /// </summary>
    public class ActionDataPresenter : ActionDataPresenterBase<ActionData>
    {
        /// <summary>
        /// May be null, and ShowReaction then finishes at once.
        /// </summary>
        private IEnumerable<ReactionData> _reactions;

        /// <summary>
        /// Decides whether the effect log line gets hit-result text and the action expression
        /// appended. It passes a predicate that accepts dodgeable or resistable effects to
        /// EffectUtility.RecurrenceCheck.
        /// </summary>
        protected override bool IsReactableAction()
        {
            return EffectUtility.RecurrenceCheck( ActionData.EffectList, ( p ) => p.IsDodgeable || p.IsResistable );
        }

        protected override bool IsShowEffect()
        {
            if ( ActionData.ActionType == ActionType.None ) { return false; }
            // Action types other than Skill, Item and FirstAid stay hidden while the board round
            // is -1. For example, a basic action at round -1 returns false, while an Item at round
            // -1 returns true.
            if ( ( ActionData.ActionType != ActionType.Skill ) && ( ActionData.ActionType != ActionType.Item ) && ( ActionData.ActionType != ActionType.FirstAid ) && ( ActionData.ActionType != ActionType.None ) && ( UserDataManager.Character.Board.Round == -1 ) )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The actor flashes only when its board object exists, is visible and IsShowEffect allows
        /// it, and the reactions run after that. On success this runs after ShowEffectBy. On
        /// failure it runs right after ShowFailed.
        /// </summary>
        protected override Task OnShowing()
        {
            var characterControl = UserDataManager.Scene.GetBoardObject( ActionData.CharacterId );
            if ( ( characterControl != null ) && ( IsShowEffect() ) && ( characterControl.IsVisible ) ) { characterControl.View.Flash(); }
            return ShowReaction();
        }

        private Task ShowReaction()
        {
            if ( _reactions == null ) { return TaskUtility.True; }
            // Reactions of type None are dropped. Each remaining reaction gets its own
            // ReactionDataPresenter, and all of them run concurrently. The returned task completes
            // when every one has finished.
            return UserDataManager.AsyncContext.WhenAll( _reactions.Where( p => p.ReactionType != ReactionType.None ).Select( p =>
            {
                var presenter = new ReactionDataPresenter( p );
                return presenter.Show();
            } ) );
        }

        public ActionDataPresenter( ActionData actionData, IEnumerable<ReactionData> reactions )
            : base( actionData )
        {
            _reactions = reactions;
        }
    }

    /// <summary>
    /// Holds the shared playback sequence. Subclasses change it only through IsShowEffect,
    /// IsReactableAction and OnShowing.
    /// </summary>
    public abstract class ActionDataPresenterBase<T> where T : ActionDataBase
    {
        protected T ActionData { get; private set; }

        public ActionDataPresenterBase( T actionData )
        {
            ActionData = actionData;
        }

        protected virtual bool IsShowEffect()
        {
            return true;
        }

        protected virtual bool IsReactableAction()
        {
            return false;
        }

        protected virtual Task OnShowing()
        {
            return TaskUtility.True;
        }

        /// <summary>
        /// Returns a task that completes after the whole presentation, including the trailing
        /// interval on the success path.
        /// </summary>
        public Task Show()
        {
            // EffectInterval is read as milliseconds and is waited after the result effects so the
            // next log entry is not overwritten.
            TimeSpan interval = TimeSpan.FromMilliseconds( UserDataManager.ConfigData.EffectInterval );

            // キャラクターが存在しない場合、凍結
            if ( ActionData.Character == null ) { return TaskUtility.True; }

            // Any result that IsFailed does not reject takes the full sequence, and that includes
            // Critical and Fumble.
            if ( !ActionData.HitResult.IsFailed() )
            {
                ShowDetailWindow();

                // The nested continuations don't hand back their inner task, so this source is
                // completed by PassThrough at the very end, making the returned task wait for the
                // result effects and the delay.
                var taskSource = new TaskCompletionSource<bool>();
                ShowEffectBy().ContinueWithOnDispatcher( p => 
                {
                    OnShowing().ContinueWithOnDispatcher( p2 =>
                    {
                        // task終了時に実行する
                        // また、次のログが上書きされないようエフェクトアイコンの消去後少し待つ。
                        ( UserDataManager.AsyncContext.WhenAll( ActionData.ResultEffects.Select( effect => effect.ShowAsync( ActionData ) ) ).Delay( interval ) ).PassThrough( taskSource );
                    } );
                } );
                return taskSource.Task;
            }
            else
            {
                // No effects are played on failure, but the reaction stage in OnShowing still
                // runs.
                ShowFailed();
                return OnShowing();
            }
        }

        /// <summary>
        /// Only skills and items open the detail view, and only when the config allows it for that
        /// effectable. The call is not awaited, so playback does not wait for the view to close.
        /// </summary>
        private void ShowDetailWindow()
        {
            if ( ActionData.IsSkill || ActionData.IsItem )
            {
                // 詳細オートクローズ
                if ( UserDataManager.ConfigData.IsShowDetailView( ActionData.EffectableData ) )
                {
                    DependencyUtility.Current.ShowAutoClosableDetailViewTaskAsync( ActionData.EffectableData );
                }
            }
        }

        private bool IsEnableCustomizeMessage()
        {
            if ( ActionData.Wills.Any() ) { return true; }
            if ( ActionData.HitResult == HitResult.Critical ) { return true; }
            if ( !ActionData.HitDices.Any() ) { return false; }
            // With no Wills and no critical, the custom message shows when (CurrentHP mod 3) + 1
            // equals the first hit die. For example, HP 10 gives 10 % 3 = 1, plus 1 is 2, so a
            // first die of 2 enables it. Negative HP gives a negative remainder under C# %.
            return ( ( ActionData.Character.CurrentHP % 3 ) + 1 == ActionData.HitDices.First() );
        }

        /// <summary>
        /// An explicit action message always wins. Otherwise a skill's custom message is used when
        /// its condition holds. The result is "" when neither applies, and callers treat "" as no
        /// message.
        /// </summary>
        private string GetMessage()
        {
            if ( !String.IsNullOrEmpty( ActionData.Message ) ) { return BlockChecker.CheckTextContent( ActionData.Message ); }
            var skillData = ActionData.EffectableData as CharacterSkill;
            if ( ( skillData != null ) && ( skillData.HasCustomizeData ) && ( IsEnableCustomizeMessage() ) ) 
            {
                return BlockChecker.CheckTextContent( skillData.CustomizeData.Message );
            }
            return "";
        }

        /// <summary>
        /// Gives speech time in milliseconds: 1000 plus 70 per character. A 20-character message
        /// gives 1000 + 1400 = 2400.
        /// </summary>
        private int GetDuration( string textAmount )
        {
            var baseInterval = 1000; // 基本1秒 + 文字数 * 0.07秒
            var charaCountInterval = ( textAmount.Length * 70 );
            return baseInterval + charaCountInterval;
        }

        /// <summary>
        /// Shows the message as a speech bubble, tag and log line, then keeps the next step waiting
        /// for a time that grows with the message length. With no message it completes at once.
        /// </summary>
        private Task ShowMessage( BoardObject boardObject )
        {
            var message = GetMessage();
            if ( !String.IsNullOrEmpty( message ) )
            {
                UserDataManager.MainView.LogView.SetTempFace( BroadcastType.Board, new TextParser( true ).Parse( message ), ActionData.Character );
                boardObject.View.Speak( ChatMessageType.Board );
                UserDataManager.MainView.ShowCharacterTag( ActionData.Character, new MessageLog( message, ChatMessageType.Board, null ) );
                // For skills, ShowEffectBy logs the message together with the skill name, so
                // logging it here too would duplicate it.
                if ( !ActionData.IsSkill )
                {
                    // スキルの場合はスキル名の直前に内容も含まれるため、二重表示しない。
                    var characterFragment = new ImageFragment()
                    {
                        Type = DetailType.Character.ToString().ToLower(),
                        Id = ActionData.Character.Id,
                    };
                    var boardLogMessage = characterFragment.ToExpression() + ActionData.Character.Name + " : " + message;
                    UserDataManager.MainView.LogView.AddMessage( boardLogMessage );
                }
                // The board is focused on the actor so the bubble is on screen during the wait
                // that follows.
                UserDataManager.MainView.FocusBoard( ActionData.Character.Location );

                TimeSpan duration = TimeSpan.FromMilliseconds( GetDuration( message ) );
                return UserDataManager.AsyncContext.Delay( duration );
            }
            return TaskUtility.True;
        }

        /// <summary>
        /// Runs five steps in a fixed order: the message, the item log or the skill log plus action
        /// icon, the effect log, Wills, and the special hit. Without a board object for the actor,
        /// the whole sequence is skipped and a completed task is returned.
        /// </summary>
        private Task ShowEffectBy()
        {
            Task parent = TaskUtility.True;
            // CharacterControlが見つからなかったらエフェクト無視
            var objectControl = UserDataManager.Scene.GetBoardObject( ActionData.Character.Id );
            if ( objectControl == null ) { return parent; }

            // Each step starts only after the previous step's task finishes. The speech delay from
            // ShowMessage therefore holds back the action icon.
            parent = parent.ContinueWithOnDispatcher( p => ShowMessage( objectControl ) ).AsSequence().ContinueWithOnDispatcher( p =>
            {
                IDetailData effectableData = ActionData.EffectableData;

                // Items are logged whatever IsShowEffect returns, and they never show an action
                // icon.
                if ( effectableData is CharacterItem )
                {
                    // アイテムの場合はアクションアイコンからエフェクトテキストを再生成できないため、ここで表示する。
                    UserDataManager.MainView.LogView.AddMessage( ActionData.Character.Name + "は、" + effectableData.Name + "を使った。", effectableData );
                }
                else if ( IsShowEffect() )
                {
                    // スキル実行ログ
                    if ( ActionData.IsSkill )
                    {
                        // A skill log reads as the message, a space, then the skill name followed
                        // by "！". With no message it is just the name followed by "！".
                        string logMessage = GetMessage();
                        if ( !string.IsNullOrEmpty( logMessage ) ) { logMessage += " "; }
                        logMessage += effectableData.Name + "！";
                        UserDataManager.MainView.ShowCharacterTag( ActionData.Character, new MessageLog( logMessage, ChatMessageType.Board, null ) );// チャットタグに吹き出しを表示

                        var characterFragment = new ImageFragment()
                        {
                            Type = DetailType.Character.ToString().ToLower(),
                            Id = ActionData.Character.Id,
                        };
                        var boardLogMessage = characterFragment.ToExpression() + ActionData.Character.Name + " : " + logMessage;
                        UserDataManager.MainView.LogView.AddMessage( boardLogMessage, ActionData.EffectableData );// ログの構築：ログ内のエフェクトテキストをアイコンで置き換えるため要IDetailData
                    }
                    // The icon task is returned so the effect log waits for it.
                    return objectControl.View.ShowActionIcon( ActionData );
                }
                return TaskUtility.True;
            } ).AsSequence().ContinueWithOnDispatcher( p =>
            {
                ShowEffectLog();
                return TaskUtility.True;
            } ).AsSequence().ContinueWithOnDispatcher( p =>
            {
                if ( ActionData.Wills.Any() ) { return ShowWill( objectControl ); }
                return TaskUtility.True;
            } ).AsSequence().ContinueWithOnDispatcher( p =>
            {
                // This covers every result other than Hit that reached the success path.
                // ShowSpecialHit treats Critical specially and plays the fumble banner for
                // anything else.
                if ( ActionData.HitResult != HitResult.Hit ) { return ShowSpecialHit( objectControl ); }
                return TaskUtility.True;
            } );
            return parent;
        }

        /// <summary>
        /// Logs one indented line with an icon expression per Will, then waits for the view to
        /// animate those Wills.
        /// </summary>
        private Task ShowWill( BoardObject objectControl )
        {
            var message = ActionData.GetLogIndent() + ActionData.Character.Name + "はWillを使用した！" + CreateWillExpression();
            UserDataManager.MainView.LogView.AddMessage( message );

            return objectControl.View.ShowWills( ActionData.Wills );
        }

        /// <summary>
        /// The banner text and sound are chosen by HitResult. The returned task lets the sequence
        /// wait for the banner.
        /// </summary>
        private Task ShowSpecialHit( BoardObject objectControl )
        {
            var specialActionString = DescriptionAttribute.GetText( ActionData.HitResult );

            var message = ActionData.GetLogIndent() + ActionData.Character.Name + "の" + specialActionString;
            UserDataManager.MainView.LogView.AddMessage( message );

            if ( ActionData.HitResult == HitResult.Critical )
            {
                UserDataManager.SoundManager.PlaySystemSound( "Sound/critical.mp3", 1 );
                return objectControl.View.ShowText( "Critical!", new Color( 255, 180, 000, 255 ) );
            }
            else
            {
                UserDataManager.SoundManager.PlaySystemSound( "Sound/fumble.mp3", 1 );
                return objectControl.View.ShowText( "Fumble...", new Color( 255, 000, 000, 255 ) );
            }
        }

        /// <summary>
        /// Writes the effect description once placeholders are filled in. It does nothing when
        /// effects are hidden or the text is empty.
        /// </summary>
        private void ShowEffectLog()
        {
            if ( !IsShowEffect() ) { return; }
            if ( string.IsNullOrEmpty( ActionData.EffectableData.EffectText ) ) { return; }

            string effectText = ReplaceByAction( ActionData.EffectableData.EffectText );
            
            // 効果説明ログ
            if ( IsReactableAction() )
            {
                // For reactable actions, Critical and Fumble omit the hit-result text because
                // ShowSpecialHit has already logged them.
                if ( ( ActionData.HitResult != HitResult.Critical ) && ( ActionData.HitResult != HitResult.Fumble ) )
                {
                    UserDataManager.MainView.LogView.AddMessage( ActionData.GetLogIndent() + ActionData.GetIconExpression() + effectText + TextUtility.GetHitResultText( ActionData ) + ActionData.ToExpression() );
                }
                else
                {
                    UserDataManager.MainView.LogView.AddMessage( ActionData.GetLogIndent() + ActionData.GetIconExpression() + effectText + ActionData.ToExpression() );
                }
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage( ActionData.GetLogIndent() + ActionData.GetIconExpression() + effectText );
            }
        }

        private string CreateWillExpression()
        {
            return String.Join( "", ActionData.Wills.Select( p => p.ToExpression() ) );
        }

        /// <summary>
        /// The patterns are verbatim strings, so they match a literal backslash followed by n, t or
        /// l, not control characters. For example, "\n hits \t at \l" becomes "Hero hits Slime at
        /// [loc]". Without a target, \t becomes "".
        /// </summary>
        public string ReplaceByAction( string text )
        {
            // ターゲット情報
            string targetCharacterName = GetTargetCharacterName();
            string resultText = text;

            return resultText.Replace( @"\n", ActionData.Character.Name ).
                Replace( @"\t", targetCharacterName ).
                Replace( @"\l", "[" + ActionData.Location.ToString() + "]" );

        }

        private string GetTargetCharacterName()
        {
            string targetCharacterName = "";
            if ( ActionData.TargetCharacter != null )
            {
                targetCharacterName = ActionData.TargetCharacter.Name;
            }
            return targetCharacterName;
        }

        /// <summary>
        /// Runs only on the failure path. The actor's DamageAP is increased by the effectable's AP
        /// cost, the icon is hidden, and a failure line is logged unless the actor is knocked out.
        /// </summary>
        private void ShowFailed()
        {
            var userCharacter = ActionData.Character;
            if ( userCharacter != null )
            {
                userCharacter.DamageAP += ActionData.EffectableData.AP;
                BoardObject characterControl = UserDataManager.Scene.GetBoardObject( ActionData.CharacterId );
                if ( characterControl != null )
                {
                    characterControl.View.HideIcon();

                    // 生きている場合、失敗したことをログに追加
                    if ( !userCharacter.IsKnockedOut() )
                    {
                        string specialActionString = DescriptionAttribute.GetText( ActionData.HitResult );
                        UserDataManager.MainView.LogView.AddMessage( userCharacter.Name + "の行動は" + specialActionString );
                    }
                }
            }
            // Item use is cancelled even when the actor or its board object is missing.
            ActionData.CancelUseItem();
        }
    }
}
