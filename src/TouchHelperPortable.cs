/*
 * Turns Unity's per-frame touch list into down, drag and up events by comparing it with the
 * previous frame's touches, keyed by fingerId. It also keeps an inertia vector from the latest
 * drag, which decays every frame. Instance is set in Awake and is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchHelperPortable : MonoBehaviour 
{
	Vector2 prewDrag;
	public Vector2 inertia;
	public float Fading;

	Dictionary<int, Touch> touches;

	private static TouchHelperPortable instance;
	public static TouchHelperPortable Instance
	{
		get{ return instance; }
	}
	public event System.Action<Vector2, int> OnDragEvent;
	public event System.Action<Vector2, int> OnTouchDownEvent;
	public event System.Action<Vector2, int> OnTouchUpEvent;

	void Awake()
	{
		Fading = 1;
		instance = this;
		touches = new Dictionary<int, Touch> ();
	}

	void Update()
	{
		Dictionary<int, Touch> nextFrameTouches = new Dictionary<int, Touch> ();
		foreach (var t in Input.touches) 
		{
			nextFrameTouches.Add (t.fingerId, t);
			// A finger seen for the first time raises only a down event. A drag requires the
			// finger to have been present in the previous frame as well.
			if ( !touches.ContainsKey (t.fingerId) )
			{
				OnTouchDown ( t.position, t.fingerId );
			}
			if (touches.ContainsKey (t.fingerId)) 
			{
				if ( t.deltaPosition.magnitude > 0f )
				{
					OnDrag( t.position, t.fingerId );
				}
			}
		}
		// Fingers that were present last frame but are gone now raise an up event at their last
		// known position.
		foreach (var t in touches) 
		{
			if ( GetTouchByFinger (Input.touches, t.Key) < 0 )
			{
				OnTouchUp ( t.Value.position, t.Value.fingerId );
			}
		}
		touches = nextFrameTouches;

		// Example: with Fading 1 at 60 fps, each frame removes about 1.7% of the inertia, and once
		// its magnitude falls below 0.1 it snaps to zero.
		inertia = Vector2.Lerp (inertia, Vector3.zero, Time.deltaTime * Fading);
		if (inertia.magnitude < 0.1f) 
		{
			inertia = Vector2.zero;
		}
	}

	void OnTouchUp(Vector2 pos, int id)
	{
		if (OnTouchUpEvent != null) 
		{
			OnTouchUpEvent (pos, id);
		}
	}

	void OnTouchDown(Vector2 pos, int id)
	{
		prewDrag = pos;
		if (OnTouchDownEvent != null) 
		{
			OnTouchDownEvent (pos, id);
		}
	}

	void OnDrag(Vector2 pos, int id)
	{
		// The result is the distance moved since the last down or drag event, multiplied by the
		// frame time.
		inertia = (pos - prewDrag) * Time.deltaTime;
		prewDrag = pos;
		if (OnDragEvent != null) 
		{
			OnDragEvent (pos, id);
		}
	}

	int GetTouchByFinger ( Touch[] array, int fingerId )
	{
		for (int i = 0; i < array.Length; i++) 
		{
			if ( array[i].fingerId == fingerId )
			{
				return i;
			}
		}
		return -1;
	}

	public static Vector2 MouseToGUIPosition ( Vector2 pos )
	{
		// Flips y, because screen coordinates grow upward from the bottom while GUI coordinates
		// grow downward from the top. Example: y 100 on a 1080-high screen becomes 980.
		return new Vector2 (pos.x, Screen.height - pos.y);
	}
}
