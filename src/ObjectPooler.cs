/*
 * Keeps a list of copies of one prefab and hands out any copy that is inactive. Callers reuse an
 * object by activating it and give it back by deactivating it. Awake prewarms pooledAmount copies,
 * placed under an optional child container named after the prefab. GetPooledObject scans the list
 * in order; when every copy is in use, it either instantiates one more (if willGrow is set) or
 * returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public GameObject pooledObject;

    public int pooledAmount = 5;
    public bool willGrow = true;

    public bool createContainer = true;
    GameObject container;

    List<GameObject> pooledObjects;

    private void Awake()
    {
        if (createContainer)
        {
            container = new GameObject(pooledObject.name + "Pool");
            container.transform.parent = transform;
        }

        pooledObjects = new List<GameObject>();
        // Prewarmed instances count as free only while inactive, so each starts inactive even when
        // the prefab is saved active.
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject newObject = Instantiate(pooledObject);
            newObject.SetActive(false);
            if (createContainer)
            {
                newObject.transform.SetParent(container.transform, false);
            }
            else
            {
                newObject.transform.SetParent(transform, false);
            }
            pooledObjects.Add(newObject);
        }
    }

    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // Uses activeInHierarchy, so a copy also counts as free while a parent such as the
            // container is inactive. The copy is not activated here, so a caller that leaves it
            // inactive gets the same copy again on the next call.
            if (!pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }

        if (willGrow)
        {
            // A grown copy keeps the prefab's saved active state and is not deactivated, unlike
            // the prewarmed ones.
            GameObject newObject = Instantiate(pooledObject);
            pooledObjects.Add(newObject);
            if (createContainer)
            {
                // SetParent with false keeps the prefab's local transform values under the new
                // parent.
                newObject.transform.SetParent(container.transform, false);
            }
            else
            {
                newObject.transform.SetParent(transform, false);
            }
            return newObject;
        }

        return null;
    }
}
