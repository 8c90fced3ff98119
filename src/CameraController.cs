using UnityEngine;

public class CameraController : MonoBehaviour {
	protected Camera m_Camera;

	// Original target aspect ratio
	const float k_Aspect = 0.562f;

	// Use this for initialization
	protected virtual void Awake() {
		m_Camera = GetComponent<Camera>();
		// Aspect 0.5 enlarges the size by 0.562 / 0.5 = 1.124, keeping width.
		float fit =  m_Camera.aspect / k_Aspect;

		m_Camera.orthographicSize /= fit;

	}

}
