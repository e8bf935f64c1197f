/*
 * When the object enters a trigger tagged "Water", it plays a splash sound and raises its
 * rigidbody drag to 10. It also spawns the "SplashCai" particle prefab and a "BordaAgua" wave
 * prefab at its own x and the water's y and z. On exit it destroys the wave and restores the drag
 * cached at Start.
 */
using UnityEngine;

public class WaterSplashCollision : MonoBehaviour {

	
	private GameObject Efeito;
	private GameObject OndaBorda;
	private Transform onda;
	public bool box;
	public bool barrel;
	
	
	private float heightSplash;
	private float heightWave;
	
	
	
	
	
	
	
    private float itemDrag;
	
	// Use this for initialization
	void Start () {
	
	  itemDrag = rigidbody.drag;
		
	  // The heights are offsets above the water's y for the splash and the wave. box is checked
	  // last, so it wins when both flags are set; with neither set, both heights stay 0.
	  if(barrel){
		   heightSplash = 20f;
		   heightWave = 10f;
		}
		
		if(box){
		   heightSplash = 55f;
		   heightWave = -5f;
		}
		
		Efeito = Resources.Load("SplashCai") as GameObject;
		OndaBorda = Resources.Load("BordaAgua") as GameObject;
	}
	
	void  OnTriggerEnter (Collider other){
		if(other.tag =="Water"){
			
			
			AudioController.Play("Splash2");
			
			GameObject efeitoEntra = Instantiate(Efeito) as GameObject;
			
			efeitoEntra.transform.position = new Vector3(transform.position.x,other.transform.position.y+heightSplash,other.transform.position.z);
			efeitoEntra.particleSystem.Play();
			
			GameObject OndaAgua = Instantiate(OndaBorda) as GameObject;
			OndaAgua.transform.position = new Vector3(transform.position.x,other.transform.position.y+heightWave,other.transform.position.z);
			// Parenting to the water makes the wave follow it. onda keeps only the latest wave,
			// which is the one the exit destroys.
			OndaAgua.transform.parent =  other.transform;
			onda = OndaAgua.transform;
			this.rigidbody.drag = 10;
			
			
		}
	}
	
	
	void  OnTriggerExit ( Collider other  ){
		
		if(other.tag =="Water"){  
			Destroy(onda.gameObject);
			this.rigidbody.drag = itemDrag;
		}
		
		
	}
	
	
	
	
	
	// Update is called once per frame
	void Update () {
	
	
	}
}
