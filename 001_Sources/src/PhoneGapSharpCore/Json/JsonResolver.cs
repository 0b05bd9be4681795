/*
 * Customizes Newtonsoft.Json contract resolution so callers can limit, per exact type, which
 * public properties get serialized, and so members marked with BindableAttribute are serialized
 * even when the default rules ignore them. Register filters through AddFilter before the resolver
 * first builds a contract for a type, because the base resolver caches the contracts it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using PhoneGapSharpCore.Utility;

namespace PhoneGapSharpCore.Json
{
    public class JsonResolver : DefaultContractResolver
    {

        public JsonResolver()
        {
            BindPath = new HashSet<string>();
            DataContextFilters = new List<DataContextFilter>();
        }

        public HashSet<string> BindPath { get; set; }
        public List<DataContextFilter> DataContextFilters { get; set; }

        public void AddFilter(DataContextFilter filter)
        {
            DataContextFilters.Add(filter);
        }

        /// <summary>
        /// Adds the name to the first filter already registered for this exact type, so repeated
        /// calls for one type extend a single filter instead of adding new ones.
        /// </summary>
        public void AddFilter(Type type, string name)
        {
            var filter = DataContextFilters
                .Where(p => p.Type == type)
                .FirstOrDefault();

            if (filter != null)
            {
                filter.PropertyNames.Add(name);
                return;
            }

            filter = new DataContextFilter();
            filter.Type = type;
            filter.PropertyNames.Add(name);
            DataContextFilters.Add(filter);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);

            // A Bindable member is kept even if the base rules, such as a JsonIgnore attribute,
            // marked it ignored.
            if (member.IsDefined(typeof(BindableAttribute)))
            {
                prop.Ignored = false;
            }
            return prop;
        }

        protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
        {
            var filter = DataContextFilters
                .Where(p => p.Type == objectType)
                .FirstOrDefault();

            // Types are matched exactly, so a filter for a base class does not apply to derived
            // types; those fall back to the default member selection.
            if (filter == null)
                return base.GetSerializableMembers(objectType);

            // Only public properties whose names appear in the filter are kept; fields are
            // dropped, and filter names with no matching property are skipped silently.
            return objectType.GetProperties()
                            .Where(p => filter.PropertyNames.Contains(p.Name))
                            .Cast<MemberInfo>()
                            .ToList();
        }
    }
}
