/*
 * Turns a script call, made of a target object plus string arguments, into a typed delegate call.
 * CreateDelegate binds an open-instance delegate to the reflected method, with the target as its
 * first parameter. Call casts the target and converts each string it needs with ConvertValue.
 * ConvertValue special-cases bool, int, double, enums and strings, and otherwise falls back to
 * Json.NET with JsonResolver.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PhoneGapSharpCore.Document;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PhoneGapSharpCore
{
    public abstract class ScriptCaller
    {
        /// <summary>
        /// Used by ConvertValue's JSON fallback. Each ScriptCaller construction replaces it with an
        /// equivalent new instance.
        /// </summary>
        static JsonSerializerSettings _settings;
       
        public ScriptCaller()
        {
            _settings = new JsonSerializerSettings
            {
                ContractResolver = new JsonResolver()
            };
        }

        public abstract void Call(object target, params string[] args);
        public abstract void CreateDelegate(System.Reflection.MethodInfo methodInfo);

        public Delegate Delegate { get; set; }

        public static object ConvertValue(string value, Type type)
        {
            // Conversion rules: bool accepts "true" or "false" in any case, and int parses with
            // the current culture. double uses the invariant culture, so "1.5" gives 1.5. Enums go
            // through Enum.Parse by name or number, case-sensitive. A bool or number that fails to
            // parse reaches the JSON fallback.
            if (value == null)
                return null;

            if (type == typeof(bool))
            {
                if (value.ToLower() == "false")
                    return false;
                else if (value.ToLower() == "true")
                    return true;
            }
            else if (type == typeof(int))
            {
                int result = 0;
                if (int.TryParse(value, out result))
                    return result;
            }
            else if (type == typeof(double))
            {
                double result = 0;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                    return result;
            }
            else if (type.IsEnum)
            {
                return System.Enum.Parse(type, value);
            }
            else if (type == typeof(string))
            {
                // An empty string is returned unchanged. Otherwise the first character is removed,
                // whatever it is, so "|abc" becomes "abc".
                if (string.IsNullOrEmpty(value))
                    return value;

                return value.Remove(0, "|".Length);
            }
            return JsonConvert.DeserializeObject(value, type, _settings);
        }

        public class JsonResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                var contract = base.CreateObjectContract(type);
                // A missing or non-public default creator is replaced with a call to
                // Activator.CreateInstance(type).
                if (contract.DefaultCreator == null || contract.DefaultCreatorNonPublic)
                {
                    contract.DefaultCreator = () => Activator.CreateInstance(type);
                }
                return contract;
            }
        }
    }

    /// <summary>
    /// Application.onDeviceReadyを細くするためのdelegate、
    /// Application.InvokeScriptで呼び出される
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ScriptCaller<T> : ScriptCaller
    {
        /// <summary>
        /// Passes only the target; script arguments are ignored.
        /// </summary>
        public override void Call(object target, params string[] args)
        {
            (Delegate as Action<T>).Invoke((T)target);
        }

        public override void CreateDelegate(System.Reflection.MethodInfo methodInfo)
        {
            this.Delegate = Delegate.CreateDelegate(typeof(Action<T>), methodInfo);
        }
    }

    /// <summary>
    /// HtmlControl.onClickを実行するためのdelegateクラス
    /// HtmlControl.onEvent2などで実行される。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ScriptCaller<T, T2> : ScriptCaller
    {
        /// <summary>
        /// Reads and converts only args[0] to T2. An empty args array throws
        /// IndexOutOfRangeException, which ScriptCallableContainer reports.
        /// </summary>
        public override void Call(object target, params string[] args)
        {
            (Delegate as Action<T, T2>).Invoke((T)target, (T2)ScriptCaller.ConvertValue(args[0], typeof(T2)));
        }

        public override void CreateDelegate(System.Reflection.MethodInfo methodInfo)
        {
            this.Delegate = Delegate.CreateDelegate(typeof(Action<T, T2>), methodInfo);
        }
    }

    /// <summary>
    /// HtmlControl.onClickを実行するためのdelegateクラス
    /// HtmlControl.onEvent2などで実行される。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ScriptCaller<T, T2, T3> : ScriptCaller<T>
    {
        /// <summary>
        /// Reads args[0] and args[1] in that order. So BindManager.OnLoaded(height, width) expects
        /// height first.
        /// </summary>
        public override void Call(object target, params string[] args)
        {
            (Delegate as Action<T, T2, T3>).Invoke((T)target, (T2)ScriptCaller.ConvertValue(args[0], typeof(T2)), (T3)ScriptCaller.ConvertValue(args[1], typeof(T3)));
        }

        public override void CreateDelegate(System.Reflection.MethodInfo methodInfo)
        {
            this.Delegate = Delegate.CreateDelegate(typeof(Action<T, T2, T3>), methodInfo);
        }
    }

    public class HtmlElementEventCaller<T> : ScriptCaller<T>
    {
        /// <summary>
        /// Calls a method shaped (sender, HtmlElementEventArgs) on the target with a null sender
        /// and a new HtmlElementEventArgs. Script arguments are ignored.
        /// </summary>
        public override void Call(object target, params string[] args)
        {
            (Delegate as Action<T, object, HtmlElementEventArgs>).Invoke((T)target, null, new HtmlElementEventArgs());
        }

        public override void CreateDelegate(System.Reflection.MethodInfo methodInfo)
        {
            this.Delegate = Delegate.CreateDelegate(typeof(Action<T, object, HtmlElementEventArgs>), methodInfo);
        }
    }
}
