/*
 * Starts the parent scroll view at the top, then pins it left each frame and clamps its vertical
 * position between 0 and 1.
 */
using System;
using UnityEngine;

public class InspectorDebugController : MonoBehaviour
{
	private void Start ()
	{
		GetComponentInParent<UnityEngine.UI.ScrollRect>().normalizedPosition = new Vector2(0, 1);
	}
	
	private void Update()
	{
		GetComponentInParent<UnityEngine.UI.ScrollRect>().normalizedPosition = new Vector2(0, Math.Max(Math.Min(GetComponentInParent<UnityEngine.UI.ScrollRect>().normalizedPosition.y, 1), 0));
	}
}
