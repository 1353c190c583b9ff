// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, the base of scripts: coroutines and delayed calls.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        /// <summary>
        /// Only methods with no parameters are looked up, and if no method is found this returns
        /// null without logging anything; Unity also accepts a method that takes one argument.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var method = Lifecycle.FindMethod(this.GetType(), methodName, 0);
            return method == null ? null : this.StartCoroutine(method.Invoke(this, null) as IEnumerator);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Coroutines.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            Coroutines.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Coroutines.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Coroutines.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
