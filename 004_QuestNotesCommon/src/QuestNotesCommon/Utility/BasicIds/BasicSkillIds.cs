/*
 * Holds the identifier strings of the basic skills as constants and offers them together as one
 * list. The identifiers are GUID-formatted text with mixed letter case, stored exactly as written.
 */
namespace QuestNotesCommon.Utility.BasicIds
{
    using System.Collections.Generic;

    /// <summary>
    /// 基本的なスキルIDを格納したクラスです。
    /// </summary>
    public static class BasicSkillIds
    {
        /// <summary>
        /// 暗記のスキルIDです。
        /// </summary>
        public const string IdMemorize = "0d3a265e-02aa-44f0-8adc-fa4a0173d71b";

        /// <summary>
        /// 幸運のスキルIDです。
        /// </summary>
        public const string IdFortune = "69677de4-822a-4d2e-8ea4-2c055a518ab4";

        /// <summary>
        /// 社会力のスキルIDです。
        /// </summary>
        public const string IdSociality = "29231dd6-c468-4f0c-84ec-6c61136a95c4";

        /// <summary>
        /// 跳躍のスキルIDです。
        /// </summary>
        public const string IdJump = "D3107815-4DB0-48bf-8128-14CC4C64DCD8";

        /// <summary>
        /// サバイブのスキルIDです。
        /// </summary>
        public const string IdServive = "7757B5B7-5BA2-4436-BAEB-22527181BBA1";
        /// <summary>
        /// As a const, this value is copied at compile time into every assembly that uses it.
        /// Changing it means rebuilding those assemblies, and the same holds for each constant
        /// here.
        /// </summary>
        public const string IdMapping = "7A9525E1-6307-4031-962A-04E8E6211A32";

        /// <summary>
        /// 共感のスキルIDです。
        /// </summary>
        public const string IdSympathy = "6ecd609e-5697-4bb4-8080-7281f23f3482";

        /// <summary>
        /// 隠密のスキルIDです。
        /// </summary>
        public const string IdStealth = "DE5D2C68-6232-4b6c-84E2-00F9ECA00483";

        /// <summary>
        /// 筋力のスキルIDです。
        /// </summary>
        public const string IdMuscle = "134E1F49-2905-438c-AC1D-CBB436633436";

        /// <summary>
        /// 交渉のスキルIDです。
        /// </summary>
        public const string IdNegotiation = "8B8497D1-65DA-4187-9018-F2B7D64B206B";

        /// <summary>
        /// 知覚のスキルIDです。
        /// </summary>
        public const string IdPerception = "5A87EEDA-F30A-4da6-A890-505012BF4ED4";

        /// <summary>
        /// Like IdMapping, this constant has no summary but is still part of the list below.
        /// </summary>
        public const string IdKnowledge = "CBB9EC1E-2CDC-4eab-9038-BBCC2BDD3683";

        /// <summary>
        /// 基本スキルIDのリストを作成して返します。
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetBasicSkillIdList()
        {
            // Builds a new list on every call, so a caller that casts the result and edits it
            // affects no other caller. The list holds all twelve constants in an order that
            // differs from the declaration order: it starts with IdJump and ends with IdFortune,
            // which matters to any caller that relies on position.
            return new List<string>()
                       {
                           IdJump,
                           IdServive,
                           IdStealth,
                           IdMemorize,
                           IdMuscle,
                           IdSympathy,
                           IdNegotiation,
                           IdPerception,
                           IdMapping,
                           IdKnowledge,
                           IdSociality,
                           IdFortune
                       };
        }


    }
}
