/*
 * Runs delayed callbacks from static code by starting coroutines on a hidden MonoBehaviour that is
 * created on demand. Both Wait overloads return the Coroutine, and a null callback is skipped.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// 後で呼ぶだけの処理。コルーチンは隠れたランナーで回す（無ければ作る、消えていたら作り直す）
    /// </summary>
    public static class CoroutineCommon
    {
        class CoroutineRunner : MonoBehaviour
        {
        }

        static CoroutineRunner runner = null;

        static CoroutineRunner Runner
        {
            get
            {
                // Unity's null check is also true for a destroyed runner, so a runner lost with
                // its scene is replaced. Coroutines that were running on the old runner do not
                // resume.
                if (runner == null)
                {
                    runner = new GameObject("CoroutineCommon").AddComponent<CoroutineRunner>();
                }
                return runner;
            }
        }

        /// <summary>
        /// 1フレーム後に呼ぶ
        /// </summary>
        public static Coroutine Wait(Action action)
        {
            return Runner.StartCoroutine(IWait(action));
        }

        /// <summary>
        /// seconds秒後に呼ぶ
        /// </summary>
        public static Coroutine Wait(float seconds, Action action)
        {
            return Runner.StartCoroutine(IWait(seconds, action));
        }

        static IEnumerator IWait(Action action)
        {
            yield return null;
            if (action != null)
            {
                action();
            }
        }

        static IEnumerator IWait(float seconds, Action action)
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 holds the callback back.
            yield return new WaitForSeconds(seconds);
            if (action != null)
            {
                action();
            }
        }
    }
}
