/*
 * Plays a timed confetti burst from a fixed pool of particle systems. Awake instantiates 32
 * inactive copies of the prefab, and Emit requests the emit state, which Update applies on the
 * next frame. While emitting, a pooled system is activated every emitInterval seconds at one of
 * five base positions plus random jitter, until duration runs out. In both states, finished
 * systems are deactivated, which returns them to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELDETEC;

public class ConfettiManager : SingletonMonoBehaviour<ConfettiManager>
{
    [SerializeField]
    protected float range = 200.0f;

    [SerializeField]
    protected float duration = 3f;

    [SerializeField]
    protected float emitInterval = 0.2f;


    /// <summary>
    /// Pool size; once this many systems are active, birth returns null and that emission is
    /// skipped.
    /// </summary>
    protected int cMaxConfetti = 32;
    /// <summary>
    /// Cycled in order by emitCounter, so the first system appears at the center and the next four
    /// at the offset points.
    /// </summary>
    protected Vector3[] emitPoses = new Vector3[] { new Vector3(0, 0, -1), new Vector3(-600, 1000, -1), new Vector3(600, -1000, -1), new Vector3(-600, -1000, -1), new Vector3(600, 1000, -1) };

    [SerializeField]
    protected GameObject confettiPrefab;

    protected float timer = 0;

    protected List<ParticleSystem> pooledConfetti;
    protected List<ParticleSystem> emittedConfetti;

    protected int emitCounter = 0;
    protected float emitTimer = 0;
    protected float nextEmitTime = 0;

    protected enum EState
    {
        idle,
        emit
    }

    protected EState currState;
    protected EState nextState;

    protected int stateCounter = 0;
    protected float stateTimer = 0;

    protected override void Awake()
    {
        base.Awake();

        pooledConfetti = new List<ParticleSystem>();
        emittedConfetti = new List<ParticleSystem>();
        for (int i = 0; i < cMaxConfetti; i++)
        {
            var g = GameObject.Instantiate(confettiPrefab);
            g.transform.SetParent(this.transform);
            g.SetActive(false);
            pooledConfetti.Add(g.GetComponent<ParticleSystem>());
        }

        stateCounter = 0;
        stateTimer = 0;
        currState = EState.idle;
        nextState = EState.idle;
    }

    protected void Update()
    {
        stateCounter++;
        stateTimer += Time.deltaTime;
        // A requested state takes effect here, one frame late, with counter and timer zeroed so
        // the new state's first update sees stateCounter 0.
        if (currState != nextState)
        {
            currState = nextState;
            stateCounter = 0;
            stateTimer = 0;
        }

        switch (currState)
        {
            case EState.idle:
                updateIdle();
                break;

            case EState.emit:
                updateEmit();
                break;

        }
    }

    private void changeState(EState next_state)
    {
        nextState = next_state;
    }

    private void updateIdle()
    {
        observeEmitterLife();
    }

    private void updateEmit()
    {
        // First emit frame: restarts the countdown and the emission schedule.
        if (stateCounter == 0)
        {
            timer = duration;
            emitCounter = 0;
            emitTimer = 0;
            nextEmitTime = 0;
        }

        emitTimer += Time.deltaTime;

        // nextEmitTime begins at 0, so the first system fires on the first frame; with a 0.2
        // interval and a 3-second duration about 15 fire, at most one per frame.
        if(emitTimer>nextEmitTime)
        {
            nextEmitTime += emitInterval;

            var ep = emitPoses[emitCounter % emitPoses.Length];
            ep.x += UnityEngine.Random.Range(-range, range);
            ep.y += UnityEngine.Random.Range(-range, range);

            birth(ep);
            emitCounter++;
        }

        observeEmitterLife();

        timer -= Time.deltaTime;
        if (timer<0)
        {
            changeState(EState.idle);
        }
    }

    private void observeEmitterLife()
    {
        for (int i = 0; i < emittedConfetti.Count; i++)
        {
            if (!emittedConfetti[i].IsAlive())
            {
                emittedConfetti[i].gameObject.SetActive(false);
                emittedConfetti.Remove(emittedConfetti[i]);
                // Frees at most one dead system per frame; breaking right after Remove also avoids
                // reading past the shortened list.
                break;
            }
        }
    }

    private ParticleSystem birth(Vector3 pos)
    {
        var ps = birth();
        if (ps == null)
        {
            return null;
        }
        ps.transform.position = pos;
        return ps;
    }
    /// <summary>
    /// Takes the first inactive pooled system; observeEmitterLife deactivates systems that are no
    /// longer alive, which makes them available here again.
    /// </summary>
    private ParticleSystem birth()
    {
        for (int i = 0; i < pooledConfetti.Count; i++)
        {
            if (!pooledConfetti[i].gameObject.activeInHierarchy)
            {
                pooledConfetti[i].gameObject.SetActive(true);
                emittedConfetti.Add(pooledConfetti[i]);
                return pooledConfetti[i];
            }
        }
        return null;
    }


    [ContextMenu("Emit")]
    public void Emit()
    {
        // Calling Emit while already emitting leaves nextState equal to currState, so the running
        // burst is not restarted.
        changeState(EState.emit);
    }

    public bool IsEmitting()
    {
        return currState == EState.emit;
    }

}
