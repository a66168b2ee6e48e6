// Stand-in for UnityEngine (not Unity's code): MonoBehaviour - coroutines, Invoke, print.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            return Scheduler.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = null;
            foreach (MethodInfo m in Lifecycle.FindMethods(GetType(), methodName))
            {
                if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && (m.GetParameters().Length == 0 || value != null))
                {
                    method = m;
                }
            }
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            var routine = (IEnumerator)method.Invoke(this, args);
            return routine == null ? null : Scheduler.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scheduler.StopCoroutines(this, c => ReferenceEquals(c._routine, routine));
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.StopCoroutines(this, c => ReferenceEquals(c, routine));
        }

        public void StopCoroutine(string methodName)
        {
            Scheduler.StopCoroutines(this, c => c._methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            Scheduler.AddInvoke(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Only zero or negative rates are rejected here, with an ArgumentException; Unity also
            // rejects rates up to 0.00001 and throws a UnityException instead.
            if (repeatRate <= 0f)
            {
                throw new ArgumentException("Invoke repeat rate has to be larger than 0.00001F", nameof(repeatRate));
            }
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvokes(this, methodName);
        }

        public bool IsInvoking()
        {
            return Scheduler.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
