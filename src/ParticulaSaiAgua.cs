/*
 * Plays one of two particle effects when the object enters a trigger tagged "Water", choosing by
 * where it last left the water. The edge-wave object is shown only after a departure above
 * posicaoAlto. isDown carries that choice from each exit to the next entry and starts true, so the
 * first entry plays EfeitoSobe.
 */
using UnityEngine;

public class ParticulaSaiAgua : MonoBehaviour {

	
	
	public GameObject EfeitoSobe;
	public GameObject EfeitoDesce;
	public GameObject OndaBorda;
	private Vector3 lastPosition;
	public bool isDown=true;
	public float posicaoAlto;
	
	
	
	void  Awake (){
	
		// Both objects are activated with their particles stopped, so the trigger handlers only
		// need Play and Stop.
		EfeitoSobe.SetActive(true);
		EfeitoSobe.GetComponent<ParticleSystem>().Stop();
		
		EfeitoDesce.SetActive(true);
		EfeitoDesce.GetComponent<ParticleSystem>().Stop();
	
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.tag =="Water"){
			
			lastPosition = transform.position;
			
			
			
			
		if(isDown){
			
			// The isPlaying check keeps repeated entries from restarting an effect that is already
			// running.
			if(!EfeitoSobe.GetComponent<ParticleSystem>().isPlaying){
			      EfeitoSobe.GetComponent<ParticleSystem>().Play();
			      EfeitoDesce.GetComponent<ParticleSystem>().Stop();   
			 }
			}else{
			
			   if(!EfeitoDesce.GetComponent<ParticleSystem>().isPlaying){    
			    	EfeitoDesce.GetComponent<ParticleSystem>().Play();
			   		EfeitoSobe.GetComponent<ParticleSystem>().Stop();
			   }
			}
			
	
      }
     
	}
	
	
	
	void OnTriggerExit(Collider other) {
		
		if(other.tag =="Water"){
			
			
			// Leaving with y exactly at posicaoAlto counts as down.
			if(transform.position.y >  posicaoAlto){
				isDown = false;
			}else{
				isDown = true;
			}
			
			EfeitoSobe.GetComponent<ParticleSystem>().Stop();
			EfeitoDesce.GetComponent<ParticleSystem>().Stop();
			
			
			if(!isDown){
				OndaBorda.SetActive(true);
			}else{
				OndaBorda.SetActive(false);	
			}
			
			
			
		}
		
	}
}
