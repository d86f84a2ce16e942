using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// プールから出すアニメーション。AnimationFinishで非アクティブになりプールへ戻る
    /// </summary>
    public class AnimationPool : MonoBehaviour
    {
        /// <summary>
        /// Initで再生するステート名
        /// </summary>
        [SerializeField]
        string startstate = string.Empty;

        /// <summary>
        /// parentの子にして原点に置き、再生する
        /// </summary>
        public void Init(Transform parent)
        {
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;

            // Without a start state the Animator's own default state plays.
            Animator anima = GetComponent<Animator>();
            if (anima != null && !string.IsNullOrEmpty(startstate))
            {
                anima.Play(startstate);
            }
        }

        /// <summary>
        /// 終わらせてプールへ戻す（クリップのイベントからも呼ばれる）
        /// </summary>
        public void AnimationFinish()
        {
            gameObject.SetActive(false);
        }
    }
}
