/*
 * Invokes a UnityEvent the first time the particle system is seen stopped after Play or EmitPlay
 * while its object is active. isaction is only ever set to true, so the event fires at most once
 * for the component's lifetime. Awake disables the component when no system is assigned, so Update
 * never touches a null.
 */
using UnityEngine;

public class ParticleFinishEvent : MonoBehaviour
{
    [SerializeField]
    ParticleSystem self;
    public ParticleSystem GetParticle
    {
        get { return self; }
    }
    [SerializeField]
    UnityEngine.Events.UnityEvent finishevent;

    bool isplayed;
    bool isaction;
    void Awake()
    {
        if (self == null)
        {
            enabled = false;
            return;
        }
    }

    void Update()
    {
        if (self.isStopped && isplayed && !isaction && self.gameObject.activeSelf && self.gameObject.activeInHierarchy)
        {
            isaction = true;
            finishevent.Invoke();
        }
    }

	public void AddFinishEvent (UnityEngine.Events.UnityAction callback) {
		if (callback != null)
			finishevent.AddListener (callback);
	}
	/// <summary>
	/// RemoveAllListeners clears only listeners added from code, not persistent ones set in the
	/// Inspector.
	/// </summary>
	public void SetFinishEvent (UnityEngine.Events.UnityAction callback) {
		finishevent.RemoveAllListeners ();
		AddFinishEvent (callback);
	}
    public void Play()
    {
        isplayed = true;
        self.Play(true);
    }
    public void EmitPlay(int emit)
    {
        self.Emit(emit);
        // Emitting first and then calling Play marks the system as played, so the stop check can
        // fire.
        Play();
    }
    public void Stop()
    {
        self.Stop(true);
    }
}
