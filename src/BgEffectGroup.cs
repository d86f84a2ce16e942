/*
 * Component whose Init coroutine just waits one frame and then ends.
 */
using System.Collections;

public class BgEffectGroup : GameExtention.BaseObject {
    public IEnumerator Init() {
        yield return null;
    }
}
