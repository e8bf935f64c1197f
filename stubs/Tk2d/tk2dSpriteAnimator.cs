// Stands in for 2D Toolkit's sprite animator: plays the clips of its library by time (fps, frame count, wrap mode), with frame events and completion.
using System;
using UnityEngine;

public class tk2dSpriteAnimation
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name;
	public float fps = 30f;
	public int frameCount = 1;
	public WrapMode wrapMode;
	public int[] eventFrames = new int[0];	// frames that raise AnimationEventTriggered
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }
	public bool Playing { get; private set; }

	float clipTime;
	int lastFrame;
	int plays;

	public int GetClipIdByName(string name)
	{
		var clips = Library == null ? null : Library.clips;
		if (clips != null)
			for (int i = 0; i < clips.Length; i++)
				if (clips[i] != null && clips[i].name == name) return i;
		return -1;
	}

	// An unknown clip name does nothing.
	public void Play(string name)
	{
		int id = GetClipIdByName(name);
		if (id < 0) return;
		CurrentClip = Library.clips[id];
		clipTime = 0f;
		lastFrame = -1;
		Playing = true;
		plays++;
	}

	public void Stop()
	{
		Playing = false;
	}

	void Update()
	{
		if (!Playing) return;
		var clip = CurrentClip;
		int play = plays;
		bool once = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once;
		clipTime += Time.deltaTime;
		int frame = (int)(clipTime * clip.fps);
		if (once) frame = Math.Min(frame, clip.frameCount - 1);
		while (lastFrame < frame)
		{
			lastFrame++;
			int f = clip.frameCount > 0 ? lastFrame % clip.frameCount : 0;
			if (AnimationEventTriggered != null && Array.IndexOf(clip.eventFrames, f) >= 0)
			{
				AnimationEventTriggered(this, clip, f);
				if (play != plays || !Playing) return;
			}
		}
		if (once && clipTime * clip.fps >= clip.frameCount)
		{
			Playing = false;
			if (AnimationCompleted != null) AnimationCompleted(this, clip);
		}
	}
}
