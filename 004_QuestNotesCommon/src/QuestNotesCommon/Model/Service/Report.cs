/*
 * Describes a bug report or feedback item as a data contract. Create fills in who sent it, from
 * which device and build, and when, and leaves ReportType and Message for the caller.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// 不具合報告・フィードバックとして送る報告です。
    /// </summary>
    [DataContract]
    public class Report
    {
        /// <summary>
        /// 報告の種類を取得または設定します。
        /// </summary>
        [DataMember]
        public ReportType ReportType { get; set; }

        /// <summary>
        /// 報告の本文を取得または設定します。
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// 報告したユーザーのIDを取得または設定します。
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// 報告したときのキャラクターのIDを取得または設定します。
        /// </summary>
        [DataMember]
        public string CharacterId { get; set; }

        /// <summary>
        /// クライアントの端末IDを取得または設定します。
        /// </summary>
        [DataMember]
        public string Device { get; set; }

        /// <summary>
        /// クライアントのバージョンを取得または設定します。
        /// </summary>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// 報告日時を取得または設定します。
        /// </summary>
        [DataMember]
        public DateTime Date { get; set; }

        /// <summary>
        /// 今のユーザー・キャラクター・端末の情報をつけた報告を作成します。
        /// </summary>
        public static Report Create()
        {
            var report = new Report();
            report.UserId = UserDataManager.UserId;
            // With no selected character, the report carries a null CharacterId instead of
            // failing.
            report.CharacterId = UserDataManager.Character == null ? null : UserDataManager.Character.Id;
            // Without a dependency provider, Device and Version stay null, while the user,
            // character and date are still filled in.
            if (DependencyUtility.Current != null)
            {
                report.Device = DependencyUtility.Current.GetDeviceType().GetDeviceId();
                report.Version = DependencyUtility.Current.GetVersion().ToString();
            }
            // DateTime.Now records local time, not UTC.
            report.Date = DateTime.Now;
            return report;
        }
    }
}
