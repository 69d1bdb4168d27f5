/*
 * On Awake, moves each listed transform under its given parent, or under this object when the
 * parent is left empty, keeping its world position, rotation and scale. Entries without a target
 * are skipped. Entries are handled in array order, so a later entry can use a parent that an
 * earlier entry just moved.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Reparent : MonoBehaviour
{
    [System.Serializable]
    public class ReparentObject
    {
        public Transform targetObject;
        [InfoBox("Leave target parent blank to reparent to this object", InfoMessageType.Info)]
        public Transform targetParent;
    }

    public ReparentObject[] reparentList;

    void Awake()
    {
        int Count = reparentList.Length;
        for (int i = 0; i < Count; i++)
        {
            if (reparentList[i].targetObject != null)
            {
                if (reparentList[i].targetParent == null)
                {
                    reparentList[i].targetObject.SetParent(transform, true);
                }
                else
                {
                    reparentList[i].targetObject.SetParent(reparentList[i].targetParent, true);
                }
            }
        }
    }
}
