/*
 * Holds a creator's per-use permissions as a list of type and permission pairs plus a note, and
 * answers permission queries with a deny-by-default rule.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Model
{
    /// <summary>
    /// 作成者が与える利用許諾（キャラクター・シナリオのライセンス）
    /// PlayerCharacter.License / Scenario.License にシリアライズして保持する
    /// </summary>
    public class LicenseData
    {
        public LicenseData()
        {
            // Starting with an empty list means a fresh instance answers Prohibit for every use
            // type.
            LicensePairs = new List<LicensePair>();
        }

        /// <summary>
        /// 利用の種類ごとの許諾
        /// </summary>
        public List<LicensePair> LicensePairs { get; set; }

        /// <summary>
        /// 作成者からの注記
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 利用の種類の許諾を取得する（指定がなければ不許可）
        /// </summary>
        public LicensePermissionType GetLicensePermission(LicenseType type)
        {
            // The null check covers a list set to null from outside. When one type has several
            // entries, LastOrDefault makes the later pair win, so [(T, X), (T, Prohibit)] yields
            // Prohibit.
            var pair = LicensePairs == null ? null : LicensePairs.Where(p => p.Type == type).LastOrDefault();
            if (pair == null)
            {
                return LicensePermissionType.Prohibit;
            }
            return pair.Permission;
        }
    }

    /// <summary>
    /// 利用の種類とその許諾の組
    /// </summary>
    public class LicensePair
    {
        /// <summary>
        /// 利用の種類
        /// </summary>
        public LicenseType Type { get; set; }

        /// <summary>
        /// 許諾
        /// </summary>
        public LicensePermissionType Permission { get; set; }
    }
}
