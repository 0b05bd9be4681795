/*
 * Provides property change notification whose args always carry the new value. Once BindProperties
 * has run, it also re-raises changes of child objects and list items as path-named changes on the
 * owner. BindChild keeps one unsubscribe action per property in _childBindings and replaces it
 * whenever RaisePropertyChanged reports a new value, so forwarding follows reassignment. A shared
 * visited set stops recursion over cycles during binding. The ObjectPath carried by forwarded args
 * stops a change from being re-raised by an object it already passed through.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace PhoneGapSharpCore
{
    /// <summary>
    /// 変更通知を行うオブジェクトの基底クラス。
    /// 変更通知は常に値付き(ValuedPropertyChangedEventArgs)で、
    /// BindProperties 後は子オブジェクト・コレクションの変更も "Child.Name" "Items[3].Name" のパスで通知する。
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class StructuralObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// バインドしている子オブジェクトの購読解除(プロパティ名ごと)。ページからの呼び出しとディスパッチャーの処理が別スレッドで同時にバインドすることがある
        /// </summary>
        private ConcurrentDictionary<string, Action> _childBindings;

        protected bool HasPropertyChangedEvent()
        {
            return PropertyChanged != null;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers this returns before reading the value, so no child rebinding
            // happens either.
            if (HasPropertyChangedEvent() == false)
            {
                return;
            }
            var property = GetProperty(propertyName);
            // The value is read by reflection; an unknown name or an indexer name sends a null
            // value.
            RaisePropertyChanged(propertyName, property == null ? null : property.GetValue(this));
        }

        protected void RaisePropertyChanged(string propertyName, object value)
        {
            if (_childBindings != null && GetProperty(propertyName) != null)
            {
                // This runs only after BindProperties and only for real properties. The child
                // behind the new value is rebound, with a fresh visited set that holds just this
                // object.
                BindChild(propertyName, value, new HashSet<object> { this });
            }
            OnPropertyChanged(new ValuedPropertyChangedEventArgs(propertyName, value));
        }

        private void OnPropertyChanged(ValuedPropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private PropertyInfo GetProperty(string propertyName)
        {
            return GetType().GetProperties().FirstOrDefault(p => p.Name == propertyName && p.GetIndexParameters().Length == 0);
        }

        /// <summary>
        /// 子オブジェクト・コレクションの変更を、このオブジェクトの変更として通知するようにする
        /// </summary>
        /// <param name="objects">バインド済みのオブジェクト(循環参照の防止)</param>
        public void BindProperties(HashSet<object> objects)
        {
            // Added first so that a property pointing back to this object is not bound again.
            objects.Add(this);
            if (_childBindings == null)
            {
                _childBindings = new ConcurrentDictionary<string, Action>();
            }
            // Only readable, non-indexed properties declared as a StructuralObjectBase or an
            // INotifyCollectionChanged are bound; other properties keep plain notification.
            foreach (var property in GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsBindableType(p.PropertyType)))
            {
                BindChild(property.Name, property.GetValue(this), objects);
            }
        }

        private static bool IsBindableType(Type type)
        {
            return typeof(StructuralObjectBase).IsAssignableFrom(type) || typeof(INotifyCollectionChanged).IsAssignableFrom(type);
        }

        private void BindChild(string propertyName, object value, HashSet<object> objects)
        {
            Action unbind;
            // Any earlier subscription under this name is removed first, so a null or already
            // visited value simply ends forwarding for the property.
            if (_childBindings.TryRemove(propertyName, out unbind))
            {
                unbind();
            }
            if (value == null || objects.Contains(value))
            {
                return;
            }

            var child = value as StructuralObjectBase;
            if (child != null)
            {
                child.BindProperties(objects);
                // Example: a child in property Owner raising "Name" makes this object raise
                // "Owner.Name" with the same value.
                PropertyChangedEventHandler handler = (s, e) => RaiseChildChanged(propertyName + "." + e.PropertyName, e);
                child.PropertyChanged += handler;
                _childBindings[propertyName] = () => child.PropertyChanged -= handler;
                return;
            }

            var collection = value as INotifyCollectionChanged;
            var list = value as IList;
            // A collection is bound only if it is also an IList, since item indexes come from
            // IndexOf.
            if (collection == null || list == null)
            {
                return;
            }
            var items = new List<StructuralObjectBase>();
            PropertyChangedEventHandler itemHandler = (s, e) =>
                RaiseChildChanged(string.Format("{0}[{1}].{2}", propertyName, list.IndexOf(s), e.PropertyName), e);
            Action bindItems = () =>
            {
                // Unsubscribes the previous item snapshot and subscribes every current
                // StructuralObjectBase item, binding its children unless it was already visited.
                items.ForEach(p => p.PropertyChanged -= itemHandler);
                items = list.OfType<StructuralObjectBase>().ToList();
                foreach (var item in items)
                {
                    if (!objects.Contains(item))
                    {
                        item.BindProperties(objects);
                    }
                    item.PropertyChanged += itemHandler;
                }
            };
            NotifyCollectionChangedEventHandler collectionHandler = (s, e) =>
            {
                bindItems();
                // Any add, remove or reset rebinds all items and raises the property itself, with
                // the list as its value.
                OnPropertyChanged(new ValuedPropertyChangedEventArgs(propertyName, list));
            };
            bindItems();
            collection.CollectionChanged += collectionHandler;
            _childBindings[propertyName] = () =>
            {
                collection.CollectionChanged -= collectionHandler;
                items.ForEach(p => p.PropertyChanged -= itemHandler);
            };
        }

        private void RaiseChildChanged(string path, PropertyChangedEventArgs e)
        {
            var valued = e as ValuedPropertyChangedEventArgs;
            // Plain PropertyChangedEventArgs are not forwarded, nor is a change that has already
            // passed through this object.
            if (valued == null || valued.ObjectPath.Contains(this))
            {
                return;
            }
            var args = new ValuedPropertyChangedEventArgs(path, valued.Value);
            args.ObjectPath.UnionWith(valued.ObjectPath);
            args.ObjectPath.Add(this);
            OnPropertyChanged(args);
        }
    }
}
