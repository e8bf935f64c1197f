/*
 * Lets a behaviour report, through a read-only property, whether it is the singleton object.
 */
using UnityEngine;

interface ISingletonMonoBehaviour
{
	bool isSingletonObject {
		get;
	}
}
