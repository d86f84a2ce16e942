/*
 * Reuses GameObjects per prefab. An instance counts as free when it is inactive, so components
 * that deactivate themselves return to the pool without calling it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// プレハブごとのインスタンス置き場。非アクティブのものが空き
    /// </summary>
    public static class ObjectPool
    {
        static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

        /// <summary>
        /// 空いているインスタンスを、無ければ新しく作って、アクティブにして返す
        /// </summary>
        public static GameObject GetGameObject(GameObject prefab)
        {
            List<GameObject> pool;
            if (!pools.TryGetValue(prefab, out pool))
            {
                pool = new List<GameObject>();
                pools.Add(prefab, pool);
            }

            // Instances destroyed with their scene are dropped.
            pool.RemoveAll(obj => obj == null);

            // The first inactive instance is reused as it is. When every instance is active, a new
            // unparented copy is added, so each pool only grows.
            GameObject instance = pool.Find(obj => !obj.activeSelf);
            if (instance == null)
            {
                instance = Object.Instantiate(prefab);
                pool.Add(instance);
            }

            instance.SetActive(true);
            return instance;
        }
    }
}
