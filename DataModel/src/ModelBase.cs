/*
 * Base for the data models: it keeps the PropertyChanged subscribers in one delegate field updated
 * without locks, and raises change events through WinrtDispatcherHelper.RunInMainThread, by name
 * or by a property lambda.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using CylaLor;

namespace DataModel
{
    /// <summary>
    /// 模型基类
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: read the current delegate and build a combined one;
                // CompareExchange swaps it in only if the field still holds what was read, and if
                // another thread changed it first, the loop retries with the newer value so no
                // subscriber is lost.
                PropertyChangedEventHandler original = null;
                var combination = _propertyChanged;
                do
                {
                    original = combination;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    combination = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newValue, original);
                }
                while (combination != original);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that is not
                // subscribed leaves the list unchanged.
                PropertyChangedEventHandler original = null;
                var combination = _propertyChanged;
                do
                {
                    original = combination;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    combination = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newValue, original);
                }
                while (combination != original);
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is queued to the dispatcher.
            if (_propertyChanged != null)
            {
                // The event is raised inside the handler passed to RunInMainThread, so subscribers
                // are called from there and not directly on this call. The subscribers are read
                // again when the handler runs; the last may have left by then.
                WinrtDispatcherHelper.RunInMainThread(() =>
                {
                    var handler = _propertyChanged;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs(propertyName));
                });
            }
        }

        protected void NotifyPropertyChanged<T>(Expression<Func<T>> selectorExpression)
        {
            if (selectorExpression == null) throw new ArgumentNullException("selectorExpression");
            // Only a plain member access such as () => Title passes, and its member name, "Title",
            // becomes the event's property name; a method call or other expression throws.
            var body = selectorExpression.Body as MemberExpression;
            if (body == null) throw new ArgumentException("The body must be a member expression");
            NotifyPropertyChanged(body.Member.Name);
        }
    }
}
