/*
 * Adds an Invoke overload that passes an argument, which the built-in Invoke cannot do. A
 * coroutine on the behaviour waits delay seconds when delay is positive, then calls the named
 * method with options through SendMessage.
 */
using System.Collections;
using UnityEngine;

namespace UnityEngine
{
    public static class ExtensionMethods
    {
        public static void Invoke(this MonoBehaviour behaviour, string method, object options, float delay)
        {
            behaviour.StartCoroutine(_invoke(behaviour, method, delay, options));
        }

        static IEnumerator _invoke(this MonoBehaviour behaviour, string method, float delay, object options)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            behaviour.SendMessage(method, options);
            yield return null;
        }
    }
}
