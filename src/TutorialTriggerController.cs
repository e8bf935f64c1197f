using Assets.Scripts.Model;


using Assets.Scripts.Managers;

using UnityEngine;

public class TutorialTriggerController : TriggerControllerBase
{
	/// <summary>
	/// The button GameObject to activate.
	/// </summary>
	public Transform Button;
	/// <summary>
	/// The panel GameObject to activate.
	/// </summary>
	public Transform Panel;
	/// <summary>
	/// List of characters that will deactivate this trigger after collision.
	/// </summary>
	[EnumMask] public Weights DeactivateOnCharacter;

	public tk2dUIItem uiItem;
	private tk2dUITweenItem buttonTween;

	/// <summary>
	/// Gets called when the scene starts
	/// </summary>
	protected void Awake()
	{
		if (Button != null)
		{
			Button.gameObject.SetActive(false);
			Panel.gameObject.SetActive(false);

			uiItem = Button.transform.GetComponent<tk2dUIItem>();
			uiItem.OnClick += OnUiItemClick;
		}

		var closeButton = Panel.FindChild("BotaoFecha").GetComponent<tk2dUIItem>();
		closeButton.OnClick += OnCloseButtonClick;

		buttonTween = closeButton.gameObject.AddComponent<tk2dUITweenItem>();
		buttonTween.enabled = false;
	}

	private void OnCloseButtonClick()
	{
		Panel.gameObject.SetActive(false);
		if (Button != null) Button.gameObject.SetActive(false);

		IsActive = false;
	}

	private void OnUiItemClick()
	{
		buttonTween.enabled = true;
		Panel.gameObject.SetActive(true);
	}

	protected override void OnTriggerActivatorEnter(TriggerActivator target, Character character)
	{
		if ((character.Weight & ~DeactivateOnCharacter) == Weights.None)
		{
			IsActive = false;
			return;
		}

		base.OnTriggerActivatorEnter(target, character);
	}

	protected override void Execute()
	{
		if (Button != null)
		{
			Button.gameObject.SetActive(true);
		}
		else
		{
			Panel.gameObject.SetActive(true);
		}
	}

	protected override void OnInvalidate()
	{
		if (Button != null) Button.gameObject.SetActive(false);
	}
}
