/*
 * Client contract for the game service. It covers opening, reconnecting and closing a connection,
 * fetching characters, items, skills, scenarios, parties and users, logging in and out, and
 * sending messages through a MessageController. The Get, Login and Validate methods return void
 * and take an opaque userState, so any result reaches callers by some route other than the return
 * value.
 */
using QuestNotesCommon.Message;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Service
{
    public interface IServiceClient
    {
        MessageController MessageController { get; }

        /// <summary>
        /// Open returns a Task, so callers can await the connection before issuing requests.
        /// </summary>
        Task Open();

        /// <summary>
        /// Reconnect yields an IServiceClient instance, and callers can keep whichever instance the
        /// task returns.
        /// </summary>
        Task<IServiceClient> Reconnect();

        void CloseConnection();

        /// <summary>
        /// The id-based getters take a single string id. The plural forms take an
        /// ObservableCollection of ids.
        /// </summary>
        void GetCharacterAsync(string id, Object userState);

        void GetCharacterBaseAsync(string id, Object userState);

        void GetCharacterFromNameAsync(string name, Object userState);

        void GetCharacterItemAsync(string id, Object userState);

        void GetCharacterItemsAsync(ObservableCollection<string> ids, Object userState);

        void GetCharacterScenarioAsync(IdentifyToken token, string scenarioId, bool isActive, Object userState);

        void GetCharacterSkillAsync(string id, Object userState);

        void GetCharacterSkillsAsync(System.Collections.ObjectModel.ObservableCollection<string> ids, Object userState);

        /// <summary>
        /// flag is a GetCharacterDataFlag bit set, so several parts can be requested in one call.
        /// </summary>
        void GetCharacterWithFlagAsync(string id, GetCharacterDataFlag flag, Object userState);

        void GetItemAsync(string id, Object userState);

        void GetClassAsync(string id, Object userState);

        void GetItemSeriesAsync(string id, Object userState);

        void GetItemsAsync(System.Collections.ObjectModel.ObservableCollection<string> ids, Object userState);

        void GetPartyAsync(string id, Object userState);

        void GetPlayerCharacterAsync(string id, Object userState);

        void GetRoomCharacterAsync(string roomId, Object userState);

        void GetRoundDataAsync(IdentifyToken token, Object userState);

        void GetScenarioAsync(string id, Object userState);

        void GetScenarioFromUserIdAsync(IdentifyToken token, string userId, Object userState);

        void GetSkillAsync(string id, Object userState);

        void GetSkillsAsync(System.Collections.ObjectModel.ObservableCollection<string> ids, Object userState);

        void GetUserAsync(string id, IdentifyToken token, Object userState);

        void LoginAsync(IdentifyToken password, string characterId, Object userState);

        void LogoutAsync(IdentifyToken token, Object userState);

        /// <summary>
        /// isIgnore defaults to false in all three send methods.
        /// </summary>
        void SendMessage(MessageBase message, bool isIgnore = false);

        /// <summary>
        /// The reply variants take an optional callback, defaulting to null. The generic overload
        /// hands the callback a T, while the plain overload's callback takes no argument.
        /// </summary>
        void SendReplyMessage(MessageBase message, System.Action callback = null, bool isIgnore = false);

        void SendReplyMessage<T>(MessageBase message, Action<T> callback = null, bool isIgnore = false);

        void ValidateUserAsync(string id, string password, Object userState);

        void ValidateUserKeyAsync(string id, string key, Object userState);
    }
}
