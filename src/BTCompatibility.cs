/*
 * Keeps a Bluetooth compatibility toggle on a clickable Image. Awake reads the saved setting (1
 * when none is stored), shows the matching sprite and sends it on. Each click swaps the sprite,
 * and the status is then re-derived from that sprite, passed to AndroidInterface and saved as 1 or
 * 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BTCompatibility : MonoBehaviour, IPointerClickHandler {

	public Sprite On, Off;

	private Image img;
	private bool status;

	void Awake(){

		img = GetComponent<Image> ();
		// get stored BT_Compatibility in PlayerPrefs
		int btC = (PlayerPrefs.HasKey ("BT_COMP")) ? PlayerPrefs.GetInt ("BT_COMP") : 1; //  default Bluetooth compatibility 
		status = (btC == 1) ? true : false;

		img.sprite = status ? On : Off;

		SendBluetoothCompatibility ();

	}

	public bool Status{
		get{ 
			return status;
		}
	}

	public void OnPointerClick(PointerEventData ped){
		img.sprite = img.sprite.Equals (Off) ? On : Off;
		SendBluetoothCompatibility ();
	}

	void SendBluetoothCompatibility() {
		
		// The shown sprite decides the state, so status is true only while the On sprite is
		// displayed.
		status = img.sprite.Equals (On) ? true : false;

		AndroidInterface.INSTANCE.BluetoothCompatibility (status);

		// Storing BT_Compatibility  in PlayerPrefs
		int btC = (status) ? 1 : 0;
		PlayerPrefs.SetInt ("BT_COMP", btC);

	}

}
