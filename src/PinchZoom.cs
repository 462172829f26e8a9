/*
 * Adds pinch-zoom and drag-pan to an image. Start wraps the image in a new ParentObject and moves
 * the hint circle under it too. Zoom scales that parent, while pan shifts the image and circle
 * together so the circle stays on the same spot of the picture. Call SetOrientation before
 * SetOriginalPosition, which measures the visible image area that limits panning. Update skips
 * frames with a touch outside ContentFitter, eases scale back into 1..2.5, pans with one finger
 * when zoomed, and runs the pinch.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PinchZoom : MonoBehaviour
{
	public static readonly Vector3 MAX_SCALE = new Vector3(2.5f, 2.5f, 1f);
	public static readonly Vector3 MIN_SCALE = new Vector3(1f, 1f, 1f);

	bool isMousePressed;
	/// <summary>
	/// Visible picture size in world units, set by SetOriginalPosition; CropPosition derives the
	/// pan limits from it.
	/// </summary>
	Vector3 ScreenSize;
	/// <summary>
	/// World position of the image at start; ResetImage returns the image here and CropPosition
	/// clamps around it.
	/// </summary>
	[HideInInspector] public Vector3 originalPos;
	GameObject parentObject;
	HintCircle hintCircle;
	RectTransform rectTransform, parentRect;

	Orientation orientation;
	bool isEnabled = true;

	Vector2 prevDist = new Vector2(0, 0);
	Vector2 curDist = new Vector2(0, 0);

	void Start()
	{
		hintCircle = GameObject.Find("HintCircle").GetComponent<HintCircle>();
		// The parent becomes the zoom pivot: the pinch moves it under the fingers and scales it,
		// while the image keeps its world place.
		parentObject = new GameObject("ParentObject");
		parentObject.transform.SetParent(this.transform.parent);

		isMousePressed = false;
		originalPos = this.transform.position;

		this.transform.SetParent(parentObject.transform);

		this.transform.localScale = Vector3.one;
		parentObject.transform.localScale = Vector3.one;

		ResetImage();
		hintCircle.transform.SetParent(parentObject.transform);
	}

	public void SetOriginalPosition()
	{
		parentRect = parentObject.transform.parent.GetComponent<RectTransform>();
		Image zoomImage = this.GetComponent<Image>();

		Vector2 min = zoomImage.sprite.bounds.min;
		Vector2 max = zoomImage.sprite.bounds.max;
		// Width over height of the sprite; in landscape the inverse is used, and the corners below
		// are paired the other way.
		float imageRatio = (max.x - min.x) / (max.y - min.y);

		if (orientation == Orientation.LANDSCAPE)
		{
			imageRatio = 1 / imageRatio;
		}

		rectTransform = this.GetComponent<RectTransform>();

		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);

		// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right. Portrait spans
		// corners 0 to 2, and landscape spans corners 3 to 1.
		Vector3 point1 = (orientation == Orientation.PORTRAIT) ? corners[2] : corners[1];
		Vector3 point2 = (orientation == Orientation.PORTRAIT) ? corners[0] : corners[3];

		float screenRatio = (point1.x - point2.x) / (point1.y - point2.y);
		ScreenSize = point1 - point2;

		// Shrinks whichever axis of the rect is relatively longer than the image. A 1000x1000 rect
		// (ratio 1) with image ratio 0.5 gives ScreenSize.x = 1000 * 0.5 = 500.
		if (screenRatio > imageRatio)
		{
			ScreenSize.x *= (imageRatio / screenRatio);
		}
		else
		{
			ScreenSize.y *= (screenRatio / imageRatio);
		}

		parentObject.transform.SetAsFirstSibling();

		ResetImage();
	}

	void Update()
	{
        if (!isEnabled)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            // go through every touch
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);

                // Get the boundaries of the content fitter
                var contentFitterRect = GameObject.Find("ContentFitter").GetComponent<RectTransform>();

                Vector2 localCursor;
                // Get the position relative to the panel
                RectTransformUtility.ScreenPointToLocalPointInRectangle(contentFitterRect, touch.position, Camera.main, out localCursor);

                // Out of the boundaries, so don't process it
                if (contentFitterRect.rect.xMin > localCursor.x ||
                    contentFitterRect.rect.xMax < localCursor.x ||
                    contentFitterRect.rect.yMin > localCursor.y ||
                    contentFitterRect.rect.yMax < localCursor.y)
                {
                    // A single touch outside ContentFitter skips the rest of the frame, including
                    // snap-back, pan and pinch.
                    return;
                }
            }
        }

		if (Input.GetMouseButtonDown(0))
		{
			isMousePressed = true;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			isMousePressed = false;
		}

		// With fewer than two fingers, a scale the pinch left outside 1..2.5 tweens back over 0.1
		// s. Then the image is clamped to the new pan limits.
		if (Input.touchCount < 2)
		{
			Vector3 parentScale = parentObject.transform.localScale;
			if (parentScale.x > MAX_SCALE.x || parentScale.y > MAX_SCALE.y || parentScale.x < MIN_SCALE.x || parentScale.y < MIN_SCALE.y)
			{
				parentScale.x = Mathf.Clamp(parentScale.x, MIN_SCALE.x, MAX_SCALE.x);
				parentScale.y = Mathf.Clamp(parentScale.y, MIN_SCALE.y, MAX_SCALE.y);

				DOTween.Sequence()
				                      .Append (parentObject.transform.DOScale (parentScale, .1f))
				                      .AppendCallback(() => {
											MovePosition(CropPosition(this.transform.position));
										});
			}

		}

		// One-finger panning needs isMousePressed, a moving first touch and a zoom above 1 on
		// either axis.
		if (isMousePressed && Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				if (parentObject.transform.localScale.x > MIN_SCALE.x || parentObject.transform.localScale.y > MIN_SCALE.y)
				{
					PanMovement();
				}
			}
		}

		checkForMultiTouch();
	}

	public GameObject GetZoomController()
	{
		return parentObject;
	}

	public void ApplyScale(Vector3 scale)
	{
		parentObject.transform.localScale = scale;
	}

	public void ResetImage()
	{
		// Puts the parent at the mirror of originalPos in x and y, then moves the image and circle
		// back so the image sits at originalPos whatever the parent's offset.
		parentObject.transform.position = new Vector3(originalPos.x * -1, originalPos.y * -1, originalPos.z);
		MovePosition(originalPos);
	}

	public void SetOrientation(Orientation orientation)
	{
		this.orientation = orientation;
	}

    public void SetEnabled(bool enable)
    {
        this.isEnabled = enable;
    }

	void MovePosition(Vector3 newPos)
	{
		// Shifts the image and hint circle by the same world delta, keeping the circle over the
		// same part of the picture.
		Vector3 diff = this.transform.position - newPos;
		hintCircle.transform.position -= diff;
		this.transform.position -= diff;
	}

	void checkForMultiTouch()
	{
		if (Input.touchCount != 2)
		{
			return;
		}

		Touch t0 = Input.GetTouch(0);
		Touch t1 = Input.GetTouch(1);

		if (t0.phase == TouchPhase.Moved || t1.phase == TouchPhase.Moved)
		{
			// The pivot moves to the fingers' midpoint in parentRect space while the image and
			// circle are put back at their world positions, so scaling grows around the fingers.
			Vector2 touchPos = new Vector2((t0.position.x + t1.position.x) / 2, (t0.position.y + t1.position.y) / 2);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, touchPos, Camera.main, out touchPos);

			Vector3 imagePosition = this.transform.position;
			Vector3 hintCirclePosition = hintCircle.transform.position;

			// Change point of origin to pixel point
			parentObject.transform.localPosition = touchPos;

			this.transform.position = imagePosition;
			hintCircle.transform.position = hintCirclePosition;

			curDist = t0.position - t1.position;
			// The previous spread is rebuilt from this frame's deltas; fingers going from 100 to
			// 120 apart give a step of 1.2.
			prevDist = (t0.position - t0.deltaPosition) - (t1.position - t1.deltaPosition);

			float touchDelta = curDist.magnitude / prevDist.magnitude;

			if (touchDelta != 0)
			{
				Vector3 newScale = parentObject.transform.localScale * touchDelta;
				// The pinch may reach 0.9..3.0; Update eases it back into 1..2.5 once fewer than
				// two fingers remain.
				newScale.x = Mathf.Clamp(newScale.x, MIN_SCALE.x * 0.9f, MAX_SCALE.x * 1.2f);
				newScale.y = Mathf.Clamp(newScale.y, MIN_SCALE.y * 0.9f, MAX_SCALE.y * 1.2f);

				newScale.z = 1f;
				ApplyScale(newScale);

				// Snap back to original position
				if (newScale.x <= MIN_SCALE.x && newScale.y <= MIN_SCALE.y)
				{
					// At or below 1 on both axes the image recentres instead of panning.
					ResetImage();
				}
				else
				{
					PanMovement();
				}
			}
		}
	}

	void PanMovement()
	{
		Touch touch = Input.GetTouch(0);
		Vector3 deltaDiff;

		if (Input.touchCount == 2)
		{
			// With two fingers the pan follows the average of both finger deltas.
			deltaDiff = (touch.deltaPosition + Input.GetTouch(1).deltaPosition) / 2;
		}
		else
		{
			deltaDiff = touch.deltaPosition;
		}

		// Converts the screen delta to world units by projecting the touch point and the point it
		// moved from.
		Vector3 touchDeltaPosition = Camera.main.ScreenToWorldPoint(touch.position) - Camera.main.ScreenToWorldPoint((Vector3)touch.position - deltaDiff);

		MovePosition(CropPosition(this.transform.position + touchDeltaPosition));
	}

	Vector3 CropPosition(Vector3 pos)
	{
		// The pan limit is half the visible size times the zoom beyond 1. ScreenSize.x of 500 at
		// scale 2 allows 250 either side of originalPos, and scale 1 allows none.
		float validBoundX = ScreenSize.x / 2 * (parentObject.transform.localScale.x - 1);
		float validBoundY = ScreenSize.y / 2 * (parentObject.transform.localScale.y - 1);

		pos.x = Mathf.Clamp(pos.x, originalPos.x - validBoundX, originalPos.x + validBoundX);
		pos.y = Mathf.Clamp(pos.y, originalPos.y - validBoundY, originalPos.y + validBoundY);

		return pos;
	}


}
