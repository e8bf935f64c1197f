/*
 * Lists whether an audio sub-item is a clip or an item, and the ways sub-items can be picked.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

public enum AudioSubItemType {
	Clip,
	Item
};

public enum AudioPickSubItemMode {
	Disabled,
	Random,
	RandomNotSameTwice,
	Sequence,
	SequenceWithRandomStart,
	AllSimultaneously,
	TwoSimultaneously,
	
	StartLoopSequenceWithFirst
}
