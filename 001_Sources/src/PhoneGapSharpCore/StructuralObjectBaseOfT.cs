/*
 * Adds a typed RaisePropertyChanged that takes a property lambda, reads the property's current
 * value and hands the name and value to the base class. Compiled getters are cached in a static
 * dictionary, one per closed generic type, keyed "TypeName.Property", so each property lambda is
 * compiled once and reused.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace PhoneGapSharpCore
{
    [DataContract(IsReference=true)]
    public abstract class StructuralObjectBase<T> : StructuralObjectBase
        where T : class
    {
        private class PropertyExpressionCache
        {
            public string Name { get; set; }
            public Func<T,object> Func { get; set; }
        }

        private static Dictionary<string, PropertyExpressionCache> _expressionCacheDictionary = new Dictionary<string, PropertyExpressionCache>();

        protected void RaisePropertyChanged<TValue>(Expression<Func<T, TValue>> propertyExpresssion)
        {
            // Returns before any expression work when nobody is subscribed.
            if (HasPropertyChangedEvent() == false)
            {
                return;
            }
            // The expression is expected to be a plain member access such as p => p.Name.
            var body = (propertyExpresssion.Body as MemberExpression);
            var propertyName = body.Member.Name;
            var key = typeof(T).Name + "."+ propertyName;

            // This is a double check: the key is tested outside the lock, and CreateCache tests it
            // again inside, so two threads cannot both add the same key.
            if (_expressionCacheDictionary.ContainsKey(key) == false)
            {
                lock (_expressionCacheDictionary)
                {
                    CreateCache(propertyExpresssion, propertyName, key);
                }
            }

            var value = _expressionCacheDictionary[key].Func(this as T);

            RaisePropertyChanged(propertyName, value);
        }

        private static void CreateCache<TValue>(Expression<Func<T, TValue>> propertyExpresssion, string propertyName, string key)
        {
            if (_expressionCacheDictionary.ContainsKey(key) == true)
            {
                return;
            }

            var func = propertyExpresssion.Compile();
            _expressionCacheDictionary.Add(key, new PropertyExpressionCache()
            {
                Name = propertyName,
                Func = t => func(t),
            });
        }
    }
}
