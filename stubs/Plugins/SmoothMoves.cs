// Stands in for SmoothMoves' bone animation: Play names the animation now playing; nothing is drawn.
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		public string CurrentAnimation { get; private set; }

		public void Play(string animationName)
		{
			CurrentAnimation = animationName;
		}
	}
}
