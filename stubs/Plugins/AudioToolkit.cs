// Stands in for the audio toolkit (AudioController, AudioObject, PoolableReference): nothing is heard; what plays is printed and recorded in AudioController.Played.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	public static List<string> Played = new List<string>();

	public static AudioObject Play(string audioID)
	{
		var audio = new AudioObject(audioID);
		audio.Play();
		return audio;
	}

	// The sound would be heard at worldPosition, following parentObj.
	public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj)
	{
		return Play(audioID);
	}

	public static void PlayMusic(string audioID)
	{
		Console.WriteLine("Music " + audioID);
		Played.Add(audioID);
	}

	public static void SetGlobalVolume(float volume)
	{
	}
}

public class AudioObject
{
	public AudioObject(string audioID) { this.audioID = audioID; }

	public string audioID { get; private set; }

	public void Play()
	{
		Console.WriteLine("Sound " + audioID);
		AudioController.Played.Add(audioID);
	}

	public void Stop(float fadeOutLength)
	{
	}
}

public class PoolableReference<T> where T : class
{
	T item;

	public T Get() { return item; }

	public void Set(T value) { item = value; }
}
