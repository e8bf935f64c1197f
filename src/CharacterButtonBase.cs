/*
 * A skill button under a figure's Buttons container. CharactersController.CastRay finds it on the
 * clicked collider, runs ExecuteCommand when it is enabled and then starts the move its type names.
 */
using UnityEngine;

public class CharacterButtonBase : MonoBehaviour
{
	private Character character;

	public bool IsEnabled = true;

	//personagem dono do botão (Figura/Buttons/Botão)
	public Character Character
	{
		get { return character ?? (character = transform.parent.parent.GetComponent<Character>()); }
	}

	//o personagem começa uma ação: seus botões somem até a próxima atualização das skills
	public virtual void ExecuteCommand()
	{
		Character.DeactivateSkillButtons();
	}
}
