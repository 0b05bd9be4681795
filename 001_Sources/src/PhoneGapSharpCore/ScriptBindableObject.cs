/*
 * Bundles a bind id with its source object and JSON resolver; ToString returns the bind id.
 */
using PhoneGapSharpCore.Json;

namespace PhoneGapSharpCore
{
    public class ScriptBindableObject
    {
        public string BindId { get; set; }
        public StructuralObjectBase Source { get; set; }
        public JsonResolver Resolver { get; set; }

        public override string ToString()
        {
            return this.BindId;
        }
    }
}
