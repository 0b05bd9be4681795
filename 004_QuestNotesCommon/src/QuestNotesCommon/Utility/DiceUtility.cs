/*
 * Turns dice command text such as "2d6+str>=8" into DiceRoll commands, rolls dice and judges
 * three-dice results as critical or fumble. RollByText parses the text and matches it against the
 * shared dice regex, then hands off to helpers: Rolls for the main dice, ParseDiceReivision for
 * the signed revision terms and ParseTarget for the comparison. Rolls draws from
 * UserDataManager.Random, and revision terms that name a status read the character from
 * UserDataManager.OperateContext. Roll and ApplyRevision give a summed total that can also be
 * halved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command.ScriptCommand;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.View.Log;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// ダイス関係のユーティリティクラス
    /// </summary>
    public static class DiceUtility
    {
        /// <summary>
        /// Groups: count is the digits before "d", max is the optional face digits, revision is
        /// everything up to a "&lt;" or "&gt;", target is the comparison sign with an optional "=",
        /// and value is the digits after it.
        /// </summary>
        private const string DiceRegexText = "(?<count>\\d+)d(?<max>\\d*)?(?<revision>[^\\\\<\\\\>]*)(?<target>[\\\\<\\\\>]=?)?(?<value>\\d*)?";
        private static Regex _diceRegex = new Regex("(?<count>\\d+)d(?<max>\\d*)?(?<revision>[^\\\\<\\\\>]*)(?<target>[\\\\<\\\\>]=?)?(?<value>\\d*)?");
        /// <summary>
        /// Built on the first call to GetReferableStatuses and then reused, so later lookups skip
        /// rebuilding the dictionary.
        /// </summary>
        private static Dictionary<string, Statuses> _referableStatuses = null;

        /// <summary>
        /// 参照可能なステータス名辞書を取得する
        /// </summary>
        /// <returns>参照可能なステータス名辞書</returns>
        private static Dictionary<string, Statuses> GetReferableStatuses()
        {
            if(_referableStatuses != null)
            {
                return _referableStatuses;
            }

            // Keys are lower case because ParseDiceReivision lowercases each term before the
            // lookup.
            _referableStatuses = new Dictionary<string, Statuses>();
            _referableStatuses.Add("str", Statuses.Strength);
            _referableStatuses.Add("int", Statuses.Intelligence);
            _referableStatuses.Add("con", Statuses.Constitution);
            _referableStatuses.Add("sen", Statuses.Sense);
            _referableStatuses.Add("dex", Statuses.Dexterity);
            _referableStatuses.Add("agi", Statuses.Agility);

            _referableStatuses.Add("atk", Statuses.Atk);
            _referableStatuses.Add("matk", Statuses.Matk);
            _referableStatuses.Add("def", Statuses.Def);
            _referableStatuses.Add("mdef", Statuses.Mdef);
            _referableStatuses.Add("flee", Statuses.Flee);
            _referableStatuses.Add("hit", Statuses.Hit);
            _referableStatuses.Add("resi", Statuses.Resist);

            return _referableStatuses;
        }

        /// <summary>
        /// ダイスコマンドから最大値を取得する
        /// </summary>
        /// <param name="text">ダイスコマンド</param>
        /// <returns>最大値</returns>
        public static int GetDiceMax(string text)
        {
            // The match is not anchored, so the first dice-like part anywhere in the text is used;
            // text with no "<digits>d" returns 0.
            var match = _diceRegex.Match(text);
            if (!match.Success)
            {
                return 0;
            }

            var maxText = match.Groups["max"].Value;
            var max = 0;
            // An empty or non-numeric max leaves max at 0, so "2d" is treated as six-sided, while
            // "3d10" gives 10.
            int.TryParse(maxText, out max);
            if(max == 0)
            {
                max = 6;
            }

            return max;
        }

        /// <summary>
        /// ダイスコマンドのテキストからダイスを振る
        /// </summary>
        /// <param name="originalText">ダイスコマンドのテキスト</param>
        /// <returns>ダイスを振るコマンド</returns>
        public static DiceRoll RollByText(string originalText)
        {
            var parser = new TextParser(true);
            // Spaces are removed after parsing, so "2d6 + 3" matches the same way as "2d6+3".
            var text = parser.Parse(originalText).ToString().Replace(" ", "");

            var command = new DiceRoll();
            // The character is recorded before the text is checked, so the operating context must
            // already have a character even when null is returned.
            command.CharacterId = UserDataManager.OperateContext.GetCharacter().Id;

            var count = 0;
            //ダイスのみが指定されている場合は、単純な6面ダイスを指定された数だけ振る
            if (int.TryParse(text, out count))
            {
                // A bare number such as "3" rolls three six-sided dice and skips the revision and
                // target handling.
                command.Dices = Rolls(6, count);
                return command;
            }

            // ダイスに関する部分を取得する
            var match = _diceRegex.Match(text);
            if (!match.Success)
            {
                // Text that is neither a plain integer nor a dice expression gives null, so
                // callers must check for it.
                return null;
            }

            // ダイスの個数部分を取得する
            // 個数部分は、1d6の場合は、最初の1にあたる部分
            var countText = match.Groups["count"].Value;
            // 最大値部分を取得する
            var maxText = match.Groups["max"].Value;
            // デフォルト値は6
            var max = 0;
            int.TryParse(maxText, out max);
            if (max == 0)
            {
                max = 6;
            }

            // A count of 0 or above 100, or faces above 100, makes Rolls return an empty list, not
            // an error.
            int.TryParse(countText, out count);
            command.Dices = Rolls(max, count);

            // 補正値が指定されていれば補正値を取得する
            if (match.Groups["revision"] != null)
            {
                // For "2d6+3-str>=8" the revision text is "+3-str"; an empty revision gives an
                // empty list.
                command.Revisions = ParseDiceReivision(match.Groups["revision"].Value).ToList();
            }

            // 目標値が指定されていれば目標値を分析する
            if (match.Groups["target"] != null && match.Groups["value"] != null
                && !string.IsNullOrEmpty(match.Groups["target"].Value)
                && !string.IsNullOrEmpty(match.Groups["value"].Value))
            {
                // Both the sign and the digits are needed; ">=" with no number leaves
                // DiceTargetValue unset.
                command.DiceTargetValue = ParseTarget(match.Groups["target"].Value, match.Groups["value"].Value);
            }

            return command;
        }

        /// <summary>
        /// 目標値コマンドを分析する
        /// </summary>
        /// <param name="target">比較演算子</param>
        /// <param name="value">目標値</param>
        /// <returns>目標値指定情報</returns>
        private static DiceTargetValue ParseTarget(string target, string value)
        {
            // The value is non-empty digits here, because RollByText only calls this when the
            // value group is non-empty.
            var reuslt = new DiceTargetValue { TargetValue = int.Parse(value) };

            // The operator is found by matching each ComparisonOperator's label text against the
            // sign, for example ">=", and First throws if no label matches.
            var type = Enum.GetValues(typeof(ComparisonOperator))
                .OfType<ComparisonOperator>()
                .Where(p => LabelAttribute.GetText(p) == target)
                .First();
            reuslt.ComparisonOperator = type;
            
            return reuslt;
        }

        /// <summary>
        /// 補正コマンドを分析する
        /// </summary>
        /// <param name="text">補正コマンド</param>
        /// <returns>コマンド情報</returns>
        private static IEnumerable<DiceRevision> ParseDiceReivision(string text)
        {
            //符号付きの項ごとに見ていく
            var matches = new Regex(@"[+-][^+-]+").Matches(text);
            // Every signed term counts toward the limit of ten, including terms that are later
            // dropped as unknown.
            var count = 0;
            foreach (Match match in matches)
            {
                // Text before the first sign is skipped, because each match must start with "+" or
                // "-".
                if (string.IsNullOrEmpty(match.Value))
                {
                    continue;
                }
                // The eleventh term logs the message and stops the loop, so the first ten terms
                // are still yielded; this runs lazily, when the caller enumerates the result.
                if(++count > 10)
                {
                    var errorMessage = "補正は最大10個まで追加できます。";
                    UserDataManager.MainView.LogView.AddMessage(errorMessage);
                    break;
                }

                //符号を検査する
                var symbol = match.Value.Remove(1);

                //文字列を取得する
                var target = match.Value.Remove(0, 1).ToLower();
                var entity = new DiceRevision();

                // Any sign other than "+" can only be "-" here, so IsAdd false means subtract.
                entity.IsAdd = symbol == "+";

                //数値か調べる
                var value = 0;
                // A numeric term such as "+3" becomes a fixed value of 3 with no dice.
                if (int.TryParse(target, out value))
                {
                    entity.Value = value;
                    yield return entity;
                    continue;
                }

                // A term that is neither an integer nor a listed status name, such as "+foo",
                // yields nothing.
                var referableStatuses = GetReferableStatuses();
                //参照可能なステータスであるか
                if (referableStatuses.ContainsKey(target))
                {
                    var status = referableStatuses[target];
                    entity.Status = status;

                    var character = UserDataManager.OperateContext.GetCharacter();
                    // A status term rolls as many six-sided dice as the character's status dice
                    // count and adds the status bonus as a fixed value.
                    entity.Dices = Rolls(6, character.GetStatusDice(status));
                    entity.Value = character.GetStatusBonusValue(status);
                    yield return entity;
                    continue;
                }
            }

            yield break;
        }

        /// <summary>
        /// 指定された面のダイスを指定された個数だけ振り、振った結果を返す
        /// </summary>
        /// <param name="maxValue">ダイスの面</param>
        /// <param name="count">ダイスを振る個数</param>
        /// <returns>ダイスを振った結果</returns>
        public static List<int> Rolls(int maxValue, int count)
        {
            // Invalid arguments give an empty list rather than throwing, so callers that sum the
            // result get 0.
            var result = new List<int>();
            // 面は最大100、ダイスの個数は最大100、1つ以上ダイスを振らなければならない
            if (!(maxValue > 0 && maxValue <= 100 && count <= 100 && count > 0))
            {
                return result;
            }

            for(var i = 0; i < count; i++)
            {
                // The upper bound of Next is exclusive, so maxValue + 1 gives results from 1 to
                // maxValue inclusive.
                var value = UserDataManager.Random.Next(1, maxValue + 1);
                result.Add(value);
            }
            return result;
        }

        /// <summary>
        /// ダイスの結果に補正修正をかける。結果値は上書きされる。
        /// </summary>
        /// <param name="dices">ダイスの結果</param>
        /// <param name="modifier">ダイスの修正タイプ</param>
        /// <returns>補正をかける。</returns>
        public static IEnumerable<int> ApplyRevision(IEnumerable<int> dices, DiceModifierType modifier)
        {
            // The result is a lazy sequence that reads the input again each time it is enumerated.
            if(modifier == DiceModifierType.None)
            {
                return dices;
            }

            if(modifier == DiceModifierType.HalfRoundUp)
            {
                // Halves each die, rounding up, so 5 becomes 3 and 1 becomes 1.
                return dices.Select(p => (p + 1) / 2);
            }
            // Any modifier other than None and HalfRoundUp halves each die and rounds down, so 5
            // becomes 2 and 1 becomes 0.
            return dices.Select(p => p / 2);
        }

        /// <summary>
        /// 指定された面のダイスを指定された個数だけ振り、修正結果を加味の結果を返す
        /// </summary>
        /// <param name="maxValue">ダイスの面</param>
        /// <param name="count">ダイスを振る個数</param>
        /// <param name="modifier">ダイスの修正タイプ</param>
        /// <returns>指定された面のダイスを指定された個数だけ振り、修正結果を加味の結果を返す</returns>
        public static int Roll(int maxValue, int count, DiceModifierType modifier = DiceModifierType.None)
        {
            // For example, Roll(6, 2, HalfRoundUp) with dice 5 and 2 gives 3 + 1 = 4.
            return ApplyRevision(Rolls(maxValue, count), modifier).Sum();
        }

        /// <summary>
        /// ダイスの結果からクリティカル・ファンブルを取得する
        /// </summary>
        /// <param name="value">ダイスの結果</param>
        /// <returns>クリティカル・ファンブル情報</returns>
        public static HitResult GetDiceResult(IEnumerable<int> value)
        {
            // Only the first three dice are judged, so fewer than three can never be critical or
            // fumble.
            if(value.Count() < 3)
            {
                return HitResult.None;
            }

            var targetList = value.Take(3).ToList();

            // Three equal low dice are a fumble: [2,2,2,6] is a fumble, but [1,2,3] is not.
            if (targetList.All(p => p == 1) || targetList.All(p => p == 2) || targetList.All(p => p == 3))
            {
                return HitResult.Fumble;
            }

            // Three equal high dice are a critical, while mixed dice such as [6,6,5] give None.
            if (targetList.All(p => p == 4) || targetList.All(p => p == 5) || targetList.All(p => p == 6))
            {
                return HitResult.Critical;
            }

            return HitResult.None;
        }
    }
}
