using UnityEngine;

internal class LikeButtonController : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		tk2dUIItem uiItem = transform.GetComponent<tk2dUIItem>();
		
		uiItem.OnClick += OnButtonClick;
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	void OnButtonClick()
	{
		Application.OpenURL("https://social.example/game-page/");
	}
}
