using UnityEngine;

namespace UI
{
    /// <summary>
    /// オープニング画面
    /// </summary>
    public class UIOpening : MonoBehaviour
    {
    }
}
