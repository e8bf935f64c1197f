/*
 * Serializable command parameters that keep one typed value per ParameterTypes entry, with Value
 * reading or writing whichever field the current Type selects. Setting Value converts the input
 * through System.Convert, so a string such as "3" stored into an Int parameter becomes 3.
 */
namespace Assets.Scripts.Core
{
	using System;

	using UnityEngine;

	/// <summary>
	/// Command value types.
	/// </summary>
	public enum ParameterTypes
	{
		None,
		String,
		Int,
		Float,
		Bool
	}

	[Serializable]
	public class CommandParameter
	{
		[SerializeField]
		public ParameterTypes Type = ParameterTypes.String;

		[SerializeField]
		public string StringValue;

		[SerializeField]
		public bool BoolValue;

		[SerializeField]
		public int IntValue;

		[SerializeField]
		public float FloatValue;

		[SerializeField]
		public string Key;

		/// <summary>
		/// Change Type before assigning Value, because the setter uses the current Type to pick
		/// both the field and the conversion.
		/// </summary>
		public object Value
		{
			get { return GetValue(); }
			set { SetValue(value); }
		}

		/// <summary>
		/// For None and String the default branch stores into StringValue. Convert.ToString turns
		/// null into an empty string, and ToInt32 and ToSingle throw on text that does not parse.
		/// </summary>
		private void SetValue(object value)
		{
			switch (Type)
			{
				case ParameterTypes.Bool:
				BoolValue = Convert.ToBoolean(value);
				break;
				case ParameterTypes.Int:
				IntValue = Convert.ToInt32(value);
				break;
				case ParameterTypes.Float:
				FloatValue = Convert.ToSingle(value);
				break;
				default:
				StringValue = Convert.ToString(value);
				break;
			}
		}

		/// <summary>
		/// For None this returns null even if StringValue holds text; String falls to the default
		/// branch.
		/// </summary>
		private object GetValue()
		{
			switch (Type)
			{
				case ParameterTypes.None:
				return null;
				case ParameterTypes.Bool:
				return BoolValue;
				case ParameterTypes.Int:
				return IntValue;
				case ParameterTypes.Float:
				return FloatValue;
				default:
				return StringValue;
			}
		}
	}
}
