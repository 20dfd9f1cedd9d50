using UnityEngine;

public class FieldCheckbox : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
