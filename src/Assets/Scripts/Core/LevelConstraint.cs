namespace Assets.Scripts.Core
{
	using System;
	using System.Linq;

	using UnityEngine;

	[Serializable]
	public class LevelConstraint
	{
		/// <summary>
		/// Gets or sets the target <see cref="ITrackable"/> object which contains the state property.
		/// </summary>
		/// <value>The target.</value>
		[SerializeField]
		public Transform Target;
		
		/// <summary>
		/// Gets or sets the target state of the <see cref="trackableTarget"/>.
		/// </summary>
		/// <value>The state.</value>
		[SerializeField]
		public int State;
		
		/// <summary>
		/// The target's state is stored persistent. Because of this it is possible that the state is stored after it was cached.
		/// </summary>
		private ITrackable trackableTarget;
		
		/// <summary>
		/// Gets or sets the cached target <see cref="ITrackable"/> object.
		/// </summary>
		/// <value>The tracable target.</value>
		public ITrackable TrackableTarget
		{
			get
			{
				return trackableTarget ?? (trackableTarget = Target.GetComponents<MonoBehaviour>().OfType<ITrackable>().FirstOrDefault());
			}
		}

		public bool IsValid
		{
			get
			{
				return State == TrackableTarget.State;
			}
		}
	}
}
