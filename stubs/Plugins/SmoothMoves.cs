// Stands in for SmoothMoves' bone animation: nothing is drawn, so Play shows nothing.
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		public void Play(string animationName)
		{
		}
	}
}
