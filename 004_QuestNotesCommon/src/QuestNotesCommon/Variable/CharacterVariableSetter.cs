/*
 * Reads one piece of information about a character, chosen by Type, and returns it as a string for
 * assignment to a script variable. GetValue blocks on GetValueAsync, which resolves CharacterId
 * and Index for the event, loads the character through the character container, checks
 * IsValidType, then hands off to GetCharacterValue. That method branches on Type: list-valued
 * types go through GetCollectionOrIndexedData with the resolved index, the six stats go through
 * GetStatusValue, and any remaining type falls back to a property lookup by the Type's name on
 * several objects. A missing character, a rejected type or an unmatched branch yields an empty
 * string, with an error logged in the first two cases.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Variable
{
    [Header("キャラクター")]
    [Description("キャラクターの情報を変数に代入します。")]
    public class CharacterVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// Defaults to an empty character id, the Name type and an index with no text, so a fresh
        /// setter can be edited before any values are set.
        /// </summary>
        public CharacterVariableSetter()
        {
            CharacterId = "";
            Type = CharacterVariableType.Name;
            Index = new VariableProperty<int?>();
        }

        /// <summary>
        /// Enum.Parse is case-insensitive here, so "level" and "Level" both select Level; a null
        /// type throws ArgumentNullException and an unknown name throws ArgumentException, so this
        /// constructor needs a valid type name.
        /// </summary>
        public CharacterVariableSetter(string type = null, string argument = null, string indexString = null)
        {
            Type = (CharacterVariableType)Enum.Parse(typeof(CharacterVariableType), type, true);
            CharacterId = argument;
            Index = new VariableProperty<int?>(indexString);
        }

        public override VariableValueType ValueType
        {
            get
            {
                // The value type follows the selected Type, so changing Type can change how the
                // variable is typed.
                return VariableAttribute.GetValueType(Type);
            }
        }

        public override string ToScript()
        {
            // The type name, character id and index are passed in the same order as the string
            // constructor's parameters.
            return CreateString(Type.ToString(), CharacterId, Index);
        }

        public override IEnumerable<string> GetExpression()
        {
            // The template gives "\character[{0}].{1}"; the two lines after it label the
            // placeholders in order, {0} as the character id and {1} as the type id.
            yield return "\\" + VariableName + "[{0}].{1}";
            yield return "キャラクターID";
            yield return "タイプID";
        }

        public override string ToString()
        {
            if (Type == CharacterVariableType.Phrase)
            {
                // An unset index becomes 0, which selects the first PhraseType; an index past the
                // last PhraseType makes ElementAt throw ArgumentOutOfRangeException.
                int index = Index.GetActualValue().GetValueOrDefault();
                // Enum.GetValues lists members in the same order CreatePhraseList walks them, so
                // this label matches the phrase that GetValueAsync returns for the same index.
                var enumValue = Enum.GetValues(typeof(PhraseType)).OfType<PhraseType>().ElementAt(index);
                return string.Format("[{3}]　ID：{0}　タイプ:{1} {2}", CharacterId, LabelAttribute.GetText<CharacterVariableType>(Type), LabelAttribute.GetText<PhraseType>(enumValue), Name);
            }
            else
            {
                return string.Format("[{2}]　ID：{0}　タイプ:{1}", CharacterId, LabelAttribute.GetText<CharacterVariableType>(Type), Name);
            }
        }
        /// <summary>
        /// Builds a short label from the prefix and the type's label text; for CountCondition the
        /// raw index text, which holds a condition type id, goes in between, so an index of
        /// "poison" gives prefix + "poison" + label.
        /// </summary>
        public string ToDescriptionString(string prefix)
        {
            string typeText = LabelAttribute.GetText(Type);
            if (Type == CharacterVariableType.CountCondition)
            {
                typeText = Index.Value + typeText;
            }
            return prefix + typeText;
        }
        [Description("対象キャラクターのIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Header("キャラクターID")]
        public VariableProperty<string> CharacterId { get; set; }

        [Header("タイプ")]
        [Description("代入する情報の種類を指定します。")]
        public CharacterVariableType Type { get; set; }

        /// <summary>
        /// For list-valued types this is the position to pick; for CountCondition its raw Value is
        /// read as a condition type id instead.
        /// </summary>
        [Header("位置")]
        [Description("配列の位置を指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<int?> Index { get; set; }
        
        public override string VariableName
        {
            get
            {
                return "character";
            }
        }

        public override string GetValue(EventInvoker eventInvoker)
        {
            // Blocks until the load finishes; a fault in the load surfaces here wrapped in an
            // AggregateException.
            return GetValueAsync(eventInvoker).Result;
        }
        /// <summary>
        /// Returns false for CharacterItem on any character other than the current user's own,
        /// logging an error; every other type passes.
        /// </summary>
        private bool IsValidType(Character character)
        {
            if (Type == CharacterVariableType.CharacterItem && character.Id != UserDataManager.Character.Id)
            {
                MasterUtility.AddLog("自分のプレイヤーキャラクター以外の所持アイテムの参照は未実装です。", CommandLogType.Error);
                return false;
            }
            return true;
        }

        public override Task<string> GetValueAsync(EventInvoker eventInvoker)
        {
            // Both properties are resolved against the event before the load starts, so the
            // continuation sees values fixed at call time.
            string characterId = CharacterId.GetActualValue(eventInvoker);
            var index = Index.GetActualValue(eventInvoker);
            return DataContainerManager.CharacterContainer.GetOrLoadAsync(characterId).ContinueWith(p =>
            {
                // A null character is logged as not found and yields an empty string instead of
                // reaching the branches that dereference it.
                if (p.Result == null)
                {
                    MasterUtility.AddLog("キャラクターが見つかりません。", CommandLogType.Error);
                    return "";
                }
                if (!IsValidType(p.Result)) return "";
                return GetCharacterValue(p.Result, index);
            });
        }

        /// <summary>
        /// Yields one entry per PhraseType in enum order, with an empty string for phrases the
        /// player character lacks, so list positions always line up with PhraseType positions.
        /// </summary>
        IEnumerable<string> CreatePhraseList(PlayerCharacter playerCharacter)
        {
            var dic = playerCharacter.PhraseDictionary;
            foreach (PhraseType enumValue in Enum.GetValues(typeof(PhraseType)))
            {
                if (dic.ContainsKey(enumValue))
                {
                    yield return dic[enumValue];
                }
                else
                {
                    yield return "";
                }
            }
        }

        string GetOrEmpty(string value)
        {
            return value == null ? "" : value;
        }

        /// <summary>
        /// Returns from the first branch matching Type; a branch whose guard fails, such as a
        /// missing player character for Money, reaches the final empty string.
        /// </summary>
        string GetCharacterValue(Character character, int? index)
        {
            if (Type == CharacterVariableType.CharacterClass)
            {
                if (character.CharacterBase.CharacterClass != null)
                {
                    // Lists the ids of the character's classes, then picks one or the whole
                    // collection according to index.
                    return GetCollectionOrIndexedData(character.CharacterBase.CharacterClass.Select(p => p.Class.Id).ToList(), index);
                }
            }
            else if (Type == CharacterVariableType.BaseId)
            {
                return character.CharacterBase.Id;
            }
            else if (Type == CharacterVariableType.Level)
            {
                return character.GetActualLevel().ToString();
            }
            else if (Type == CharacterVariableType.RemainWill)
            {
                return character.RemainWill.ToString();
            }
            else if (Type == CharacterVariableType.UsedWill)
            {
                return character.UsedWill.ToString();
            }
            else if (Type == CharacterVariableType.Phrase)
            {
                if (character.CharacterBase.PlayerCharacter == null) return "";
                var list = CreatePhraseList(character.CharacterBase.PlayerCharacter).ToList();
                return GetCollectionOrIndexedData(list, index);
            }
            else if (Type == CharacterVariableType.CharacterItem)
            {
                if (character.CharacterBase.CharacterClass != null)
                {
                    // Items flagged IsTempDelete are left out of the id list before indexing.
                    return GetCollectionOrIndexedData(character.CharacterBase.CharacterItem.Where(p=>!p.IsTempDelete).Select(p => p.Id).ToList(), index);
                }
            }
            else if (Type == CharacterVariableType.CharacterSkill)
            {
                if (character.CharacterBase.CharacterClass != null)
                {
                    // Only skills that are both not temp-deleted and enabled are counted, so
                    // indices shift when a skill is disabled.
                    return GetCollectionOrIndexedData(character.SkillList.List.Where(p=>!p.IsTempDelete).Where(p => p.IsEnabled).Select(p => p.Id).ToList(), index);
                }
            }
            else if (Type == CharacterVariableType.Party)
            {
                return GetCollectionOrIndexedData(character.GetPartyCharactersOrOwn().Select(p => p.Id).ToList(), index);
            }
            else if (Type == CharacterVariableType.Condition)
            {
                return GetCollectionOrIndexedData(character.Condition.Select(p => p.Type).ToList(), index);
            }
            else if (Type == CharacterVariableType.CountCondition)
            {
                // Unlike the other types, this one reads the raw Index text as a condition type id
                // rather than the resolved integer index.
                var typeId = Index.Value;
                if (string.IsNullOrEmpty(typeId)) return "0";
                var condition = character.Condition.Where(p => p.Type == typeId).FirstOrDefault();
                // Returns "0" when no condition of that type exists or it has no count; only the
                // first matching condition is read.
                if (condition == null || condition.Count.HasValue == false) return "0";
                return condition.Count.Value.ToString();
            }
            else if (Type == CharacterVariableType.EquipLeft)
            {
                // GetOrEmpty turns a null id for an empty slot into an empty string.
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.Left));
            }
            else if (Type == CharacterVariableType.EquipRight)
            {
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.Right));
            }
            else if (Type == CharacterVariableType.EquipProtective)
            {
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.Protective));
            }
            else if (Type == CharacterVariableType.EquipProtective2)
            {
                // EquipProtective2 reads the head slot and EquipProtective3 the foot slot.
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.ProtectiveHead));
            }
            else if (Type == CharacterVariableType.EquipProtective3)
            {
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.ProtectiveFoot));
            }
            else if (Type == CharacterVariableType.EquipSub)
            {
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.Sub));
            }
            else if (Type == CharacterVariableType.EquipSub2)
            {
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.Sub2));
            }
            else if (Type == CharacterVariableType.EquipSub3)
            {
                return GetOrEmpty(character.Equip.GetEquipId(Message.EquipPositions.Sub3));
            }
            else if (Type == CharacterVariableType.PartyName)
            {
                if (character.Party == null) return "";
                return character.Party.Name;
            }
            else if (Type == CharacterVariableType.Money)
            {
                if (character.CharacterBase.PlayerCharacter != null)
                {
                    return character.CharacterBase.PlayerCharacter.TotalMoney.ToString();
                }
            }
            else if (Type == CharacterVariableType.IsLocal)
            {
                // Converting the bool gives "True" or "False".
                var r = character.IsLocal;
                return r.ToString();
            }
            else
            {
                // A stat type is tried first; otherwise the Type's name is looked up on the
                // character, its RevisionData, its CharacterBase and, when present, its
                // PlayerCharacter, and the first non-null value wins.
                var statusValue = GetStatusValue(character, Type);
                // A null or empty stat result means Type is not a stat, so the property lookups
                // run next.
                if (!string.IsNullOrEmpty(statusValue)) return statusValue;
                {
                    var r = ReflectionUtility.GetPropertyValue(character, Type.ToString());
                    if (r != null) return r.ToString();
                }
                {
                    var r = ReflectionUtility.GetPropertyValue(character.RevisionData, Type.ToString());
                    if (r != null) return r.ToString();
                }
                {
                    var r = ReflectionUtility.GetPropertyValue(character.CharacterBase, Type.ToString());
                    if (r != null) return r.ToString();
                }
                if (character.CharacterBase.PlayerCharacter != null)
                {
                    var r = ReflectionUtility.GetPropertyValue(character.CharacterBase.PlayerCharacter, Type.ToString());
                    if (r != null) return r.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Maps the six stat types to the character's status values; any other type returns null,
        /// which tells the caller to move on to the property lookups.
        /// </summary>
        private string GetStatusValue(Character character, CharacterVariableType type)
        {
            if (type == CharacterVariableType.Agility)
            {
                return character.GetStatusValue(Statuses.Agility).ToString();
            }
            else if (type == CharacterVariableType.Dexterity)
            {
                return character.GetStatusValue(Statuses.Dexterity).ToString();
            }
            else if (type == CharacterVariableType.Intelligence)
            {
                return character.GetStatusValue(Statuses.Intelligence).ToString();
            }
            else if (type == CharacterVariableType.Constitution)
            {
                return character.GetStatusValue(Statuses.Constitution).ToString();
            }
            else if (type == CharacterVariableType.Strength)
            {
                return character.GetStatusValue(Statuses.Strength).ToString();
            }
            else if (type == CharacterVariableType.Sense)
            {
                return character.GetStatusValue(Statuses.Sense).ToString();
            }
            return null;
        }
    }
}
