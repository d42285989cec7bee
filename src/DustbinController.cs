/*
 * An empty component whose only effect is forcing a CanvasGroup onto its object.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class DustbinController : MonoBehaviour {
}
