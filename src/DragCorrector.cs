/*
 * Scales the EventSystem drag threshold with screen density: 6 pixels at 210 dpi and 12 at 420,
 * using integer division, so it becomes 0 when Screen.dpi reports 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class DragCorrector : MonoBehaviour
{
    public int baseTH = 6;
    public int basePPI = 210;

    public int dragTH;

    void Start()
    {
        dragTH = baseTH * (int)Screen.dpi / basePPI;

        GetComponent<EventSystem>().pixelDragThreshold = dragTH;
    }

}
