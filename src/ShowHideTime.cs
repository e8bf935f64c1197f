/*
 * Alternates the renderer between hidden and shown, staying TimeStayHided seconds hidden and
 * TimeStayVisible seconds shown. It starts hidden when StartHided is set.
 */
using UnityEngine;

public class ShowHideTime : MonoBehaviour {

	public bool StartHided;
	public float TimeStayHided= 3.0f;
	public float TimeStayVisible = 3.0f;	
	
	protected float timePassedHided;
	protected float timePassedVisible;
	protected bool hided;
	void Start () {
		
	    timePassedHided =0f;
	    timePassedVisible = 0f;
		
		hided = StartHided;
		
		
	}
	
	// Update is called once per frame
	void Update () {
	
		if(hided){
		  timePassedVisible =0;
		  timePassedHided += Time.deltaTime;		
		  transform.renderer.enabled = false;
		  
			// The strict comparison lets a phase run up to one frame past its set time. The other
			// counter is zeroed every frame, so each phase starts from zero.
			if(timePassedHided > TimeStayHided){
			    hided = false;
			   }
		}else{
		  timePassedHided =0;
		  timePassedVisible += Time.deltaTime;
		  transform.renderer.enabled = true;
		 
		 if(timePassedVisible > TimeStayVisible){
		   hided = true;
		}	
		
				
	  }
	}
}
