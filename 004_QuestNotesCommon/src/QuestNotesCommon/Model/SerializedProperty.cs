/*
 * Exposes a string property of another object as a typed value, deserializing it on read and
 * serializing it on write. The property is chosen with a lambda such as () => obj.Text. The base
 * class caches the typed value, and the subclasses choose single-object, List or
 * ObservableCollection serialization.
 */
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;

namespace QuestNotesCommon.Model
{
  public abstract class SerializedPropertyBase<T> where T : class, new()
  {
    /// <summary>
    /// Once a non-null value is cached, Get returns it and never reads the string again, so direct
    /// changes to the string are not seen.
    /// </summary>
    private T _cachedValue;

    private PropertyInfo _referencedProprety;
    private object _baseObject;

    public SerializedPropertyBase(object baseObject, Expression<Func<string>> expression)
    {
      _baseObject = baseObject;

      // The lambda body must be a member access to a property; otherwise one of these casts
      // throws.
      var expr = (MemberExpression)(((LambdaExpression)expression).Body);
      _referencedProprety = (PropertyInfo)expr.Member;
    }

    public T Get()
    {
      // A null result is never treated as cached, so every Get call deserializes again until a
      // non-null value appears.
      if (_cachedValue != null)
      {
        return _cachedValue;
      }

      var value = _referencedProprety.GetValue(_baseObject) as string;
      var result = Deserialize(value);
      _cachedValue = result;
      return _cachedValue;
    }

    public T GetOrDefault()
    {
      var value = Get();
      // The new instance is neither cached nor written back, so the underlying string stays
      // unchanged.
      if (value == null)
      {
        //デフォルトはnullでないようにしておく
        return new T();
      }
      return value;
    }

    protected abstract T Deserialize(string value);

    public void Set(T value)
    {
      // The cache is updated first, so a later Get returns this same instance. Passing null writes
      // null to the string.
      _cachedValue = value;
      if (value != null)
      {
        _referencedProprety.SetValue(_baseObject, Serialize(value));
      }
      else
      {
        _referencedProprety.SetValue(_baseObject, null);
      }
    }

    protected abstract string Serialize(T value);
  }

  public class SerializedProperty<T> : SerializedPropertyBase<T> where T : class, new()
  {
    public SerializedProperty(object baseObject, Expression<Func<string>> expression) : base(baseObject, expression)
    {
    }

    protected override T Deserialize(string value)
    {
      return SerializeUtility.Deserialize<T>(value);
    }

    protected override string Serialize(T value)
    {
      return SerializeUtility.Serialize<T>(value);
    }
  }

  public class SerializedObservableListProperty<T> : SerializedPropertyBase<ObservableCollection<T>> where T : class, new()
  {
    public SerializedObservableListProperty(object baseObject, Expression<Func<string>> expression) : base(baseObject, expression)
    {
    }

    protected override ObservableCollection<T> Deserialize(string value)
    {
      // A null or empty string, or a failed deserialization, gives an empty collection. Get on
      // this type therefore never returns null, and the result is cached.
      if (string.IsNullOrEmpty(value))
      {
        return new ObservableCollection<T>();
      }
      var result = SerializeUtility.DeserializeList<T>(value);
      if (result == null)
      {
        return new ObservableCollection<T>();
      }
      return result.ToObservableCollection();
    }

    protected override string Serialize(ObservableCollection<T> value)
    {
      return SerializeUtility.SerializeList<T>(value);
    }
  }

  public class SerializedListProperty<T> : SerializedPropertyBase<List<T>> where T : class, new()
  {
    public SerializedListProperty(object baseObject, Expression<Func<string>> expression) : base(baseObject, expression)
    {
    }

    protected override List<T> Deserialize(string value)
    {
      // Handles input the same way as the observable variant: an empty string or a null result
      // gives a new empty List.
      if (string.IsNullOrEmpty(value))
      {
        return new List<T>();
      }
      var result = SerializeUtility.DeserializeList<T>(value);
      if(result == null)
      {
        return new List<T>();
      }
      return result;
    }

    protected override string Serialize(List<T> value)
    {
      return SerializeUtility.SerializeList<T>(value);
    }
  }


}
