using UnityEngine;

public class sandBoxActive : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.SetActive (LevelManager.Instance.isSandboxMode);
	}
}
