using UnityEngine;

public class MicrophoneManager : MonoBehaviour {

	public MicrophoneManager (){}
}
