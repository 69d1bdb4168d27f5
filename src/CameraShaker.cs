/*
 * Forwards shake and impact requests to the CameraMaster singleton instance.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{

    public int Shake
    {
        set
        {
            CameraMaster.Instance.Shake = value;
        }
    }

    public void Impact()
    {
        CameraMaster.Instance.Impact();
    }
}
