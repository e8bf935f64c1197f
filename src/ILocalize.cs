/*
 * Localize takes no arguments and returns nothing, so each implementer updates its own text when
 * it is called.
 */
using UnityEngine;

/// <summary>
/// ILocalize interface
///
/// Classes that wish to be localized must implement this interface.
/// The Localize() function will be called when it's time to localize the text.
/// </summary>

public interface ILocalize
{
	void Localize();
}
