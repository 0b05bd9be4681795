/*
 * Builds a table mapping "FullTypeName.MethodName" keys to a ScriptCaller for each public
 * ScriptCallable method found in the given assemblies and in this one. Script calls are dispatched
 * through that table. Load must run before Invoke, and it clears the table each time. A missing
 * key, or an exception from the called method, goes to WebView.OnUnhandledException instead of
 * being thrown to the caller.
 */
using PhoneGapSharpCore.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;

namespace PhoneGapSharpCore
{
    /// <summary>
    /// ScriptCallableAttributeがついているメソッドを抽出して管理し、
    /// ScriptCallerを介して呼び出しを実行する。
    /// </summary>
    public class ScriptCallableContainer
    {
        Dictionary<string, ScriptCaller> _container;

        public ScriptCallableContainer()
        {
            _container = new Dictionary<string, ScriptCaller>();
        }

        public virtual void Invoke(object obje, string methodName, params string[] values)
        {
            var type = obje.GetType();
            string typeName = type.FullName;

            //includeExtensionを使用すると、型名がAspNetClrView.<TypeName>になるため、ベースの型名を使用する
            if (type.IsGenericType)
            {
                typeName = type.BaseType.FullName;
            }
            var key = typeName + "." + methodName;
            if (!_container.ContainsKey(key))
            {
                BindManager.Instance.WebView.OnUnhandledException(new MethodNotFoundException(key, new Exception()));
                return;
            }

            var invoker = _container[key];
            try
            {
                invoker.Call(obje, values);
            }
            catch (Exception ex)
            {
                BindManager.Instance.WebView.OnUnhandledException(new MethodInvokeException(key, ex));
            }
        }

        public virtual void Load(IEnumerable<Assembly> assemblies)
        {
            _container.Clear();
            var types = Assembly.GetExecutingAssembly().GetTypes();
            // Keys use the name of the type being scanned, and GetMethods includes inherited
            // public methods, so a derived type gets its own keys. Dictionary.Add throws on a
            // repeated key, such as from an overloaded ScriptCallable method or from this assembly
            // also appearing in the list.
            foreach (var type in assemblies.SelectMany(p => p.GetTypes()).Concat(types))
            {
                foreach (var method in type.GetMethods())
                {
                    var attribute = method.GetCustomAttributes(false).OfType<ScriptCallableAttribute>().FirstOrDefault();
                    if (attribute != null)
                    {
                        var caller = Activator.CreateInstance(attribute.CallerType) as ScriptCaller;
                        caller.CreateDelegate(method);

                        _container.Add(string.Format("{0}.{1}", type.FullName, method.Name), caller);
                    }
                }
            }
        }
    }
}
