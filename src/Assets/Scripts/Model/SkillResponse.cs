/*
 * A figure's answer to a skill of the selected figure: the weights it answers and the skill button
 * under its Buttons container that it shows for them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Model
{
	public class SkillResponse
	{
		private readonly CharacterButtonBase button;
		private readonly Weights[] weights;

		public SkillResponse(CharacterButtonBase button, params Weights[] weights)
		{
			this.button = button;
			this.weights = weights;
		}

		/// <summary>
		/// Adds a response for skill when the container holds a button of type T.
		/// </summary>
		public static void Add<T>(IDictionary<Skill, SkillResponse> responses, Transform buttons, Skill skill, params Weights[] weights) where T : CharacterButtonBase
		{
			foreach (Transform child in buttons)
			{
				T button = child.GetComponent<T>();
				if (button != null)
				{
					responses[skill] = new SkillResponse(button, weights);
					return;
				}
			}
		}

		public bool RespondTo(Weights weight)
		{
			return weights.Contains(weight);
		}

		public void SetSkillButtonActive(bool active, bool enabled = true)
		{
			button.gameObject.SetActive(active);
			button.IsEnabled = enabled;
			tk2dBaseSprite sprite = button.GetComponent<tk2dBaseSprite>();
			if (sprite != null)
				sprite.color = enabled ? Color.white : Color.gray;
		}
	}
}
