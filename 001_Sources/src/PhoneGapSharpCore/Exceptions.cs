/*
 * Defines two exception types for calls made from the web side. One is for a method not registered
 * as script-callable, the other for a failure while running it, and each keeps the underlying
 * exception as its inner exception.
 */
using System;

namespace PhoneGapSharpCore
{
    /// <summary>
    /// Web側から呼び出されたメソッドが ScriptCallable として登録されていない
    /// </summary>
    public class MethodNotFoundException : Exception
    {
        public MethodNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Web側から呼び出されたメソッドの実行中に例外が発生した
    /// </summary>
    public class MethodInvokeException : Exception
    {
        public MethodInvokeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
