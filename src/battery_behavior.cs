/*
 * Registers itself as the static instance on Awake. Enabling an object named "Red Bot" logs its
 * name, and disabling "Green Bot" restores Time.timeScale to 1 and logs a message.
 */
using UnityEngine;

public class battery_behavior : MonoBehaviour {
	public static battery_behavior _instance;
	string botName;

    private void Awake()
    {
		_instance = this;
    }

    void Start () {
		
	}
	private void OnEnable()
	{
		botName = this.gameObject.name;
		if(botName.Equals ("Red Bot")){
			print(botName);
		}
	}

	private void OnDisable()
	{
		botName = this.gameObject.name;
		if(botName.Equals ("Green Bot")){
			
			Time.timeScale = 1;
			print("Charger Connected : ");
		}
	}
}
