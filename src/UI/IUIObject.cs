/*
 * UI parts that need the game manager, which they receive through Init.
 */
namespace UI
{
    /// <summary>
    /// UIManagerが初期化するUI
    /// </summary>
    public interface IUIObject
    {
        void Init(BaseGameManager manager);
    }
}
