/*
 * Shows and edits the tag list of one Scenario. Tags and GetTags read Scenario.ScenarioTag
 * directly each time. AddTag validates the text, sends an add message through the client and
 * appends the tag locally, while Delete only sends a delete message and leaves the local list as
 * it is. Scenario must be assigned before any member is used. Because Tags is recomputed from the
 * same collection, a local add counts toward the tag limit at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel.Quest
{
    public class TagListViewModel
    {
        /// <summary>
        /// シナリオ。
        /// </summary>
        public Scenario Scenario { get; set; }

        /// <summary>
        /// シナリオタグ。
        /// </summary>
        public IEnumerable<Tag> Tags
        {
            get { return Scenario.ScenarioTag.Select(p => p.Tag); }
        }

        public TagListViewModel()
        {
        }

        /// <summary>
        /// バリデート。
        /// </summary>
        private bool Validate(string text)
        {
            // Empty text and text over 30 characters fail silently: a 31-character tag returns
            // false with no notice, while the limit and category checks below show a caution
            // dialog.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            if (text.Length > 30)
            {
                return false;
            }
            // The limit counts every current tag, category ones included, so with 20 present the
            // next add is refused.
            if (Tags.Count() >= 20)
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("タグ登録数が限界です。", NotifyWindowButton.OK, NotifyWindowType.Caution);
                return false;
            }
            if (CheckIsCategoryTag(text))
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("カテゴリータグは追加できません。", NotifyWindowButton.OK, NotifyWindowType.Caution);
                return false;
            }
            return true;
        }

        /// <summary>
        /// カテゴリータグか。
        /// </summary>
        private bool CheckIsCategoryTag(string text)
        {
            // Compares the text with each CategoryTag value's label; both no match and a match on
            // the enum's default value give false.
            var categoryText = Enum.GetValues(typeof(CategoryTag)).OfType<CategoryTag>().Where(p => LabelAttribute.GetText(p, null) == text).FirstOrDefault();
            return categoryText != default(CategoryTag);
        }

        /// <summary>
        /// タグを取得する。
        /// </summary>
        /// <param name="isIncludeCategoryTags">カテゴリータグも含むか</param>
        public IEnumerable<ScenarioTag> GetTags(bool isIncludeCategoryTags)
        {
            var categoryName = LabelAttribute.GetText(CategoryTag.None, null);
            foreach (var item in Scenario.ScenarioTag)
            {
                var text = item.Tag.Text;
                // The tag whose text equals CategoryTag.None's label is always skipped; other
                // category tags are skipped unless isIncludeCategoryTags is true.
                if (categoryName == text || (CheckIsCategoryTag(text) && !isIncludeCategoryTags))
                {
                    continue;
                }
                yield return item;
            }
        }

        /// <summary>
        /// タグを削除する。
        /// </summary>
        public void Delete(string text)
        {
            TagMessage message = new TagMessage();
            message.TagMessageType = TagMessageType.Delete;
            message.Text = text;
            message.Target = Scenario.Id;
            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }

        public bool AddTag(string text)
        {
            if (!Validate(text))
            {
                return false;
            }
            TagMessage message = new TagMessage();
            message.TagMessageType = TagMessageType.Add;
            message.Text = text;
            message.Target = Scenario.Id;
            UserDataManager.QuestNotesClient.SendMessage(message, false);
            // The local append makes the new tag appear in Tags and GetTags without a reload; the
            // new Tag carries only its text.
            Scenario.ScenarioTag.Add(new ScenarioTag { Scenario = Scenario, Tag = new Tag { Text = text } });
            return true;
        }
    }
}
