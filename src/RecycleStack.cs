/*
 * Pools GameObjects made from a prefab, deactivating returned ones on a stack and tracking
 * handed-out ones in a list so Empty can destroy both.
 */
using System.Collections.Generic;
using UnityEngine;
public class RecycleStack
{
    private Stack<GameObject> Pool = new Stack<GameObject>();
    private List<GameObject> Used = new List<GameObject>();

    public void Recycle(GameObject gameObj)
    {
        gameObj.SetActive(false);
        this.Pool.Push(gameObj);
        if (this.Used.Contains(gameObj))
            this.Used.Remove(gameObj);
    }

    public GameObject RetrieveOrCreate(GameObject prefab, bool setActive = true)
    {
        GameObject value = this.Pool.Count > 0 ? this.Pool.Pop() : Object.Instantiate(prefab);
        // A pooled object destroyed elsewhere compares equal to null, so the method tries again
        // until it pops a live object or makes a new one.
        if (value == null)
            value = this.RetrieveOrCreate(prefab, setActive);
        // With setActive false, the object keeps its current active state: inactive if it came
        // from the pool, or as the prefab was if newly made.
        if (setActive) value.SetActive(true);
        this.Used.Add(value);

        return value;
    }

    /// <summary>
    /// Destroys every pooled and every handed-out object, leaving both collections empty.
    /// </summary>
    public void Empty()
    {
        while (this.Pool.Count > 0)
        {
            Object.Destroy(this.Pool.Pop());
        }
        for (int i = 0; i < this.Used.Count; i++)
        {
            Object.Destroy(this.Used[i]);
        }
        this.Used.Clear();
    }

    public void Clear()
    {
        this.Empty();
        this.Pool.Clear();
    }
}
