/*
 * Routes check messages to the one current consumer whose CommandId matches, and buffers every
 * other message in CheckMessages until a consumer with that id is set. Push and
 * SetCheckCommandConsumer share one lock, so a message is either delivered or buffered, never
 * both.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Event {
	public class CheckMessageContainer {
		public ICheckConsumer CheckCommandConsumer { get; set; }
		public List<CheckMessage> CheckMessages { get; set; }

		private object _checkResultLocker = new object();

		public CheckMessageContainer() {
			CheckMessages = new List<CheckMessage>();
		}

		public void Clear() {
			CheckMessages.Clear();
			CheckCommandConsumer = null;
		}

		public void SetCheckCommandConsumer(ICheckConsumer consumer) {
			lock (_checkResultLocker) {
				CheckCommandConsumer = consumer;
				// The continuation compares against the captured consumer, so when an older
				// consumer's task finishes it does not unset a newer consumer set in the meantime.
				consumer.Task.ContinueWithHandled(p => {
					lock (_checkResultLocker) {
						if (CheckCommandConsumer == consumer) {
							CheckCommandConsumer = null;
						}
					}
				});
				// A snapshot is needed because messages are removed from CheckMessages inside the
				// loop; buffered messages are handed over in the order they were pushed.
				foreach (var m in CheckMessages.Where(p => p.CommandId == consumer.CommandId).ToList()) {
					consumer.NotifyMessage(m);
					CheckMessages.Remove(m);
				}
			}
		}

		public void Push(CheckMessage checkMessage) {
			lock (_checkResultLocker) {
				if (CheckCommandConsumer != null && CheckCommandConsumer.CommandId == checkMessage.CommandId) {
					CheckCommandConsumer.NotifyMessage(checkMessage);
				} else {
					CheckMessages.Add(checkMessage);
				}
			}
		}
	}
}
