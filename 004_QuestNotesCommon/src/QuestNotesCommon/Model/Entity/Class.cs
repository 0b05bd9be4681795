/*
 * Describes a character class definition: its name, description, icon, default role, sharing flag,
 * creator, requirements and comma-separated lists of skill ids, plus a list of CharacterClass
 * links. Through explicit IDetailData members it gives a detail view a fixed type text and an icon
 * thumbnail, while image, content and help stay empty. It also maps its Id to an optional
 * tutorial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PhoneGapSharpCore.Json;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// クラス
    /// </summary>
    [DataContract(IsReference=true)]
    public class Class : PhoneGapSharpCore.StructuralObjectBase, QuestNotesCommon.Interface.IEntity, QuestNotesCommon.Interface.ISerializedCloneable, IDetailData, QuestNotesCommon.Utility.ITutorialData
    {
        public Class()
        {
            // Starts with an empty link list so callers can add to it without a null check.
            this.CharacterClass = new List<CharacterClass>();
        }

        #region IDetailData Members
        string IDetailData.ImageUrl
        {
            get
            {
                // 画像は使用しない
                return null;
            }
        }
        [DataMember()]
        public String Id { get; set; }

        string IDetailData.IllustratorName
        {
            get
            {
                // 画像は使用しない
                return null;
            }
        }

        string IDetailData.TextRight
        {
            get
            {
                // 表示使用しない
                return "";
            }
        }

        Uri IDetailData.ThumbnailImageUri
        {
            get
            {
                // The thumbnail is the only image this class supplies, and it is built from Icon.
                return UriUtility.CreateOrDefault(this.Icon);
            }
        }

        string IDetailData.GetHelpText()
        {
            return "";
        }

        string IDetailData.Content
        {
            get { return ""; }
        }

        string IDetailData.TypeText
        {
            get { return "クラス"; }
        }
        #endregion

        #region プロパティ

        [DataMember()]
        public string Name { get; set; }

        [DataMember()]
        public string Description { get; set; }

        [DataMember()]
        public string Icon { get; set; }
        [DataMember()]
        public string DefaultRole { get; set; }

        [JsonIgnore()]
        [System.Runtime.Serialization.IgnoreDataMember()]
        public RoleType DefaultRoleType
        {
            get
            {
                // The string DefaultRole is what gets serialized; this enum view is excluded from
                // both JSON and data contract output, and its setter stores the enum name.
                return this.DefaultRole.ToEnum<RoleType>();
            }
            set
            {
                this.DefaultRole = value.ToString();
            }
        }

        /// <summary>
        /// 共有可能
        /// </summary>
        [DataMember()]
        public bool IsSharable { get; set; }

        [DataMember()]
        public string Creator { get; set; }

        /// <summary>
        /// 順序クラス
        /// </summary>
        [DataMember()]
        public string RequireClass { get; set; }
        [DataMember()]
        public string RequireItem { get; set; }
        [DataMember()]
        public string AutoAcquisitionSkill { get; set; }
        public IEnumerable<String> GetAutoAcquisitionSkillIds()
        {
            // Splits on commas and trims each part: "a, b ,c" gives "a", "b" and "c". An empty
            // string yields one empty id, and a null field throws, so the field must be set before
            // calling.
            return from p in this.AutoAcquisitionSkill.Split(',')
                   select p.Trim();
        }

        [DataMember()]
        public string IntrinsicSkill { get; set; }
        public IEnumerable<String> GetIntrinsicSkillIds()
        {
            // Parses the intrinsic skill ids the same way as the auto-acquisition list, with the
            // same empty and null behaviour.
            return from p in this.IntrinsicSkill.Split(',')
                   select p.Trim();
        }
        #endregion

        #region リレーションシップ

        [JsonIgnore()]
        [System.Runtime.Serialization.IgnoreDataMember()]
        public virtual List<CharacterClass> CharacterClass { get; set; }
        #endregion

        #region ITutorialData Members

        public TutorialType? GetTutorial()
        {
            // The tutorial name is "Class" followed by the Id, so the Id "X" gives "ClassX"; a
            // conversion result of zero means there is no tutorial, and null is returned.
            var t = ("Class" + this.Id).ToEnum<TutorialType>();
            if (t == 0)
            {
                return null;
            }
            return t;
        }

        #endregion
    }
}
