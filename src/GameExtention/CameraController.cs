/*
 * Finds the background camera and the close-up camera among its descendants in Init, and switches
 * both off while a menu is open.
 */
using UnityEngine;

namespace GameExtention
{
    /// <summary>
    /// 背景カメラとアップカメラ
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public BgCamera GetBgCamera { get; private set; }

        public UpCamera GetUpCamera { get; private set; }

        /// <summary>
        /// Must run before MenuActive; each property takes the first match on this object or its
        /// descendants, inactive ones included.
        /// </summary>
        public void Init()
        {
            GetBgCamera = GetComponentInChildren<BgCamera>(true);
            GetUpCamera = GetComponentInChildren<UpCamera>(true);
        }

        /// <summary>
        /// メニューを開いている間はステージのカメラを止める
        /// </summary>
        public void MenuActive(bool isactive)
        {
            GetBgCamera.GetComponent<Camera>().enabled = !isactive;
            GetUpCamera.GetComponent<Camera>().enabled = !isactive;
        }
    }
}
