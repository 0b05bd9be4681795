/*
 * Implements the service client over a SignalR hub proxy, turning each request into a named hub
 * invocation whose arguments follow the method's parameters in order. Subclasses open and close
 * the connection and assign the static Proxy, so Proxy must be set before any call here. Most Get
 * methods hand the result and the caller's userState to DataContainerManager. The user, logout,
 * validation, login and round-data methods instead call userState as a typed delegate on the
 * dispatcher. Outgoing messages are serialized and queued through
 * UserDataManager.AsyncContext.RequestAsync, while incoming content is deserialized and passed to
 * the MessageController.
 */
using Newtonsoft.Json;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Service
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    public abstract class SignalRClientBase : IServiceClient
    {

        /// <summary>
        /// Static, so every client instance shares one proxy, and assigning Proxy on any instance
        /// changes it for all of them.
        /// </summary>
        static SignalRHubProxyBase _proxy;

        public abstract Task Open();

        public abstract void CloseConnection();

        protected static SignalRHubProxyBase Proxy
        {
            get
            {
                return _proxy;
            }
            set
            {
                _proxy = value;
            }
        }

        public MessageController MessageController
        {
            get
            {
                return _messageController;
            }
            set
            {
                _messageController = value;
            }
        }

        /// <summary>
        /// Rebuilds the client through CreateAndRelogin with the current character's Id.
        /// UserDataManager.Character must be set, or this throws before any request is made.
        /// </summary>
        public Task<IServiceClient> Reconnect()
        {
            return this.CreateAndRelogin(UserDataManager.Character.Id);
        }

        protected string GetServiceUrl()
        {
            return "https://service.notes-app.example:8443/";
        }

        /// <summary>
        /// content must be a data-contract serialized CallbackMessageBase. The message goes to
        /// whichever controller _messageController holds at that moment, so MessageController must
        /// not be set to null.
        /// </summary>
        protected virtual void OnReceiveMessage(String content)
        {
            var message = SerializeUtility.DeserializeDataContract<CallbackMessageBase>(content);
            _messageController.Invoke(message);
        }

        /// <summary>
        /// Created with the instance, so incoming messages have a controller even if
        /// MessageController is never assigned.
        /// </summary>
        protected MessageController _messageController = new MessageController();

        /// <summary>
        /// Passes a reference-type result together with the caller's userState to
        /// DataContainerManager, which decides how the caller is notified.
        /// </summary>
        private void InvokeGetCallback<T>(T result, object userState) where T : class
        {
            DataContainerManager.InvokeGetCallback(result, userState);
        }

        /// <summary>
        /// Most Get…Async methods follow this pattern: they invoke the hub method of the same name
        /// without the Async suffix, typed to the expected result, then pass task.Result and
        /// userState to InvokeGetCallback. They return nothing, so callers learn of results only
        /// through userState.
        /// </summary>
        public void GetCharacterAsync(String id, object userState)
        {
            Proxy.Invoke<Character>("GetCharacter", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterBaseAsync(String id, object userState)
        {
            Proxy.Invoke<CharacterBase>("GetCharacterBase", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterFromNameAsync(String name, object userState)
        {
            Proxy.Invoke<Character>("GetCharacterFromName", name).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterItemAsync(String id, object userState)
        {
            Proxy.Invoke<CharacterItem>("GetCharacterItem", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetClassAsync(String id, object userState)
        {
            Proxy.Invoke<Class>("GetClass", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterItemsAsync(ObservableCollection<string> ids, object userState)
        {
            // All ids travel as one hub argument, and the reply is one sequence, not one call per
            // id.
            Proxy.Invoke<IEnumerable<CharacterItem>>("GetCharacterItems", ids).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterScenarioAsync(IdentifyToken token, string scenarioId, bool isActive, object userState)
        {
            // Token, scenario id and active flag are positional hub arguments, so their order must
            // match the hub method.
            Proxy.Invoke<CharacterScenario>("GetCharacterScenario", token, scenarioId, isActive).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterSkillAsync(String id, object userState)
        {
            Proxy.Invoke<CharacterSkill>("GetCharacterSkill", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterSkillsAsync(ObservableCollection<string> ids, object userState)
        {
            Proxy.Invoke<IEnumerable<CharacterSkill>>("GetCharacterSkills", ids).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetCharacterWithFlagAsync(String id, GetCharacterDataFlag flag, object userState)
        {
            Proxy.Invoke<Character>("GetCharacterWithFlag", id, flag).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetItemSeriesAsync(String id, object userState)
        {
            Proxy.Invoke<ItemSeries>("GetItemSeries", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetItemAsync(String id, object userState)
        {
            Proxy.Invoke<Item>("GetItem", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetItemsAsync(ObservableCollection<string> ids, object userState)
        {
            Proxy.Invoke<IEnumerable<Item>>("GetItems", ids).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetPartyAsync(String id, object userState)
        {
            Proxy.Invoke<Party>("GetParty", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetPlayerCharacterAsync(String id, object userState)
        {
            Proxy.Invoke<PlayerCharacter>("GetPlayerCharacter", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetRoomCharacterAsync(String roomId, object userState)
        {
            Proxy.Invoke<IEnumerable<string>>("GetRoomCharacter", roomId).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetRoundDataAsync(IdentifyToken token, object userState)
        {
            // The callback here is userState itself, not the DataContainerManager route. It runs
            // on the dispatcher only when the hub returned a non-null sequence and userState is an
            // Action<IEnumerable<RoundData>>; otherwise the result is dropped without notice.
            Proxy.Invoke<IEnumerable<RoundData>>("GetRoundData", token).ContinueWithHandled((task) =>
            {
                UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                {
                    if (task.Result != null && userState is Action<IEnumerable<RoundData>>)
                    {
                        (userState as Action<IEnumerable<RoundData>>)(task.Result);
                    }
                });
            });
        }

        public void GetScenarioAsync(String id, object userState)
        {
            Proxy.Invoke<Entity.Scenario>("GetScenario", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetScenarioFromUserIdAsync(IdentifyToken token, String userId, object userState)
        {
            Proxy.Invoke<IEnumerable<Entity.Scenario>>("GetScenarioFromUserId", token, userId).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetSkillAsync(String id, object userState)
        {
            Proxy.Invoke<Skill>("GetSkill", id).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetSkillsAsync(ObservableCollection<string> ids, object userState)
        {
            Proxy.Invoke<IEnumerable<Skill>>("GetSkills", ids).ContinueWithHandled((task) => { InvokeGetCallback(task.Result, userState); });
        }

        public void GetUserAsync(String id, IdentifyToken token, object userState)
        {
            // userState is called on the dispatcher with the User result, which is passed on even
            // when null. Any other userState type means nothing is called.
            Proxy.Invoke<User>("GetUser", id, token).ContinueWithHandled((task) => { UserDataManager.AsyncContext.DispatcherBeginInvoke(() => { if (userState is Action<User>) { (userState as Action<User>)(task.Result); } }); });
        }

        public void LogoutAsync(IdentifyToken token, object userState)
        {
            // Logout is answered with a User object and delivered the same way as in GetUserAsync.
            Proxy.Invoke<User>("Logout", token).ContinueWithHandled((task) => { UserDataManager.AsyncContext.DispatcherBeginInvoke(() => { if (userState is Action<User>) { (userState as Action<User>)(task.Result); } }); });
        }

        public virtual void SendMessage(MessageBase message, bool isIgnore = false)
        {
            // Serialization, the token lookup and the hub call all happen when AsyncContext runs
            // the request, not at call time. With no logged-in token, an empty IdentifyToken is
            // sent. The invocation's task is not continued, so the caller gets no completion
            // signal.
            UserDataManager.AsyncContext.RequestAsync(() =>
            {
                var serializedMessage = SerializeUtility.Serialize(message);
                var token = UserDataManager.UserToken ?? new IdentifyToken();
                Proxy.Invoke("SendMessage", token, serializedMessage);
            }, isIgnore);
        }

        public virtual void SendReplyMessage(MessageBase message, System.Action callback = null, bool isIgnore = false)
        {
            UserDataManager.AsyncContext.RequestAsync(() =>
            {
                var serializedMessage = SerializeUtility.Serialize(message);
                var token = UserDataManager.UserToken ?? new IdentifyToken();
                // The callback, if given, runs through ContinueWithOnDispatcher after the hub
                // call's task finishes, and it receives no reply data.
                Proxy.Invoke("SendReplyMessage", token, serializedMessage).ContinueWithOnDispatcher((task) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }, isIgnore);
        }

        public virtual void SendReplyMessage<T>(MessageBase message, Action<T> callback = null, bool isIgnore = false)
        {
            // Read at call time, unlike the other send methods, so a login or logout between this
            // call and the queued request does not change which token is sent.
            var token = UserDataManager.UserToken ?? new IdentifyToken();
            UserDataManager.AsyncContext.RequestAsync(() =>
            {
                var serializedMessage = SerializeUtility.Serialize(message);
                Proxy.Invoke<string>("SendReplyMessage", token, serializedMessage).ContinueWithHandled((task) =>
                {
                    if (callback != null)
                    {
                        // The reply string is deserialized as a data contract of type T only when
                        // a callback exists. The callback then receives the result on the
                        // dispatcher.
                        var result = SerializeUtility.DeserializeDataContract<T>(task.Result);
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() => callback(result));
                    }
                });
            }, isIgnore);
        }

        public void ValidateUserAsync(String id, String password, object userState)
        {
            // id and password are two hub arguments. userState receives the boolean on the
            // dispatcher only if it is an Action<bool>.
            Proxy.Invoke<bool>("ValidateUser", id, password).ContinueWithHandled((task) => { UserDataManager.AsyncContext.DispatcherBeginInvoke(() => { if (userState is Action<bool>) { (userState as Action<bool>)(task.Result); } }); });
        }

        public void ValidateUserKeyAsync(String id, String key, object userState)
        {
        }

        public void LoginAsync(IdentifyToken token, String characterId, object userState)
        {
            // Besides the token and character id, the device id of the current platform's device
            // type is sent as a third argument. Completion is signalled by calling userState, with
            // no value, when it is a parameterless System.Action.
            Proxy.Invoke("LoginBy", token, characterId, DependencyUtility.Current.GetDeviceType().GetDeviceId()).ContinueWithHandled((task) => { UserDataManager.AsyncContext.DispatcherBeginInvoke(() => { if (userState is System.Action) { (userState as System.Action)(); } }); });
        }
    }
}
