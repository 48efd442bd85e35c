/*
 * Holds two view helpers. MonsterCollectionCellClone wires a cloned monster collection cell so
 * that selecting a card on the clone runs the original cell's selection handler with the
 * original's defender. ATutorialView lets tutorial overlays find where a registered target sits.
 * It converts the target's corners to viewport fractions through its canvas camera and scales them
 * by the size of m_bounds.
 */
using System;
using System.Diagnostics;
using Fabric.Crashlytics;
using MelriLor.Core;
using MelriLor.Core.Collections;
using MelriLor.Localisation;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;


public class MonsterCollectionCellClone : MonoBehaviour, INUFCloneable
{
	public void UpdateClone(GameObject original, GameObject clone)
	{
		MonsterCollectionCell originalCollectionCell = original.GetComponent<MonsterCollectionCell>();
		MonsterCollectionCell cloneCollectionCell = clone.GetComponent<MonsterCollectionCell>();
        
		// The argument from the clone is ignored, and the original cell's own defender is passed
		// instead.
		cloneCollectionCell.OnCardSelected += (c2) => originalCollectionCell.OnCardSelected(originalCollectionCell.Defender);
	}
}

public abstract class ATutorialView : MonoBehaviour
{
	[SerializeField]
	RectTransform m_bounds;

	Vector3[] worldCornerCache = new Vector3[4];
	Vector2[] screenpointCache = new Vector2[4];

	protected void GetTargetRect(string targetId, out Vector2 position, out Vector2 size)
	{
		TutorialVisualTarget target = TutorialTargets.GetTarget(targetId);
		if (target == null)
		{
			DKCLog.Error("Could not find " + targetId);
			Crashlytics.RecordCustomException("NullReferenceException", $"No tutorial visual target was found: {targetId}", new StackTrace());
			position = Vector2.zero;
			// If the target is missing, the rect falls back to the origin with a 1000 by 1000
			// size, so callers still get values to place views with.
			size = Vector2.one * 1000;
			return;
		}
		RectTransform t = target.transform as RectTransform;
		t.GetWorldCorners(worldCornerCache);

		Vector2 canvasSize = m_bounds.rect.size;

		Canvas canvas = t.GetComponentInParent<Canvas>();
		if (canvas == null)
		{
			Crashlytics.RecordCustomException("NullReferenceException", $"No canvas found on target: {targetId}", new StackTrace());
			position = Vector2.zero;
			size = Vector2.one * 1000;
			return;
		}

		Camera referenceCam = canvas.worldCamera;

		// GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
		// bottom-right, so indices 0 and 2 are opposite corners.
		for (int i = 0; i < 4; i++)
		{
			Vector2 screenPos = referenceCam.WorldToViewportPoint(worldCornerCache[i]);
			screenpointCache[i] = screenPos;
		}

		position = screenpointCache[0];
		position.x *= canvasSize.x;
		position.y *= canvasSize.y;

		// Example: viewport corners (0.25, 0.5) and (0.75, 0.75) with 800 by 600 bounds give
		// position (200, 300) and size (400, 150).
		size = screenpointCache[2] - screenpointCache[0];
		size.x *= canvasSize.x;
		size.y *= canvasSize.y;
	}
}
