/*
 * Start creates the PretoFade HUD prefab from Resources, parents it at cameraHUD's origin, keeps
 * it across scene loads and stores its sprite.
 */
using Fentenix;
using UnityEngine;

public class LoadingController : MiniIniMoBehaviour
{

	public Transform cameraHUD;
	public float FadeTime = 1.0f;
	private float bgAlpha;
	private tk2dBaseSprite bg;

	// Use this for initialization
	void Start() {
		GameObject go = Instantiate(Resources.Load("HUD/PretoFade")) as GameObject;

		go.transform.parent = cameraHUD;
		go.transform.localPosition = Vector3.zero;

		// Without this the fade object would be destroyed with the scene.
		DontDestroyOnLoad(go);

		bg = go.GetComponent<tk2dSprite>();
    }

	private void FadeIn()
	{
	}

	private void FadeOut()
	{
		
	}

	// Update is called once per frame
	void Update () {
	
	}
}
