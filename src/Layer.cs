using UnityEngine;

// Generic class relating game objects with behaviours
public class Layer : MonoBehaviour
{
	private bool _isActive;
	
	private void Activate() {
		_isActive = true;
	}

	private void Deactivate() {
		_isActive = false;
	}

	private bool isActive() {
		return _isActive;
	}
}
