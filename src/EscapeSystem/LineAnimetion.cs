/*
 * Reveals child objects one by one. Init hides them all, and Play shows each in sibling order with
 * a wait after it, returning a Coroutine that callers can yield on.
 */
using System.Collections;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// 子の線を順番に表示していく
    /// </summary>
    public class LineAnimetion : MonoBehaviour
    {
        /// <summary>
        /// 線を一本出すごとの間隔（秒）
        /// </summary>
        [SerializeField]
        float interval = 0.2f;

        /// <summary>
        /// 線を全部隠す
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 線を順に出す。終わるまでyieldできる
        /// </summary>
        public Coroutine Play()
        {
            return StartCoroutine(IPlay());
        }

        IEnumerator IPlay()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
                // The wait also follows the last line, so 5 lines at 0.2 seconds take 1 second
                // before the coroutine ends.
                yield return new WaitForSeconds(interval);
            }
        }
    }
}
