/*
 * Wraps raw JSON text so that ToString yields it unchanged, with no escaping or serialization.
 */
namespace PhoneGapSharpCore.Json
{
    /// <summary>
    /// スクリプトの引数にそのまま埋め込むJSON(エスケープもシリアライズもしない)
    /// </summary>
    public class JsonString
    {
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
