// Stand-in for NGUI 3.x tweens (UITweener, TweenScale): played in Update over their duration, ending exactly at from or to.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    private float factor;
    private bool forward = true;

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    // Plays from where the tween stands toward the end (forward) or the start; Update moves it.
    public void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float step = duration > 0f ? delta / duration : 1f;
        factor = Mathf.Clamp01(factor + (forward ? step : -step));
        bool finished = forward ? factor >= 1f : factor <= 0f;
        Sample(factor, finished);
        if (finished)
        {
            enabled = false;
        }
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    // Exactly from at factor 0 and to at factor 1.
    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}
