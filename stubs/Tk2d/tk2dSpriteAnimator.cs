// Stands in for 2D Toolkit's sprite animator: no scene here gives it a clip library, so every clip name is unknown and Play does nothing.
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }

	public int GetClipIdByName(string name)
	{
		return -1;
	}

	public void Play(string name)
	{
	}

	public void Stop()
	{
	}
}
