/*
 * Empty MonoBehaviour; attaching it adds no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class InGameControls : MonoBehaviour
{
}
