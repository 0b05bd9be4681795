// Part of the game-server stand-in (see Program.cs): the SignalR hub, at the path "/hub".
// Each method is one that 004's SignalRClientBase / SignalRJsonClientBase invokes, with the arguments it sends.
// Results are the project's entities written with Newtonsoft.Json, as the client reads them; pushed messages go to
// the client method "ReceiveMessage" as the text of a TypedJsonObject, as SignalRJsonClientBase.OnReceiveMessage reads it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;

namespace GameServer
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub : Hub
    {
        /// <summary>
        /// the client method that receives pushed messages
        /// </summary>
        public const string ReceiveMessageMethod = "ReceiveMessage";

        private readonly GameState _state;

        /// <summary>
        /// messages to push once the state is released: connection id and message
        /// </summary>
        private readonly List<KeyValuePair<string, CallbackMessageBase>> _outbox = new List<KeyValuePair<string, CallbackMessageBase>>();

        public GameHub(GameState state)
        {
            _state = state;
        }

        /// <summary>
        /// reads the state under its lock and writes the result as the client reads it (null stays null)
        /// </summary>
        private JToken Read(Func<object> read)
        {
            lock (_state)
            {
                var value = read();
                return value == null ? null : JToken.FromObject(value);
            }
        }

        private string CurrentCharacterId
        {
            get
            {
                string characterId;
                return _state.ConnectionCharacters.TryGetValue(Context.ConnectionId, out characterId) ? characterId : null;
            }
        }

        public JToken GetUser(string id, IdentifyToken token)
        {
            var result = Read(() =>
            {
                User user;
                return id != null && _state.Users.TryGetValue(id, out user) ? user : null;
            });
            if (result != null)
            {
                // 倉庫のアイテムは添えない: クライアントはODataのCharacterItemで読む(RepositoryViewModel)
                result["CharacterItem"] = null;
            }
            return result;
        }

        public bool ValidateUser(string id, string password)
        {
            lock (_state)
            {
                User user;
                return id != null && _state.Users.TryGetValue(id, out user) && user.Password == password;
            }
        }

        public async Task LoginBy(IdentifyToken token, string characterId, string deviceId)
        {
            lock (_state)
            {
                var user = _state.GetUser(token);
                var character = _state.GetCharacter(characterId);
                if (user == null || character == null || character.CharacterBase.PlayerCharacter.UserId != user.Id)
                {
                    throw new HubException("ログインできません。");
                }
                _state.ConnectionCharacters[Context.ConnectionId] = characterId;
                _state.CharacterConnections[characterId] = Context.ConnectionId;
                user.UsingCharacterId = characterId;
                user.LastLogin = DateTime.Now;
                character.IsLogin = true;
                character.CharacterBase.PlayerCharacter.LastLogin = null;
                NotifyFriends(character, LoginState.LoginFriend);
            }
            await SendOutbox();
        }

        public async Task<JToken> Logout(IdentifyToken token)
        {
            var result = Read(() =>
            {
                var user = _state.GetUser(token);
                if (user != null)
                {
                    LogoutCharacter(user.UsingCharacterId);
                    user.UsingCharacterId = null;
                }
                return user;
            });
            await SendOutbox();
            return result;
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            lock (_state)
            {
                var characterId = CurrentCharacterId;
                _state.ConnectionCharacters.Remove(Context.ConnectionId);
                string connectionId;
                if (characterId != null && _state.CharacterConnections.TryGetValue(characterId, out connectionId) && connectionId == Context.ConnectionId)
                {
                    LogoutCharacter(characterId);
                }
            }
            return SendOutbox();
        }

        /// <summary>
        /// the character leaves the game: off its connection and its board
        /// </summary>
        private void LogoutCharacter(string characterId)
        {
            var character = _state.GetCharacter(characterId);
            if (character == null)
            {
                return;
            }
            LeaveBoard(character);
            character.IsLogin = false;
            character.CharacterBase.PlayerCharacter.LastLogin = DateTime.Now;
            NotifyFriends(character, LoginState.LogoutFriend);
            _state.CharacterConnections.Remove(characterId);
        }

        public JToken GetCharacter(string id)
        {
            return Read(() => _state.GetCharacter(id) ?? _state.GetObject(id));
        }

        public JToken GetCharacterWithFlag(string id, GetCharacterDataFlag flag)
        {
            return Read(() => _state.GetCharacter(id) ?? _state.GetObject(id));
        }

        public JToken GetCharacterFromName(string name)
        {
            return Read(() => _state.Characters.Values.FirstOrDefault(p => p.CharacterBase.Name == name));
        }

        public JToken GetCharacterBase(string id)
        {
            return Read(() => _state.Characters.Values.Select(p => p.CharacterBase).FirstOrDefault(p => p.Id == id));
        }

        public JToken GetPlayerCharacter(string id)
        {
            return Read(() => _state.Characters.Values.Select(p => p.CharacterBase.PlayerCharacter).FirstOrDefault(p => p != null && p.Id == id));
        }

        private IEnumerable<CharacterItem> CharacterItems
        {
            get { return _state.Characters.Values.SelectMany(p => p.CharacterBase.CharacterItem).Concat(_state.ShopItems.Values).Concat(UserItems); }
        }

        private IEnumerable<CharacterSkill> CharacterSkills
        {
            get { return _state.Characters.Values.SelectMany(p => p.CharacterBase.CharacterSkill); }
        }

        public JToken GetCharacterItem(string id)
        {
            return Read(() => CharacterItems.FirstOrDefault(p => p.Id == id));
        }

        public JToken GetCharacterItems(List<string> ids)
        {
            return Read(() => CharacterItems.Where(p => ids.Contains(p.Id)).ToList());
        }

        public JToken GetCharacterSkill(string id)
        {
            return Read(() => CharacterSkills.FirstOrDefault(p => p.Id == id));
        }

        public JToken GetCharacterSkills(List<string> ids)
        {
            return Read(() => CharacterSkills.Where(p => ids.Contains(p.Id)).ToList());
        }

        public JToken GetClass(string id)
        {
            return Read(() => id != null && _state.Classes.ContainsKey(id) ? _state.Classes[id] : null);
        }

        public JToken GetSkill(string id)
        {
            return Read(() => id != null && _state.Skills.ContainsKey(id) ? _state.Skills[id] : null);
        }

        public JToken GetSkills(List<string> ids)
        {
            return Read(() => ids.Where(_state.Skills.ContainsKey).Select(p => _state.Skills[p]).ToList());
        }

        public JToken GetItem(string id)
        {
            return Read(() => id != null && _state.Items.ContainsKey(id) ? _state.Items[id] : null);
        }

        public JToken GetItems(List<string> ids)
        {
            return Read(() => ids.Where(_state.Items.ContainsKey).Select(p => _state.Items[p]).ToList());
        }

        public Task SendJsonTypeMessage(IdentifyToken token, TypedJsonObject json)
        {
            return SendReplyJsonTypeMessage(token, json);
        }

        /// <summary>
        /// handles a message and answers the reply that the client's SendReplyMessage&lt;T&gt; reads (null: a plain acknowledgement)
        /// </summary>
        public async Task<string> SendReplyJsonTypeMessage(IdentifyToken token, TypedJsonObject json)
        {
            var message = TypedJsonObject.Deserialize<MessageBase>(JsonConvert.SerializeObject(json));
            string reply;
            lock (_state)
            {
                var user = _state.GetUser(token);
                if (user == null)
                {
                    throw new HubException("認証されていません。");
                }
                var result = Handle(user, message);
                reply = result == null ? null : JsonConvert.SerializeObject(TypedJsonObject.Create(result));
            }
            await SendOutbox();
            return reply;
        }

        /// <summary>
        /// pushes a message to a character's connection, once the state is released
        /// </summary>
        private void Push(string characterId, CallbackMessageBase message)
        {
            string connectionId;
            if (characterId != null && _state.CharacterConnections.TryGetValue(characterId, out connectionId))
            {
                _outbox.Add(new KeyValuePair<string, CallbackMessageBase>(connectionId, message));
            }
        }

        private async Task SendOutbox()
        {
            foreach (var item in _outbox)
            {
                await Clients.Client(item.Key).SendAsync(ReceiveMessageMethod, JsonConvert.SerializeObject(TypedJsonObject.Create(item.Value)));
            }
            _outbox.Clear();
        }

        /// <summary>
        /// the reply to a message (null when the client awaits only an acknowledgement)
        /// </summary>
        private object Handle(User user, MessageBase message)
        {
            if (message is RegisterCharacterMessage)
            {
                RegisterCharacter(user, (RegisterCharacterMessage)message);
            }
            else if (message is DeleteCharacterMessage)
            {
                var character = _state.GetCharacter(((DeleteCharacterMessage)message).CharacterId);
                if (character != null && character.CharacterBase.PlayerCharacter.UserId == user.Id)
                {
                    _state.Characters.Remove(character.Id);
                    user.LastCharacterDeleted = DateTime.Now;
                }
            }
            else if (message is UserMessage)
            {
                ChangeUser(user, (UserMessage)message);
            }
            else
            {
                var character = _state.GetCharacter(CurrentCharacterId);
                if (character != null)
                {
                    return HandleCharacter(character, message);
                }
            }
            return null;
        }

        private void RegisterCharacter(User user, RegisterCharacterMessage message)
        {
            var characterBase = message.CharacterBase;
            if (characterBase == null || characterBase.Id == null || !characterBase.Id.StartsWith(user.Id + "@")
                || _state.Characters.ContainsKey(characterBase.Id) || _state.Characters.Values.Any(p => p.CharacterBase.Name == characterBase.Name))
            {
                throw new HubException("キャラクターを登録できません。");
            }
            var playerCharacter = characterBase.PlayerCharacter ?? new PlayerCharacter();
            playerCharacter.Id = characterBase.Id;
            playerCharacter.UserId = user.Id;
            playerCharacter.CharacterBase = characterBase;
            characterBase.PlayerCharacter = playerCharacter;
            characterBase.PlayerCharacterId = playerCharacter.Id;
            characterBase.IsPlayerCharacter = true;
            // プレイヤーキャラクターは味方の陣営(CharacterBaseの既定は敵)
            characterBase.AISide = QuestNotesCommon.Model.AI.AISideType.Player;
            characterBase.CharacterClass = new ObservableCollection<CharacterClass>();
            Class mainClass;
            if (message.ClassId != null && _state.Classes.TryGetValue(message.ClassId, out mainClass))
            {
                characterBase.CharacterClass.Add(new CharacterClass
                {
                    Id = Guid.NewGuid().ToString(),
                    ClassId = mainClass.Id,
                    CharacterBaseId = characterBase.Id,
                    Class = mainClass,
                    IsEnabled = true,
                    IsMainClass = true,
                    Level = 1,
                    ActualLevel = 1,
                });
            }
            characterBase.CharacterSkill = new ObservableCollection<CharacterSkill>();
            foreach (var skillLevel in (message.SkillIds ?? new List<string>()).Where(_state.Skills.ContainsKey).GroupBy(p => p))
            {
                characterBase.CharacterSkill.Add(new CharacterSkill
                {
                    Id = Guid.NewGuid().ToString(),
                    CharacterBaseId = characterBase.Id,
                    SkillId = skillLevel.Key,
                    Skill = _state.Skills[skillLevel.Key],
                    IsEnabled = true,
                    Level = skillLevel.Count(),
                });
            }
            characterBase.CharacterItem = new ObservableCollection<CharacterItem>();
            // 持ち物の始めは薬と武器を一つずつ(使う・装備する)
            foreach (var itemId in new[] { "potion", "short-sword" })
            {
                characterBase.CharacterItem.Add(new CharacterItem { Id = Guid.NewGuid().ToString(), OwnerId = characterBase.Id, BaseItem = itemId, Item = _state.Items[itemId] });
            }
            _state.Characters[characterBase.Id] = new Character { Id = characterBase.Id, CharacterBase = characterBase };
            _state.AddHistory("冒険者登録", string.Format("新しい冒険者[{0}]が登録されました。", characterBase.Name));
        }

        private void ChangeUser(User user, UserMessage message)
        {
            switch (message.Type)
            {
                case UserMessageType.MailAddress:
                    user.EmailAddress = message.Value;
                    break;
                case UserMessageType.NewsLetter:
                    user.CanSendNewsLetter = bool.Parse(message.Value);
                    break;
                case UserMessageType.Review:
                    user.CanSendReview = bool.Parse(message.Value);
                    break;
                case UserMessageType.Password:
                    user.Password = message.Value;
                    user.IsSimple = false;
                    break;
                case UserMessageType.Delete:
                    if (message.Password == user.Password)
                    {
                        user.IsDeleted = true;
                    }
                    break;
                case UserMessageType.AvailableCharacterIds:
                    user.AvailableCharacterIds = message.Value;
                    user.AvailableCharacterIdsUpdate = DateTime.Now;
                    break;
                case UserMessageType.UnbindFederation:
                    user.FederationId = null;
                    break;
            }
        }
    }
}
