/*
 * Base class that turns the first touch into began, moved and ended calls for subclasses. Update
 * reads touch 0 each frame: Began asks OnTouchBegan whether to follow the touch, and only a
 * followed touch gets Moved calls and one Ended call, which also fires on cancel. SetTouchEnabled
 * stops this dispatch and also switches any Image raycast target and BoxCollider2D on the object.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TouchableObject : MonoBehaviour
{
	protected bool isTouch;
	
	protected abstract bool OnTouchBegan( Vector3 touchPosition );
	protected abstract void OnTouchMoved( Vector3 touchPosition );
	protected abstract void OnTouchEnded( Vector3 touchPosition );

	private bool activeTouch = true;
	
	protected Vector2 offset = Vector2.zero;

	protected virtual void Update()
	{
		if ( Input.touchCount > 0 )
		{
			if ( !activeTouch )return;
			Vector3 touchPosition = Input.GetTouch( 0 ).position;
			
			if ( Input.GetTouch( 0 ).phase == TouchPhase.Began )
			{
				isTouch = OnTouchBegan( touchPosition );
				return;
			}
			
			if ( Input.GetTouch( 0 ).phase == TouchPhase.Moved && isTouch )
            {
				OnTouchMoved( touchPosition );
                return;
			}
			
			if ( Input.GetTouch( 0 ).phase == TouchPhase.Ended || Input.GetTouch( 0 ).phase == TouchPhase.Canceled )
				if ( isTouch )
				{
					OnTouchEnded( touchPosition );
					isTouch = false;
				}
		}
	}

	public void SetTouchEnabled( bool enable ) {
		activeTouch = enable;
		Image image = GetComponent<Image>();
		if (image != null)
			image.raycastTarget = enable;

		BoxCollider2D boxCollider2D = GetComponent<BoxCollider2D>();
		if (boxCollider2D != null)
			boxCollider2D.enabled = enable;
	}

	public bool IsTouchEnabled() {
		return activeTouch;
	}
}
