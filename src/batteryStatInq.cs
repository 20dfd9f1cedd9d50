/*
 * OnEnable, which runs before Start, fetches the battery indicator from BatteryCam's instance.
 * Start then begins a stats enquiry and shows the indicator. It sends analytics after one second
 * and user-array analytics half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class batteryStatInq : MonoBehaviour {
	public static batteryStatInq _instance;
	public BatteryIndiactor x;

	void Awake () {
	}

	void OnEnable () {
		x = BatteryCam._instance.BatteryIndicator.GetComponent<BatteryIndiactor>();
	}
	
	IEnumerator Start () {
		AndroidInterface.INSTANCE.StartStatsEnquiry ();
		x.Enable ();
		yield return new WaitForSeconds(1);
		DashboardManager.Instance.SendAnalytics ();
		yield return new WaitForSeconds(0.5f);
		DashboardManager.Instance.SendUserArrayAnalytics();
	}
}
