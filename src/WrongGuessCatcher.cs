/*
 * Marks where a wrong tap landed. OnClickCallback takes the first touch, converts it into the
 * viewport's local space and places a new wrong dot there at zero scale inside wrongGuessLayer;
 * AnimationsManager then animates it, given the inverse of the parent's x scale. Without an active
 * touch, as with a mouse click, nothing is placed.
 */
using UnityEngine;

public class WrongGuessCatcher : MonoBehaviour 
{
	public GameObject wrongGuessLayer;
	public GameObject wrongDot;

	private AnimationsManager animationsManager;
	
	private RectTransform viewportRect;

	void Start()
	{
		animationsManager = GameObject.Find( "AnimationsManager" ).GetComponent<AnimationsManager>();
		viewportRect = GetComponentInParent<RectTransform>();
	}

	public void OnClickCallback()
	{
		if( Input.touchCount > 0)
			CreateErrorPlaceholder( Input.GetTouch( 0 ).position );
	}
	
	private void CreateErrorPlaceholder( Vector3 touchPosition )
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(viewportRect, touchPosition, Camera.main, out localPoint);
		
		GameObject newWrongDot = Instantiate( wrongDot );
		newWrongDot.transform.SetParent( wrongGuessLayer.transform );
		newWrongDot.transform.localPosition = localPoint;
		newWrongDot.transform.localScale = Vector3.zero;
		
		float inverseScaleFactor = 1 / transform.parent.localScale.x;
		animationsManager.AnimateWrongDot( newWrongDot, inverseScaleFactor );
	}
}
