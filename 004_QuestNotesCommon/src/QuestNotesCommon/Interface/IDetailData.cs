using System;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 詳細を表示するデータのインターフェースを表す。
    /// </summary>
    public interface IDetailData : ISerializedCloneable
    {
        /// <summary>
        /// 名前を取得する。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 説明を取得する。
        /// </summary>
        string Content { get; }

        /// <summary>
        /// 簡略説明を取得する。
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 種別テキストを取得する。
        /// </summary>
        string TypeText { get; }

        /// <summary>
        /// 画像へのURLを取得する。
        /// </summary>
        string ImageUrl { get; }

        /// <summary>
        /// Idを取得または設定する。
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Illustrator のテキストを取得する。
        /// </summary>
        string IllustratorName { get; }

        /// <summary>
        /// リストの右側に表示するテキストを取得する。
        /// </summary>
        string TextRight { get; }

        /// <summary>
        /// サムネイルのURIを取得する。
        /// </summary>
        Uri ThumbnailImageUri { get; }

        /// <summary>
        /// ヘルプ用のテキストを取得する。
        /// </summary>
        /// <returns>ヘルプ用テキスト</returns>
        string GetHelpText();
    }
}
