using System;
using UnityEngine;

/// <summary>
/// Interface of the registered component
/// </summary>
public interface IRegisteredComponent
{
	/// <summary>
	/// Gets the registered component base class type.
	/// </summary>
	/// <returns>Type of the base class.</returns>
	Type GetRegisteredComponentBaseClassType();
}
