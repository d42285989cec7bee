/*
 * Moves its object along x at speed units per second; once x falls below -1500 it jumps back to
 * 1500, so with the default negative speed it drifts left in a loop.
 */
using UnityEngine;

public class CloundController : MonoBehaviour {

    [SerializeField]
    protected float speed = -1;

    protected Transform cachedTransform;
    protected Vector3 pos;
    private const float cTurnX = -1500.0f;

    // Use this for initialization
    void Start () {
        cachedTransform = transform;
        pos = transform.localPosition;
    }

    // Update is called once per frame
    void Update () {
        pos.x += speed * Time.deltaTime;
        transform.localPosition = pos;
        if(pos.x < cTurnX)
        {
            pos.x = 1500.0f;
        }
    }
}
