//bgeffect
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BgEffectManager : MonoBehaviour {
    [SerializeField]
    TweenPosition effecttweener;
    /// <summary>
    /// Not serialized: Init(BaseGameManager) finds the tweener's first child named "Cloud", and if
    /// none exists the offset step right after the search throws on the null.
    /// </summary>
    Transform bgcloud;
    [SerializeField]
    List<Transform> ranges;
    [SerializeField]
    CreateRange islandcount;
    [SerializeField]
    List<GameObject> islands;
    [SerializeField]
    CreateRange cloudcount;
    [SerializeField]
    List<SpriteRenderer> clouds;
    [SerializeField]
    GameObject fog;
    [SerializeField]
    List<ParticleSystem> fires;
    

    BaseGameManager manager;
    List<BgEffectGroup> groups = new List<BgEffectGroup>();
    List<EffectCloud> effectclouds = new List<EffectCloud>();
    /// <summary>
    /// Spans from ranges[0] to ranges[1] and is handed to every cloud in CloudCreate as the area it
    /// works in.
    /// </summary>
    Rect createrange;
    public Transform GetCacheTransform { get; private set; }

    public bool IsFog {
        get { return fog.activeSelf; }
        set { fog.SetActive(value); }
    }
    public bool IsDoorFire {
        // True when at least one fire object is active, so a single active fire is enough.
        get { return fires.Count(fire => fire.gameObject.activeSelf) > 0; }
        set { fires.ForEach(fire => fire.SetActive(value, false)); }
    }

    [System.Serializable]
    struct CreateRange
    {
        [SerializeField]
        [MyRange(1, 10)]
        int min;
        [MyRange(1, 10)]
        [SerializeField]
        int max;
        /// <summary>
        /// Unity's int Random.Range leaves out max, so min 2 and max 5 give 2, 3 or 4, and min
        /// equal to max always gives min.
        /// </summary>
        public int GetRandom()
        {
            return UnityEngine.Random.Range(min, max);
        }
    }

    /// <summary>
    /// The steps run in this order: find the cloud, offset it by scene, build the rectangle,
    /// collect the groups under the manager, turn the fires off, then fill islands and then clouds,
    /// waiting for each coroutine to end before the next starts.
    /// </summary>
    public IEnumerator Init(BaseGameManager instance)
    {
        manager = instance;
        GetCacheTransform = transform;

        for (int i = 0; i < effecttweener.cachedTransform.childCount; i++)
        {
            Transform cloud = effecttweener.cachedTransform.GetChild(i);
            if (cloud != null && cloud.name == "Cloud")
            {
                bgcloud = cloud;
                break;
            }
        }
        // The cloud rises by 0.02 units for each scene ID, so scene 10 puts it at y 0.2.
        bgcloud.localPosition = Vector3.up * SceneMerge.GetActiveSceneID() * 0.02f;
        // ranges[0] is the lower-left corner and ranges[1] the upper-right one.
        createrange = new Rect(ranges[0].localPosition, new Vector2(ranges[1].localPosition.x - ranges[0].localPosition.x, ranges[1].localPosition.y - ranges[0].localPosition.y));
        // Groups come from the manager's hierarchy here, while the parameterless Init takes them
        // from this object's own children.
        List<BgEffectGroup> temps = manager.transform.GetAllChildren<BgEffectGroup>(true);
        temps.ForEach(temp => groups.Add(temp));

        IsDoorFire = false;

        yield return StartCoroutine(IisLandCreate());
        yield return StartCoroutine(CloudCreate());
    }
    /// <summary>
    /// Lighter setup with no manager: the cloud is not offset and the fire state is left unchanged.
    /// </summary>
    public IEnumerator Init()
    {
        GetCacheTransform = transform;
        createrange = new Rect(ranges[0].localPosition, new Vector2(ranges[1].localPosition.x - ranges[0].localPosition.x, ranges[1].localPosition.y - ranges[0].localPosition.y));
        List<BgEffectGroup> temps = transform.GetAllChildren<BgEffectGroup>(true);
        temps.ForEach(temp => groups.Add(temp));

        yield return StartCoroutine(IisLandCreate());
        yield return StartCoroutine(CloudCreate());
    }
    /// <summary>
    /// For every group it places a random number of randomly chosen island prefabs, sets each one
    /// bobbing down and back, and waits one frame per group.
    /// </summary>
    IEnumerator IisLandCreate()
    {
        for (int i = 0; i < groups.Count; i++)
        {
            int index = 0;
            int sortingorder = -28;
            int createcount = islandcount.GetRandom();
            for (int j = 0; j < createcount; j++)
            {
                index = UnityEngine.Random.Range(0, islands.Count);
                TweenPosition newisland = islands[index].PrefabMake().GetComponent<TweenPosition>();
                SpriteRenderer spriterender = newisland.GetComponent<SpriteRenderer>();
                Transform newtrans = newisland.cachedTransform;
                newtrans.parent = groups[i].CacheTransform;
                // Each position is inset by half the sprite size so the whole sprite stays in
                // range; with x from -5 to 5 and a sprite 2 wide, x falls between -4 and 4.
                Vector3 halfsize = spriterender.sprite.bounds.size / 2f;
                Vector3 pos = newtrans.localPosition;
                pos.x = UnityEngine.Random.Range(ranges[0].localPosition.x + halfsize.x, ranges[1].localPosition.x - halfsize.x);
                pos.y = UnityEngine.Random.Range(ranges[0].localPosition.y + halfsize.y, ranges[1].localPosition.y - halfsize.y);
                newtrans.localPosition = pos;
                newisland.from.x = newtrans.localPosition.x;
                newisland.from.y = newtrans.localPosition.y;
                newisland.to.x = newtrans.localPosition.x;
                // The island sinks 0.1 to 0.3 units and returns, because the tween uses PingPong
                // and a random period of 5 to 10 seconds.
                newisland.to.y = newtrans.localPosition.y - UnityEngine.Random.Range(0.1f, 0.3f);
                newisland.duration = UnityEngine.Random.Range(5f, 10f);
                newisland.style = UITweener.Style.PingPong;
                // Islands take even orders from -28 and clouds odd orders from -29, so the two
                // interleave; both counts restart at each group.
                spriterender.sortingOrder = sortingorder;
                sortingorder += 2;
                newisland.Play();
            }

            yield return null;
        }
        yield return null;
    }
    /// <summary>
    /// Unlike the island pass, this one waits a frame after each cloud rather than after each
    /// group.
    /// </summary>
    IEnumerator CloudCreate()
    {
        for (int i = 0; i < groups.Count; i++)
        {
            int index = 0;
            int sortingorder = -29;
            int createcount = cloudcount.GetRandom();
            for (int j = 0; j < createcount; j++)
            {
                index = UnityEngine.Random.Range(0, clouds.Count);
                EffectCloud newcloud = UnityEngine.Object.Instantiate(clouds[index].gameObject).GetComponent<EffectCloud>();
                newcloud.Init(groups[i].CacheTransform, createrange, CloudTweenFinish);
                newcloud.GetRenderer.sortingOrder = sortingorder;
                sortingorder += 2;
                effectclouds.Add(newcloud);
                yield return null;
            }
        }
    }
    /// <summary>
    /// Called when a cloud's tween ends; gives it a new random sprite from the list.
    /// </summary>
    void CloudTweenFinish(EffectCloud effectcloud)
    {
        int index = UnityEngine.Random.Range(0, clouds.Count);
        // The pick is uniform over the whole list, so the cloud may get its current sprite back.
        effectcloud.SetSprite = clouds[index].sprite;
    }
}
