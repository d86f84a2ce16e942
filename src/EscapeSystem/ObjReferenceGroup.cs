/*
 * Collects every IReference in its children, including inactive ones, and hands each the manager
 * at Init. Later lookups are served from that snapshot.
 */
using EscapeSystem.ObjReferenceInterface;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// ステージにある共通オブジェクト（IReference）を非アクティブも含めて初期化する
    /// </summary>
    public class ObjReferenceGroup : MonoBehaviour
    {
        private List<IReference> references = new List<IReference>();

        public void Init(BaseGameManager manager)
        {
            references = GetComponentsInChildren<IReference>(true).ToList();
            references.ForEach(reference => reference.Init(manager));
        }

        public T GetReference<T>() where T : IReference
        {
            // Returns the first collected reference of type T, or the default when none match.
            return references.OfType<T>().FirstOrDefault();
        }
    }
}
