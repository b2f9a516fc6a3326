/*
 * Turns a shelf a quarter turn about the world y axis each time RotateShelf is called, using a
 * fixed or randomly drawn duration. It also exposes the shelf's drop targets and an unlock flag.
 */
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class ChocolateVendingMachineShelf : MonoBehaviour, IUnlockable
{
    [SerializeField]
	private Ease _ease = Ease.Linear;
	[SerializeField]
	private float _duration = 2f;
    [SerializeField]
    private bool _randomDuration = false;
    [SerializeField]
    private float _minDuration = .9f;
    [SerializeField]
    private float _maxDuration = 1.1f;
	[SerializeField]
	private List<FinalProductDropItemTarget> _dropTargets = new List<FinalProductDropItemTarget>();

	public List<FinalProductDropItemTarget> DropTargets => _dropTargets;
	public bool IsRotating { get; private set; }
	public bool IsUnlocked { get; set; }

	public void RotateShelf()
	{
		// Calls made while a turn is running are dropped, not queued. IsRotating clears in the
		// tween's completion callback.
		if (IsRotating) { return; }
		IsRotating = true;
		var newRotation = transform.rotation.eulerAngles;
		newRotation.y += 90f;
		// With _randomDuration set, the time is drawn from [_minDuration, _maxDuration], which
		// defaults to 0.9 to 1.1 seconds.
		var duration = _randomDuration ? UnityEngine.Random.Range(_minDuration, _maxDuration) : _duration;
		transform.DORotate(newRotation, duration).SetEase(_ease).OnComplete(() => { IsRotating = false; });
	}
}
