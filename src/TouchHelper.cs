/*
 * Each frame compares Input.touches with last frame's touches by finger id and raises touch-down,
 * drag and touch-up events, while keeping a decaying drag vector in inertia. Instance points to
 * the last TouchHelper whose Awake ran.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TouchHelper : MonoBehaviour {

	Vector2 prewDrag;
	public Vector2 inertia;
	public float Fading;
	private Dictionary<int, Touch> touches;

	public event Action<Vector2, int> OnTouchDownEvent;
	public event Action<Vector2, int> OnTouchUpEvent;
	public event Action<Vector2, int> OnDragEvent;

	void Awake()
	{
		Fading = 1;
		instance = this;
		touches = new Dictionary<int, Touch>();
	}

	private static TouchHelper instance;
	public static TouchHelper Instance
	{
		get
		{
			return instance;
		}
	}

	void Update()
	{
		Dictionary<int, Touch> localTouches = new Dictionary<int, Touch>();

        foreach (Touch touch in Input.touches)
        {
            localTouches.Add(touch.fingerId, touch);
            if (!touches.ContainsKey(touch.fingerId))
            {
                OnTouchDown(touch.position, touch.fingerId);
            }
            else if (touches.ContainsKey(touch.fingerId) && touch.deltaPosition.magnitude > 0)
            {
                OnDrag(touch.position, touch.fingerId);
            }
        }

        // Fingers present last frame but gone now raise touch-up with their last recorded
        // position; the dictionary is then replaced by this frame's touches.
        foreach (KeyValuePair<int, Touch> touch in touches)
        {
            if (GetTouchByFinger(Input.touches, touch.Key) < 0)
                OnTouchUp(touch.Value.position, touch.Value.fingerId);
        }
		
		touches = localTouches;

		// Decays toward zero at a rate scaled by Fading, and snaps to zero once its length falls
		// below 0.1.
		inertia = Vector2.Lerp(inertia, Vector2.zero, Time.deltaTime * Fading);
		if (inertia.magnitude < 0.1f)
		{
			inertia = Vector2.zero;
		}
	}

    private void OnTouchUp(Vector2 pos, int id)
	{
		if (OnTouchUpEvent != null) OnTouchUpEvent(pos,id);
	}

	private void OnTouchDown(Vector2 pos, int id)
	{
		prewDrag = pos;
		if (OnTouchDownEvent != null) OnTouchDownEvent(pos, id);
	}

	private void OnDrag(Vector2 pos, int id)
	{			
		// Inertia is the movement since the previous touch position, scaled by frame time.
		inertia = (pos - prewDrag) * Time.deltaTime;
		prewDrag = pos;
		if (OnDragEvent != null) OnDragEvent(pos, id);
	}

	private int GetTouchByFinger(Touch[] array,int fingerId)	
	{
		for (int i = 0; i < array.Length; i++) 
		{
			if (array [i].fingerId == fingerId) 
			{
				return i;
			}
		}
		return -1;
	}
    
	public static Vector2 MouseToGUIPosition(Vector2 pos)
	{
		// Flips y from the bottom-left screen origin to the top-left GUI origin, e.g. height 800
		// and y 100 give 700.
		return new Vector2(pos.x, Screen.height - pos.y);
	}
}
