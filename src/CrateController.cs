/*
 * Runs a breakable crate or barrel that the character can break open, that rides moving platforms
 * and that shows a shadow only while grounded. Interact sends the sprite and shadow sideways while
 * clipping the sprite to one half and flattening the shadow. If a candy sits under the Bonus
 * child, it then shows the bonus with crateInitialPosition as its target before enabling the
 * candy. Contact with a moving platform subscribes to its force events, and Update slides the
 * crate by that force. SaveState records whether the crate was broken and where it stood, and
 * LoadState rebuilds an intact crate only when the saved state was intact.
 */
using System;
using Fentenix;
using UnityEngine;
using Fentenix.Easing;
using System.Linq;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Data;
using System.Text.RegularExpressions;
using Assets.Scripts.Utils;
using Assets.Scripts.Core;

public class CrateController : TrackableBehaviour, IInteract
{
    public enum CrateState
    {
        Intact = 0,
        Destroyed = 1
    };

    public string FallSound;

    protected PoolableReference<AudioObject> fallAO;
    protected Transform leftInteractionPoint;
    protected Transform rightInteractionPoint;
    protected Transform crate;
    protected Transform shadow;
    protected Transform bonus;
    protected Transform candy;
    protected Vector3 crateInitialPosition;
    protected Vector3 shadowInitialPosition;
    protected Vector3 shadowInitialScale;
    protected tk2dClippedSprite crateSprite;
    protected tk2dBaseSprite shadowSprite;
    protected bool leftGround;
    /// <summary>
    /// Seconds since the crate last left the ground; the shadow hides once this passes 0.2.
    /// </summary>
    protected float shadowTimer;
    protected bool isInteracting;

    protected bool cpDestroyed;
    protected Vector3 cpPosition;
    protected CrateState currentState;
    protected float force;
    /// <summary>
    /// Counts moving platforms in contact, so leaving one of two keeps the force.
    /// </summary>
    private int forceCount;

    void Start()
    {
        fallAO = new PoolableReference<AudioObject>();
        currentState = CrateState.Intact;
        crate = transform.FindChildren(new Regex("(Caixa|Barril)Sprite")).FirstOrDefault();
        shadow = transform.FindChild("Sombra");
        bonus = transform.FindChild("Bonus");
        // Candy is the first child of Bonus carrying a CandyController; it stays null when there
        // is none, and the later code checks for that.
        candy = bonus.OfType<Transform>().FirstOrDefault(c => c.GetComponent<CandyController>() != null);

        crateInitialPosition = crate.localPosition;
        shadowInitialPosition = shadow.localPosition;
        shadowInitialScale = shadow.localScale;

        crateSprite = crate.GetComponent<tk2dClippedSprite>();
        shadowSprite = shadow.GetComponent<tk2dBaseSprite>();
        leftInteractionPoint = transform.FindChild ("LeftInteractionPoint");
        rightInteractionPoint = transform.FindChild ("RightInteractionPoint");

        if(candy != null) {
            candy.collider.enabled = false;
            candy.GetComponent<TransformPulser>().IsActive = false;
        }
        DelayedCall(0.1, p => {
            bonus.gameObject.SetActive(false);
                    });
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "MovingPlatform")
        {
            var applier = collision.gameObject.GetComponents<MonoBehaviour>().OfType<IForceApplier>().FirstOrDefault();
            if(applier != null) {
                // This is unsubscribed again in OnCollisionExit. The current force is copied at
                // once so the crate moves without waiting for the next change event.
                applier.ForceChanged += OnForceChanged;
                forceCount++;
                this.OnForceChanged(applier.Force);
            }
            shadow.gameObject.SetActive(true);
            leftGround = false;
        }

        // isInteracting keeps ground contacts from replaying the fall sound or showing the shadow
        // once Interact has begun.
        if (!isInteracting && collision.gameObject.tag == "Ground")
        {
            Play (fallAO, FallSound);
            shadow.gameObject.SetActive(true);
            leftGround = false;
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (!isInteracting && collision.gameObject.tag == "Ground")
        {
            shadow.gameObject.SetActive(true);
            leftGround = false;
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (!isInteracting && collision.gameObject.tag == "Ground")
        {
            leftGround = true;
            shadowTimer = 0f;
        }
        if(collision.gameObject.tag == "MovingPlatform")
        {
            var applier = collision.gameObject.GetComponents<MonoBehaviour>().OfType<IForceApplier>().FirstOrDefault();
            if(applier != null) {
                applier.ForceChanged -= OnForceChanged;
                forceCount--;
                // The force drops to zero only when the last platform is left; the count is
                // clamped so an unmatched exit cannot leave it negative.
                if(forceCount <= 0) {
                    forceCount = 0;
                    this.OnForceChanged(0f);
                }
            }
            leftGround = true;
            shadowTimer = 0f;
        }
    }

    void OnForceChanged(float f)
    {
        this.force = f;
    }

    void Update()
    {
        if(force != 0f) {
            // Force is a horizontal speed: with force 2 and a 0.02 s frame, the crate moves 0.04
            // units along x.
            transform.Translate(force * Time.deltaTime, 0f, 0f);
        }
        if(leftGround)
        {
            shadowTimer += Time.deltaTime;

            if(shadowTimer > 0.2f)
            {
                shadow.gameObject.SetActive(false);
            }
        }
    }

    public InteractionClasses Class
    {
        get
        {
            return InteractionClasses.Crate;
        }
    }

    public Transform GetInteractionTransform(Vector3 characterPosition)
    {
        // Returns the point on the character's side; equal x counts as the right side.
        return characterPosition.x < transform.position.x ? leftInteractionPoint : rightInteractionPoint;
    }

    public float GetInteractionDirection(Vector3 characterPosition)
    {
        return characterPosition.x < transform.position.x ? 1f : -1f;
    }

    protected override void SaveState()
    {
        base.SaveState();
        if(this == null)
        {
            Debug.LogWarning("Trying to save state but crate was destroyed, WHY?");
            return;
        }

        if(transform == null)
        {
            Debug.LogWarning("Trying to save state but crate transform was destroyed, WHY?");
            return;
        }

        cpDestroyed = currentState == CrateState.Destroyed;
        cpPosition = transform.localPosition;
    }

    protected override void LoadState()
    {
        base.LoadState();
        KillAllTweens();
        // A crate broken after the checkpoint is rebuilt. One already broken at the checkpoint
        // stays broken, and an intact one is left where it is.
        if(!cpDestroyed && currentState == CrateState.Destroyed)
        {
            ResetCrate();
        }
    }

    public void ResetCrate()
    {
        currentState = CrateState.Intact;
        isInteracting = false;
        // Position comes from the last SaveState, not from where the crate first stood.
        transform.localPosition = cpPosition;
        gameObject.collider.enabled = true;
        gameObject.rigidbody.useGravity = true;
        crate.localPosition = crateInitialPosition;
        crate.gameObject.SetActive(true);
        crateSprite.ClipRect = new Rect(0f, 0f, 1f, 1f);
        shadow.localPosition = shadowInitialPosition;
        shadow.gameObject.SetActive(true);
        shadowSprite.scale = shadowInitialScale;
        bonus.gameObject.SetActive(false);
        if(candy == null) {
            return;
        }
        candy.collider.enabled = false;
        candy.GetComponent<TransformPulser>().IsActive = false;
    }

    public bool Interact (object param = null) {

        isInteracting = true;
        gameObject.collider.enabled = false;
        gameObject.rigidbody.useGravity = false;

        // param must be a boxed Vector3; any other value, null included, makes this cast throw.
        Vector3 characterPosition = (Vector3) param;
        // A character left of the crate gives 1 from GetInteractionDirection, so direction is -1
        // and the sprite and shadow targets lie 100 units toward negative x.
        float direction = GetInteractionDirection(characterPosition) * -1f;

        To(crate, 0.1f, new ec<Vector3, float, Action<object>>(crate.transform.position + new Vector3(100f * direction, 0f, 0f), 0.15f, p =>
        {
            // currentState is read when this callback runs, and Interact sets it to Destroyed
            // before returning.
            this.State = (int)currentState;
            crate.gameObject.SetActive(false);
            if(candy == null) {
                return;
            }
            bonus.gameObject.SetActive(true);
            bonus.position = crate.position;
            To(bonus, 0.4f, new eb<Vector3, Action<object>>(this.crateInitialPosition, p2 => {
                candy.collider.enabled = true;
                candy.GetComponent<TransformPulser>().IsActive = true;
            }), null);
        }), null);

        // Direction -1 gives a clip rect starting at 0.5, keeping the right half; direction 1
        // gives 0, keeping the left half.
        Rect rect = new Rect(Math.Abs(direction + 1f) < 0.01f ? 0.5f : 0f, 0f, 0.5f, 1f);
        To(crateSprite, 0.05f, new ed<Rect, float>(rect, 0.18f), null);
        To(shadow, 0.1f, new ec<Vector3, float, Action<object>>(shadow.transform.position + new Vector3(100f * direction, 0f, 0f), 0.15f, p =>
        {
            shadow.gameObject.SetActive(false);
        }), null);

        // Only the y scale is halved, so (2, 1, 1) becomes (2, 0.5, 1).
        Vector3 shadowScale = Vector3.Scale(shadowSprite.scale, new Vector3(1f, 0.5f, 1f));
        To(shadowSprite, 0.05f, new ee<Vector3, float>(shadowScale, 0.18f), null);

        currentState = CrateState.Destroyed;

        return true;
    }
}
