/*
 * Coroutine that waits fDelay seconds of scaled time, then runs action if it is not null; start it
 * with StartCoroutine.
 */
using UnityEngine;
using System;
using System.Collections;

public class YZDelay
{
	public static IEnumerator run(Action action, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		if(null != action) action();
	}
}
