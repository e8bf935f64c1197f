/*
 * Animates the level-name banner as soon as the object starts. NameObject grows from zero scale
 * while moving toward the HUD camera centre, bursts leaves, plays HitSound and tilts to
 * RotateAngle. It then drops below the HUD and, when that drop completes, hides itself, closes the
 * game menu and shows the mandala.
 */
using Assets.Scripts.Managers;
using Fentenix.Easing;
using System;
using UnityEngine;

public class LevelNameTriggerController : MiniIniMoBehaviour
{
		public string LevelName;
		public GameObject NameObject;
		private ParticleSystem ExplodeLeaves;
		public string HitSound = "Batida";

		// Valores considerados quando o viewpoint é de uma fase
		public float HideDelay   = 0;
		public float RotateTime;
		public float RotateDelay;
		public float RotateAngle;
		public float FallTime;
		private Transform offsetPosition;
		private CameraController camController;

		protected void Start ()
		{
				Execute ();
		}

		private void Execute ()
		{
				KillAllTweens ();

				camController = Managers.Get<ControllerManager> ().Camera;


				NameObject.SetActive(true);
				ExplodeLeaves = NameObject.transform.FindChild("ExplodeFolha").GetComponent<ParticleSystem>();

				Transform offset = NameObject.transform.FindChild("Offset");

	    		NameObject.transform.GetComponentInChildren<tk2dTextMesh>().text = LevelName;
	    		NameObject.transform.GetComponentInChildren<tk2dTextMesh>().Commit();
	    		// The banner starts at zero scale; its target localPosition below is the HUD
	    		// centre minus the Offset child's local position.
	    		NameObject.transform.localScale = Vector3.zero;

				// The leaf burst and HitSound both fire at 70% of FallTime.
				DelayedCall(0.7 * FallTime, p => 
				                    {
                                        ExplodeLeaves.Play();
				                    });

				To (NameObject.transform, FallTime, new
				{
						localScale = Vector3.one,
						ease = CustomBounceOut.ease,
						localPosition = (Vector3)camController.GetHudCamBoundaries().center - offset.localPosition
				});

				DelayedCall(FallTime * 0.7, p => AudioController.Play(HitSound));

				// Timeline example: with FallTime 1, RotateDelay 0.5 and RotateTime 1, the tilt
				// starts at 1.5 s and the drop at 1.7 s, 20% into the tilt.
				To (NameObject.transform, RotateTime, new
				{
						localEulerAngles = new Vector3 (0, 0, RotateAngle),
						delay = FallTime + RotateDelay,
						ease = Sine.easeIn
				});

				Rect boundaries = camController.GetHudCamBoundaries();
				float yf = boundaries.yMin;

				// The drop target is 150 units below the HUD camera's lower edge. Its x and z are
				// captured here, before the first tween has moved the banner.
				To (NameObject.transform, FallTime, new
				{
						position = new Vector3 (NameObject.transform.position.x, yf - 150, NameObject.transform.position.z),
						delay = FallTime + RotateDelay + RotateTime * 0.2f,
						ease = Quad.easeIn,
						onComplete = new Action<object>(delegate(object obj)
						{
								// Some somente quando esta na fase
								NameObject.SetActive (false);
								Managers.Get<ControllerManager> ().GameMenu.CloseMenu ();
								Managers.Get<ControllerManager> ().Mandala.ShowMandala ();
						})
				});
		}
}
