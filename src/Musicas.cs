/*
 * On Start, plays the music clip named by nomeClip and sets the global volume to full.
 */
using UnityEngine;

public class Musicas : MonoBehaviour {

    public string nomeClip;
	// Use this for initialization
	void Start () {
        AudioController.PlayMusic(nomeClip);
        AudioController.SetGlobalVolume(1);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
