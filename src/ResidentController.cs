/*
 * Bobs a UI figure up and down forever by sampling an animation curve, offset from the position it
 * held when enabled. Enabling records that base position, picks a random sprite and starts the
 * loop coroutine; disabling stops it. SetRandomPos sets the base only from the next enable on, and
 * SetKonomiSprite sticks only if called after enabling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ResidentController : MonoBehaviour
{
    protected Transform cachedTransform;
    public Transform CachedTransform { get { return cachedTransform; } }

    [SerializeField] protected Image image;
    [SerializeField] protected AnimationCurve yAnimationCurve = AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
    [SerializeField] protected float range = 1.0f;
    [SerializeField] protected float duration = 1.0f;
    protected Vector3 startPos = default;
    protected Coroutine coroutine = null;
    protected float counter = 0;

    private void Awake()
    {
        cachedTransform = transform;
    }

    private void updatePostion(float t) {
        var yOffset = yAnimationCurve.Evaluate(t);
        var pos = startPos;
        // Curve output is scaled by range, e.g. 0.5 with range 1 lifts y by 0.5.
        pos.y += yOffset * range;
        cachedTransform.localPosition = pos;
    }

    private IEnumerator loopCoroutine() {
        // The random delay staggers figures so they do not move in unison.
        var startWait = Random.RandomRange(0, duration);
        yield return new WaitForSeconds(startWait);
        var t = 0.0f;
        for (; ; ) {
            counter += Time.deltaTime;
            t = counter / duration;
            updatePostion(t);
            if (t >= 1.0f) {
                // Subtracting keeps leftover time, e.g. counter 1.02 with duration 1 resumes at
                // 0.02.
                counter -= duration;
            }
            yield return null;
        }
    }

    public void SetRandomPos() {
        var x = Random.RandomRange(-700f, 700f);
        var y = Random.RandomRange(-300f, -140f);
        cachedTransform.localPosition = new Vector3(x, y, 0);
    }

    public void SetKonomiSprite() {
        image.sprite = GameVariables.Instance.GetPeopleKonomiSprite();
    }

    private void OnEnable() {
        startPos = cachedTransform.localPosition;
        image.sprite = GameVariables.Instance.GetRandomPeopleSprite();
        Debug.Assert(coroutine == null);
        coroutine = StartCoroutine("loopCoroutine");
    }
    private void OnDisable() {
        StopCoroutine(coroutine);
        coroutine = null;
    }
}
