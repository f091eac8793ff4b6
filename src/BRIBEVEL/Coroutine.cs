/*
 * Runs a wrapped iterator as a Unity coroutine and captures a typed result. The first yielded
 * object of type T ends the routine and becomes Value. An exception thrown by the iterator, or a
 * call to Cancel, is stored instead and rethrown from Value. Each way of ending goes through
 * Finish, which disposes the iterator, calls the Finished handlers and drops the owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIBEVEL
{
    public static class CoroutineExtensions
    {
        public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour obj, IEnumerator wrapped)
        {
            return new Coroutine<T>(obj, wrapped);
        }
    }

    public class Coroutine<T>
    {
        private Coroutine _internalCoroutine;

        public static explicit operator Coroutine(Coroutine<T> val)
        {
            return val.InternalCoroutine;
        }

        public Coroutine(MonoBehaviour owner, IEnumerator wrapped)
        {
            _owner = owner;
            _wrapped = wrapped;
            _wrapper = WrapperCoroutine();
            // Unity runs the routine up to its first yield inside StartCoroutine, so it may
            // already have finished when the constructor returns.
            _internalCoroutine = _owner.StartCoroutine(_wrapper);
        }

        public event Action Finished;

        public T Value
        {
            get
            {
                // A stored exception, including a cancellation, takes priority over any value.
                if (_exception != null)
                {
                    throw _exception;
                }

                if (!_hasValue)
                {
                    throw new InvalidOperationException();
                }

                return _value;
            }
        }
        public bool HasValue
        {
            get => _hasValue;
        }

        public Coroutine InternalCoroutine => _internalCoroutine;

        public static explicit operator T(Coroutine<T> c)
        {
            return c.Value;
        }

        public bool IsCancelled => _exception is OperationCanceledException;
        public void Cancel()
        {
            // Once the routine has finished, failed or been cancelled, a later Cancel does nothing.
            if (_exception != null || _owner == null)
            {
                return;
            }

            _owner.StopCoroutine(_wrapper);
            _exception = new OperationCanceledException();
            Finish();
        }

        IEnumerator WrapperCoroutine()
        {
            while (true)
            {
                object current;

                try
                {
                    if (!_wrapped.MoveNext())
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    _exception = e;
                    break;
                }

                current = _wrapped.Current;
                // Yielded objects of other types are passed on to Unity as yield instructions.
                if (current != null && current is T)
                {
                    _value = (T)current;
                    _hasValue = true;
                    break;
                }

                yield return _wrapped.Current;
            }

            Finish();
        }

        void Finish()
        {
            ((IDisposable)_wrapped).Dispose();
            if (Finished != null)
            {
                Finished();
            }
            // A null owner marks the routine as ended for Cancel, and clearing Finished releases
            // the handlers.
            _owner = null;
            Finished = null;
        }

        bool _hasValue;
        T _value;
        Exception _exception;
        MonoBehaviour _owner;
        IEnumerator _wrapper;
        IEnumerator _wrapped;
    }
}
