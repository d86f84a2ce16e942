/*
 * Switches the Camera component on the same object on or off; the property has no getter.
 */
using UnityEngine;

namespace GameExtention
{
    /// <summary>
    /// アップ画面のカメラ
    /// </summary>
    public class UpCamera : MonoBehaviour
    {
        public bool IsActive
        {
            set { GetComponent<Camera>().enabled = value; }
        }
    }
}
