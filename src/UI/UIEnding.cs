using UnityEngine;

namespace UI
{
    /// <summary>
    /// エンディング画面
    /// </summary>
    public class UIEnding : MonoBehaviour
    {
    }
}
