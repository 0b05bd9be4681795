/*
 * Builds a JsonResolver from a control's bind paths. Each dotted path is copied into the resolver
 * and then walked segment by segment against the bound type, registering a type and property-name
 * filter at each step. After each step the walk moves on to that property's type, or to its first
 * generic argument when the type implements IList, so later segments resolve against the list's
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore.Document;
using System.Reflection;
using PhoneGapSharpCore.Extend;

namespace PhoneGapSharpCore.Json
{
    public static class JsonResolverFactory
    {
        public static JsonResolver Create(HtmlControlBase control, Type bindType)
        {
            var resolver = new JsonResolver();
            foreach (var path in control.BindPath)
            {
                resolver.BindPath.Add(path);
                AddFilter(resolver, path, bindType);
            }
            
            return resolver;
        }

        static void AddFilter(JsonResolver resolver, string value, Type type)
        {
            // Example: "Items(0).Name" on type T splits into "Items(0)" and "Name". The first is
            // trimmed to "Items" and filtered on T; if Items is a List<U>, "Name" is then filtered
            // on U.
            var values = value.Split('.');
            var currentType = type;
            foreach (var name in values.Select(p => TrimCollectionName(p)))
            {
                // Quoted segments and the words index, function and data are skipped without
                // changing the current type.
                if (name.StartsWith("'") || IsKeyWord(name))
                {
                    continue;
                }
                // The filter is registered before the lookup, so an unknown name is already added
                // when the exception below is thrown.
                resolver.AddFilter(currentType, name);
                var prop = currentType.GetProperty(name);
                if (prop == null)
                {
                    // The message names the root bind type, not the type currently being walked.
                    throw new InvalidOperationException(String.Format("[JsonResolveFactory]{0} not found ad {1}",name,type.Name));
                }
                currentType = prop.PropertyType;
                if (currentType.GetInterfaces().Contains(typeof(System.Collections.IList)))
                {
                    currentType = currentType.GetGenericArguments().First();
                }
            }
        }

         static string TrimCollectionName(string name)
          {
               // Cuts from the first "(" onward, so "Items(0)" becomes "Items"; names without "("
               // are returned unchanged.
               var index = name.IndexOf("(");
               if (index == -1)
               {
                    return name;
               }
               return name.Remove(index);
          }

          static bool IsKeyWord(string value)
          {
               if (value == "index" || value == "function" || value == "data")
               {
                    return true;
               }
               return false;
          }

    }
}
