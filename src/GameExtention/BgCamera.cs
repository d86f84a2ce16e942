using UnityEngine;

namespace GameExtention
{
    /// <summary>
    /// 背景カメラ
    /// </summary>
    public class BgCamera : MonoBehaviour
    {
        /// <summary>
        /// 画像エフェクトが掛かっているか
        /// </summary>
        public bool IsImageEffect { get; private set; }

        /// <summary>
        /// 画像エフェクトを切り替える
        /// </summary>
        public void ImageEffectSwitch()
        {
            IsImageEffect = !IsImageEffect;
        }
    }
}
