using UnityEngine;

public class VieportScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.SetActive (false);
		gameObject.SetActive (true);
	}
}
