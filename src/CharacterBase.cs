/*
 * Handler signature for character events, which take one CharacterEventArgs argument.
 */
using UnityEngine;
using Assets.Scripts.Model;

public delegate void CharacterEventHandler( CharacterEventArgs args );
