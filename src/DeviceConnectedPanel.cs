using UnityEngine;

/// <summary>
/// Device connected panel.
/// Shows panel that your device is connected.
/// </summary>
public class DeviceConnectedPanel : MonoBehaviour {

}
