/*
 * Makes a UI image pulse by adding a value that rises from 0 to 0.1 and back to each axis of its
 * starting scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class HouseAdsScaler : MonoBehaviour {


    Image IMG;
    Transform TR;
    Vector3 ls;
	
	bool S=false;
	// Use this for initialization
	void Start () {
        TR = transform;
        IMG = GetComponent<Image>();
        ls= transform.localScale;
       
	}
	
	// Update is called once per frame
	void Update () {
        // Time.time/6 gives one full pulse every 1.2 s; for example, at 0.6 s each axis reaches
        // its start value plus 0.1.
        TR.localScale = new Vector3(Mathf.PingPong(Time.time / 6.0f, 0.1f) + ls.x, Mathf.PingPong(Time.time / 6.0f, 0.1f) + ls.y, Mathf.PingPong(Time.time / 6.0f, 0.1f) + ls.z);
    }
	
	
}
