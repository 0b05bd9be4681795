/*
 * Builds a fixed in-memory list of banner entries once, at construction, and serves them whole or
 * one at random. Three entries are always present. A fourth is appended only when no user is
 * loaded or the loaded user's type is None. That check is not repeated later, so a repository
 * built before a user is loaded keeps the extra entry for its whole life.
 */
using System;
using System.Collections.Generic;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Model.Advertise
{
    public class AdRepository
    {
        /// <summary>
        /// Static, so one generator serves every repository instance.
        /// </summary>
        private static Random _random = new Random();
        
        private List<AdData> _adDatas;
        public AdRepository()
        {

            _adDatas = new List<AdData>();

            var data_0 = new AdData();
            data_0.Text = "シナリオの作成方法を紹介しています。";
            data_0.NavigateUrl = "https://www.game-site.example/Content/Manual/";
            data_0.ImageUrl = "https://www.game-site.example/image/banner6.png";

            var data_1 = new AdData();
            data_1.Text = "より良くするための要望・提案をお待ちしています。";
            data_1.NavigateUrl = "https://feedback.game-site.example";
            data_1.ImageUrl = "https://www.game-site.example/image/bannerFeedback.png";

            var data_2 = new AdData();
            data_2.Text = "タッチUI向けQuestNotesを公開しています。";
            data_2.NavigateUrl = "https://www.game-site.example/Topic/Touch/";
            data_2.ImageUrl = "https://www.game-site.example/Topic/Touch/banner.png";

            _adDatas.Add(data_0);
            _adDatas.Add(data_1);
            _adDatas.Add(data_2);

            if (UserDataManager.User == null || UserDataManager.User.UserType == UserType.None)
            {
                var data_3 = new AdData();
                data_3.Text = "イラスト、音楽素材製作費/サーバー維持費を援助してくれる方を募集しています。";
                data_3.NavigateUrl = "https://www.game-site.example/Topic/Patron/";
                data_3.ImageUrl = "https://www.game-site.example/Topic/Patron/banner.png";
                _adDatas.Add(data_3);
            }
        }

        public IEnumerable<AdData> GetAll()
        {
            return _adDatas;
        }

        public AdData GetRandomAd()
        {
            // Next(Count) yields 0 to Count-1, and the list never holds fewer than three entries,
            // so the index is always valid.
            return _adDatas[_random.Next(_adDatas.Count)];
        }
    }
}
