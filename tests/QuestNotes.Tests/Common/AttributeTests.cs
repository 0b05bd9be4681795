/*
 * Declares sample types marked with the description, variable and validation attributes, and
 * checks the static readers and Validator against them. DescribedKind puts three descriptions on
 * one member, told apart by key. RegisterForm puts one validation rule on each property, with a
 * valid and an invalid instance checked in ValidateReturnsTheBrokenPropertiesWithTheirMessages.
 */
using System;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using Xunit;

namespace QuestNotes.Tests.Common
{
    [Description("テスト用のクラス")]
    public class DescribedThing
    {
        [Description("名前を指定します。")]
        public string Name { get; set; }
    }

    public enum DescribedKind
    {
        /// <summary>
        /// Of these three, the description with no key is returned for no key or "" (558–559). The
        /// other two are returned only for "touch" and "mouse".
        /// </summary>
        [Description("クリックします。", "mouse")]
        [Description("操作します。")]
        [Description("タップします。", "touch")]
        Operate,

        /// <summary>
        /// A member with no description gives null.
        /// </summary>
        Plain,

        // another spelling of Operate: its attributes are still found
        Tap = Operate
    }

    public enum VariableKind
    {
        [Variable(VariableValueType.Number)]
        Count,

        [Variable(VariableValueType.Enum, typeof(DescribedKind))]
        Kind,

        /// <summary>
        /// A member without a Variable attribute reads as Unknown.
        /// </summary>
        Other
    }

    public class RegisterForm
    {
        [Required(Message = "名前を入力してください。")]
        [ValueLength(10, 3)]
        public string Name { get; set; }

        [HalfWidthAlphanumeric]
        public string UserId { get; set; }

        /// <summary>
        /// With CanEmpty set, "" passes, while "user@" fails.
        /// </summary>
        [EmailAddress(CanEmpty = true)]
        public string Mail { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The comparison is against the property named Password, so "pass" and "word" break it.
        /// </summary>
        [SameValue("Password", Message = "パスワードが一致しません。")]
        public string PasswordConfirm { get; set; }

        /// <summary>
        /// The range is 2 to 20, as the message at 610 shows, so 21 breaks it.
        /// </summary>
        [ValueRange(20, 2)]
        public int Count { get; set; }

        [Equal(true)]
        public bool IsAccepted { get; set; }

        /// <summary>
        /// Each character in " ,@" is refused, so "a@b" breaks it.
        /// </summary>
        [InvalidCharacters(" ,@")]
        public string Nickname { get; set; }
    }

    public class AttributeTests
    {
        [Fact]
        public void GetTextReadsTheClassOrThePropertyNamedAsSecondArgument()
        {
            var thing = new DescribedThing();

            Assert.Equal("テスト用のクラス", DescriptionAttribute.GetText(thing));
            Assert.Equal("名前を指定します。", DescriptionAttribute.GetText(thing, "Name"));
        }

        [Fact]
        public void GetTextOnAnEnumValueReadsTheAttributeOfTheGivenType()
        {
            Assert.Equal("操作します。", DescriptionAttribute.GetText(DescribedKind.Operate));
            Assert.Equal("操作します。", DescriptionAttribute.GetText(DescribedKind.Operate, ""));
            Assert.Equal("タップします。", DescriptionAttribute.GetText(DescribedKind.Operate, "touch"));
            // Passing the value cast to Enum gives the same lookup.
            Assert.Equal("クリックします。", DescriptionAttribute.GetText((Enum)DescribedKind.Operate, "mouse"));
            // A key that no description has gives null.
            Assert.Null(DescriptionAttribute.GetText(DescribedKind.Operate, "pen"));
            Assert.Null(DescriptionAttribute.GetText(DescribedKind.Plain));
        }

        [Fact]
        public void GetValueTypeReadsTheVariableAttribute()
        {
            Assert.Equal(VariableValueType.Number, VariableAttribute.GetValueType(VariableKind.Count));
            Assert.Equal(VariableValueType.Enum, VariableAttribute.GetValueType(VariableKind.Kind));
            Assert.Equal(typeof(DescribedKind), VariableAttribute.GetValueEnumType(VariableKind.Kind));
            Assert.Equal(VariableValueType.Unknown, VariableAttribute.GetValueType(VariableKind.Other));
        }

        [Fact]
        public void ValidateReturnsTheBrokenPropertiesWithTheirMessages()
        {
            var valid = new RegisterForm
            {
                Name = "ユーザー",
                UserId = "user01",
                Mail = "",
                Password = "pass",
                PasswordConfirm = "pass",
                Count = 2,
                IsAccepted = true,
                Nickname = "ニック"
            };
            Assert.Empty(Validator.Validate(valid));

            var invalid = new RegisterForm
            {
                Name = "",
                UserId = "ユーザー",
                Mail = "user@",
                Password = "pass",
                PasswordConfirm = "word",
                Count = 21,
                IsAccepted = false,
                Nickname = "a@b"
            };
            var results = Validator.Validate(invalid).ToList();

            // An empty Name breaks both Required and ValueLength, so "Name" appears twice. The
            // names are sorted so that Validate's own order doesn't matter.
            Assert.Equal(
                new[] { "Count", "IsAccepted", "Mail", "Name", "Name", "Nickname", "PasswordConfirm", "UserId" },
                results.Select(p => p.PropertyName).OrderBy(p => p, StringComparer.Ordinal).ToArray());
            Assert.Contains(results, p => p.PropertyName == "Name" && p.Message == "名前を入力してください。");
            Assert.Contains(results, p => p.PropertyName == "Name" && p.Message == "Nameは3文字以上10文字以下で入力してください。");
            Assert.Contains(results, p => p.PropertyName == "PasswordConfirm" && p.Message == "パスワードが一致しません。");
            Assert.Contains(results, p => p.PropertyName == "Count" && p.Message == "Countは2以上20以下で入力してください。");
        }
    }
}
