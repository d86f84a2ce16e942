/*
 * Objects that ObjReferenceGroup initialises with the game manager at stage start.
 */
namespace EscapeSystem.ObjReferenceInterface
{
    /// <summary>
    /// ステージ開始時にマネージャーを受け取ってイベントを登録するオブジェクト
    /// </summary>
    public interface IReference
    {
        void Init(BaseGameManager manager);
    }
}
