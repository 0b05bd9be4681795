/*
 * Base for command consumers that start another event by id and complete according to that event's
 * outcome, and the one-parameter form fixes the context to NoneCommandContext. In the notify role,
 * InvokeEventOrServiceNotice may send a go-next message carrying the id and then runs the event
 * locally. On other clients, CallNext runs the event named by the progress value unless that
 * progress came from this character.
 */
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Command
{
    public abstract class ParentCommandConsumerBase<T> : ParentCommandConsumerBase<T, Model.Event.NoneCommandContext> where T : CommandBase
    {
        protected ParentCommandConsumerBase()
            : base()
        {
        }
    }

    public abstract class ParentCommandConsumerBase<T, TContext> : CommandConsumerBase<T, TContext> where T : CommandBase where TContext : CommandContextBase, new()
    {
        public override void CallNext(EventProgress progress)
        {
            if(progress.FromCharacterId == UserDataManager.Character.Id)
                return;

            this.InvokeEvent(progress.Value);
        }

        public virtual void InvokeEventOrServiceNotice(string id, string argument = null)
        {
            if (Invoker.IsInNotifyRole())
            {
                if (Invoker.IsRequireProgressNotify())
                {
                    SendGoNextMessage(id);
                }

                this.InvokeEvent(id, argument);
            }
        }

        /// <summary>
        /// An empty id completes the command at once. Otherwise a copy of the invoker runs the
        /// event: a true result completes this command, and a false one breaks the parent invoker
        /// without setting TaskSource.
        /// </summary>
        protected virtual void InvokeEvent(string id, string argument = null)
        {
            if(!string.IsNullOrEmpty(id))
            {
                var invoker = new EventInvoker(this.Invoker);
                invoker.EventIdOrUrl = id;

                // An empty argument leaves whatever argument the copied invoker already carries.
                if(!string.IsNullOrEmpty(argument))
                {
                    invoker.Argument = argument;
                }

                UserDataManager.EventManager.Invoke(invoker).ContinueWithOnDispatcher(p =>
                {
                    if(p.Result)
                    {
                        this.TaskSource.TrySetResult(true);
                    }
                    else
                    {
                        this.Invoker.Break();
                    }
                });
            }
            else
            {
                this.TaskSource.TrySetResult(true);
            }
        }
    }
}
