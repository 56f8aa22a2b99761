/*
 * Pools ItemEffect instances cloned from the prefab under this object, handing them out through
 * GetObject and tracking them until each returns itself through the Recycle callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemEffectPool : MonoBehaviour
{
    private const int FirstObjCount = 3;

    [SerializeField]
    private GameObject prefab;

    private Queue<ItemEffect> itemPool = new Queue<ItemEffect>();
    private List<ItemEffect> useList = new List<ItemEffect>();

    /// <summary>
    /// True while at least one handed-out effect has not yet been recycled.
    /// </summary>
    public bool IsPlaying => useList.Count > 0;

    private void Awake()
    {
        for (int i = 0; i < FirstObjCount; i++)
        {
            Create();
        }
    }

    public ItemEffect GetObject()
    {
        // An empty pool grows by one, so the Dequeue below has an item to take.
        if (itemPool.Count <= 0)
        {
            Create();
        }

        ItemEffect effect = itemPool.Dequeue();
        useList.Add(effect);

        return effect;
    }

    private void Create()
    {
        ItemEffect effect = Instantiate(prefab, transform, false).GetComponent<ItemEffect>();
        // Each effect keeps this callback for returning itself to the pool.
        effect.Initialize(Recycle);
        itemPool.Enqueue(effect);
    }

    private void Recycle(ItemEffect item)
    {
        useList.Remove(item);
        itemPool.Enqueue(item);
    }
}
