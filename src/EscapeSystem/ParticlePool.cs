/*
 * Plays every particle system under a pooled object from a target's position, then watches them in
 * Update. Once all have stopped it deactivates the object, which frees it for ObjectPool.
 */
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// プールから出すパーティクル。全部止まったら自分を非アクティブにしてプールへ戻る
    /// </summary>
    public class ParticlePool : MonoBehaviour
    {
        ParticleSystem[] particles = new ParticleSystem[0];
        bool isplaying = false;

        /// <summary>
        /// targetの位置に移って再生する
        /// </summary>
        public void Init(Transform target)
        {
            transform.position = target.position;

            particles = GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem particle in particles)
            {
                // Play(false) starts only that system, and the children are covered because the
                // array already holds them.
                particle.Play(false);
            }
            isplaying = true;
        }

        void Update()
        {
            if (!isplaying)
            {
                return;
            }

            foreach (ParticleSystem particle in particles)
            {
                // One running system keeps the object alive, so a looping system never lets it
                // return. An empty array deactivates the object on the next Update.
                if (!particle.isStopped)
                {
                    return;
                }
            }

            isplaying = false;
            gameObject.SetActive(false);
        }
    }
}
