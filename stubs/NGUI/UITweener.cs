// Stand-in for NGUI: the tweens UITweener, TweenPosition, TweenScale and TweenRotation.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	private float fFactor = 0f;

	// Advances by Time.deltaTime; at the end sets `to`, disables itself and runs onFinished.
	protected virtual void Update()
	{
		fFactor += duration > 0f ? Time.deltaTime / duration : 1f;
		if (fFactor < 1f)
		{
			OnUpdate(fFactor);
			return;
		}
		fFactor = 1f;
		OnUpdate(1f);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	// Sets the value for a factor from 0 (from) to 1 (to).
	protected abstract void OnUpdate(float fFactor);

	public void Play()
	{
		enabled = true;
	}

	public void ResetToBeginning()
	{
		fFactor = 0f;
		OnUpdate(0f);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void SetOnFinished(EventDelegate del)
	{
		EventDelegate.Set(onFinished, del);
	}

	protected static Vector3 lerp(Vector3 from, Vector3 to, float fFactor)
	{
		return from * (1f - fFactor) + to * fFactor;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;

	protected override void OnUpdate(float fFactor)
	{
		transform.localPosition = lerp(from, to, fFactor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float fFactor)
	{
		transform.localScale = lerp(from, to, fFactor);
	}
}

// from and to are Euler angles.
public class TweenRotation : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;

	protected override void OnUpdate(float fFactor)
	{
		transform.localRotation = Quaternion.Euler(lerp(from, to, fFactor));
	}
}
