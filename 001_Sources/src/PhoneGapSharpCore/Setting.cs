/*
 * Holds one process-wide settings object, reached through Instance. Its CSS name replacement
 * dictionary starts empty and can be replaced by the host.
 */
using System.Collections.Generic;

namespace PhoneGapSharpCore
{
    /// <summary>
    /// フレームワークの設定。
    /// CssDictionary はスタイルのセレクタ・プロパティ名の置き換え(ベンダープレフィックスなど)で、ホストが設定する。
    /// </summary>
    public class Setting
    {
        public static Setting Instance { get { return _instance; } }

        /// <summary>
        /// Created by the static initializer, and the private constructor keeps it the only
        /// instance.
        /// </summary>
        static Setting _instance = new Setting();

        public IDictionary<string, string> CssDictionary { get; set; }

        private Setting()
        {
            CssDictionary = new Dictionary<string, string>();
        }
    }
}
