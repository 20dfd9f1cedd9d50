/*
 * Each time it is enabled, alternates the first two children every 0.1 s, 30 times over three
 * seconds, and ends with the second child visible.
 */
using UnityEngine;
using System.Collections;

public class compileAnim : MonoBehaviour {
	bool flag;
	void OnEnable(){
		flag = true;
		StartCoroutine (Animate ());
	}

	IEnumerator Animate(){
		for (int i = 0; i < 30; i++) {
			yield return new WaitForSeconds (0.1f);
			transform.GetChild (0).gameObject.SetActive (flag);
			transform.GetChild (1).gameObject.SetActive (!flag);	
			flag = !flag;
		}
	}
}
