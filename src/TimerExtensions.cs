/*
 * Lets any MonoBehaviour start a Timer by forwarding every option to Timer.Register, with the
 * behaviour passed as the last argument.
 */
using System;
using UnityEngine;

public static class TimerExtensions
{
	public static Timer AttachTimer(this MonoBehaviour behaviour, float duration, Action onComplete, Action<float> onUpdate = null, bool isLooped = false, bool useRealTime = false)
	{
		return Timer.Register(duration, onComplete, onUpdate, isLooped, useRealTime, behaviour);
	}
}
