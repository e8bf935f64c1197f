// Stands in for 2D Toolkit's UI and text: a clickable item (the host clicks it with SimulateClick), its press tween, the UI clock and a text mesh.
using System;
using System.Reflection;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;
	public event Action<tk2dUIItem> OnClickUIItem;
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// A click as a player's: an inactive or disabled item takes none.
	public void SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (OnClick != null) OnClick();
		if (OnClickUIItem != null) OnClickUIItem(this);
		if (sendMessageTarget == null || string.IsNullOrEmpty(SendMessageOnClickMethodName)) return;
		foreach (var target in sendMessageTarget.GetComponents<MonoBehaviour>())
		{
			var method = target.GetType().GetMethod(SendMessageOnClickMethodName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null) method.Invoke(target, null);
		}
	}
}

// The press tween of a UI item; nothing is drawn, so there is nothing to scale.
public class tk2dUITweenItem : MonoBehaviour { }

public static class tk2dUITime
{
	public static float deltaTime { get { return Time.deltaTime; } }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";

	// Rebuilds the text's mesh; there is no mesh here.
	public void Commit() { }
}
