/*
 * Tracks which Characters are inside a trigger using a bitwise mask of their Weights, raising
 * enter, stay and exit events. A collider tagged DisableTriggerActivator switches the activator
 * off while it is inside. Each entering character's ActiveChanged is subscribed, so a character
 * going inactive inside is handled as an exit.
 */
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Model;

public class TriggerActivator : MonoBehaviour {
	
    public delegate void TriggerActivatorEventHandler(TriggerActivator target, Character character);

    private Assets.Scripts.Model.Weights currentWeight;

	public event TriggerActivatorEventHandler TriggerEnter;
	public event TriggerActivatorEventHandler TriggerStay;
	public event TriggerActivatorEventHandler TriggerExit;

    public bool IsEnabled { get; private set; }

	private void Awake() {
        IsEnabled = true;
	}

	private void OnTriggerEnter(Collider other) {
		if (other.tag == "DisableTriggerActivator") {
			this.IsEnabled = false;
			return;
		}
		
		if (!this.IsEnabled) {
			return;
		}
		
		Character character = other.GetComponent<Character>();

		if (character == null) {
			return;
		}
        
		// A character counts as entering only if none of its weight bits are already in the mask,
		// so a second character sharing a Weight raises no enter event and adds no subscription.
		bool isOutside = currentWeight == Weights.None || (currentWeight & character.Weight) == 0;
		
		if (isOutside) {
        	currentWeight = currentWeight | character.Weight;
            character.ActiveChanged += this.OnCharacterActiveChanged;
            if (this.TriggerEnter != null) {
                TriggerEnter(this, character);
            }
        }
	}
    private void OnCharacterActiveChanged(Character character) {
        bool isOutside = currentWeight == Weights.None || (currentWeight & character.Weight) == 0;
        if (!isOutside && !character.IsActive) {
            // Reuses the exit path with the character's collider, so the bits are cleared, the
            // handler is removed and TriggerExit fires.
            this.OnTriggerExit(character.collider);
        }
    }
	private void OnTriggerStay(Collider other) {
		if (other.tag == "DisableTriggerActivator") {
			this.IsEnabled = false;
			return;
		}

		if (!this.IsEnabled) {
			return;
		}

		Character character = other.GetComponent<Character>();
		
		if (character != null && this.TriggerStay != null) {
			TriggerStay(this, character);
		}
	}
    
	private void OnTriggerExit(Collider other) {
		if (other.tag == "DisableTriggerActivator") {
			this.IsEnabled = true;
			return;
		}

		if (!this.IsEnabled) {
			return;
		}
		
		Character character = other.GetComponent<Character>();
		
		if (character == null) {
			return;
		}
		
        // Removes the character's bits from the mask and its subscription before raising
        // TriggerExit.
        currentWeight = currentWeight & ~character.Weight;
        character.ActiveChanged -= this.OnCharacterActiveChanged;
		
		if (this.TriggerExit != null) {
			TriggerExit(this, character);
		}
	}
}
