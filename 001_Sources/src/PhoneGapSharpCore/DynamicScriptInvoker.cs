/*
 * Finds the target method by reflection on every call instead of using a prebuilt table, so Load
 * does nothing. Only public methods marked ScriptCallable run; any other name is reported to the
 * WebView as MethodNotFoundException. Exceptions thrown by the called method are not caught here.
 */
using PhoneGapSharpCore.Extend;
using PhoneGapSharpCore.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PhoneGapSharpCore
{
    /// <summary>
    /// Scriptからの呼び出しの実行を担当
    /// </summary>
    public class DynamicScriptInvoker : ScriptCallableContainer
    {
        /// <summary>
        /// ScriptCallableContainerが保持しているメソッドを検索して呼び出す
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="values"></param>
        public override void Invoke(object obje, string methodName, params string[] values)
        {
            var method = obje.GetType().GetMethod(methodName);
            if (method == null || !method.GetCustomAttributes(false).OfType<ScriptCallableAttribute>().Any())
            {
                BindManager.Instance.WebView.OnUnhandledException(new MethodNotFoundException(obje.GetType().FullName + "." + methodName, new System.Exception()));
                return;
            }
            method.Invoke(obje, GetParameters(method, values).ToArray());
        }

        private IEnumerable<object> GetParameters(MethodInfo info, string[] values)
        {
            var parameters = info.GetParameters();
            // Converts one value per supplied argument, using the matching parameter's type.
            // MethodInfo.Invoke then requires the converted count to equal the method's parameter
            // count.
            for (int i = 0; i < values.Length; i ++)
            {
                var type = parameters[i].ParameterType;
                yield return ScriptCaller.ConvertValue(values[i], type);
            }
        }

        public override void Load(IEnumerable<Assembly> assemblies)
        {
        }
    }
}
