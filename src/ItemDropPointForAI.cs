/*
 * Finds a free position inside this object's box volume where an item can be dropped. GetDropPoint
 * resolves precision and padding, measures an axis-aligned box around the item's usable box
 * colliders into _itemSize and _itemCenter, then scans a grid over the volume with physics overlap
 * checks. It returns the first cell free of Interactable-tagged colliders. The volume collider
 * stays disabled except during a scan, and ResetDropPoint disables it again and clears both flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[RequireComponent(typeof(BoxCollider))]
public class ItemDropPointForAI : MonoBehaviour
{
	[ServiceLocatorComponent(true, false)]
	private AIController _aiController;

	[SerializeField]
	private BoxCollider _dropPointCollider;

	[SerializeField, Range(0.01f, 1f)]
	private float _searchPrecision = 0.01f;

	[SerializeField, Range(0f, 1f)]
	private float _itemPadding;

	/// <summary>
	/// Filled by CreateEncapsulatingBoxCollider on each call and read by the scan; they keep the
	/// last item's values between calls.
	/// </summary>
	private Vector3? _itemSize;
	private Vector3? _itemCenter;

	public bool IsSearching { get; private set; }

	public bool IsSearched { get; private set; }

	private void Awake()
	{
		if ( _dropPointCollider == null )
		{
			TryGetComponent(out _dropPointCollider);
		}
	}

	/// <summary>
	/// Disabling keeps the volume out of physics queries and contacts until a scan turns it back
	/// on.
	/// </summary>
	private void Start()
	{
		if ( _dropPointCollider == null )
		{
			return;
		}

		_dropPointCollider.enabled = false;
	}

	private void OnDrawGizmos()
	{
		if ( _dropPointCollider == null )
		{
			return;
		}

		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(_dropPointCollider.transform.position, _dropPointCollider.size);
	}

	public bool GetDropPoint(GameObject item, out Vector3? dropPoint, float precision = 0.01f,
		float padding = 0f)
	{
		dropPoint = null;

		if ( item == null )
		{
			return false;
		}

		// Precision and padding fall back through the serialized fields and the AIController
		// before the search runs.
		return GetCollidersAndCalculateSize(item, out dropPoint, GetPrecisionValue(precision), GetPaddingValue(padding));
	}

	private bool GetCollidersAndCalculateSize(GameObject item, out Vector3? dropPoint, float precision = 0.01f,
		float padding = 0f)
	{
		dropPoint = null;

		if ( item == null )
		{
			return false;
		}

		return CreateEncapsulatingBoxCollider(item, padding, out _itemSize, out _itemCenter)
			&& TryGetAvailableDropPoint(precision, out dropPoint);
	}

	private bool TryGetAvailableDropPoint(float precision, out Vector3? dropPoint)
	{
		dropPoint = null;

		if ( _dropPointCollider == null )
		{
			return false;
		}

		if ( !_itemSize.HasValue )
		{
			return false;
		}

		if ( !_itemCenter.HasValue )
		{
			return false;
		}

		if ( _itemSize == Vector3.zero || _itemSize == null )
		{
			return false;
		}

		float itemSizeX = _itemSize.Value.x;
		float itemSizeY = _itemSize.Value.y;
		float itemSizeZ = _itemSize.Value.z;

		// An item larger than the volume on any axis cannot fit, so no scan is done.
		if ( itemSizeX > _dropPointCollider.size.x ||
			itemSizeY > _dropPointCollider.size.y ||
			itemSizeZ > _dropPointCollider.size.z )
		{
			return false;
		}

		float halfItemSizeX = itemSizeX * 0.5f;
		float halfItemSizeZ = itemSizeZ * 0.5f;
		float halfItemSizeY = itemSizeY * 0.5f;
		// Cells are spaced about half an item apart; for example, a volume x size of 4 and an item
		// x size of 1 give round((4 - 0.5) / 0.5) = 7 columns and a step of 3.5 / 7 = 0.5.
		int xIterations = Mathf.RoundToInt(( _dropPointCollider.size.x - halfItemSizeX ) / halfItemSizeX);
		int zIterations =
			Mathf.RoundToInt(( _dropPointCollider.size.z - halfItemSizeZ ) / halfItemSizeZ);
		float xStep = ( _dropPointCollider.size.x - halfItemSizeX ) / xIterations;
		float zStep = ( _dropPointCollider.size.z - halfItemSizeZ ) / zIterations;
		// Only up to five hits per cell are examined, and the buffer is cleared after each check
		// so hits from the previous cell are not counted again.
		Collider[] overlappingColliders = new Collider[5];
		// A disabled collider reports empty bounds, so it is enabled here for bounds.min to give
		// the volume's corner.
		_dropPointCollider.enabled = true;

		for ( int i = 0; i < xIterations; i++ )
		{
			for ( int j = 0; j < zIterations; j++ )
			{
				// Each cell is offset from the volume's minimum corner, with precision scaling a
				// small inset from the edge (1 * 0.01 = 0.01 in the example above), and y sits
				// half the item's height above the floor.
				Vector3 newDropPoint = _dropPointCollider.bounds.min + new Vector3(itemSizeX * precision +
																								i * xStep,
																							halfItemSizeY,
																							itemSizeZ * precision +
																								j * zStep);

				// The overlap box uses half the item size as extents and no rotation, so the check
				// is axis-aligned.
				Physics.OverlapBoxNonAlloc(newDropPoint, _itemSize.Value * 0.5f, overlappingColliders);

				bool anyInteractable = overlappingColliders.Where(itemCollider =>
								itemCollider != null)
							.Any(itemCollider => itemCollider.CompareTag("Interactable"));

				System.Array.Fill(overlappingColliders, null);

				if ( !anyInteractable )
				{
					ResetDropPoint();
					dropPoint = newDropPoint;

					return true;
				}
			}
		}

		// Reaching here leaves dropPoint null, so the method returns false.
		ResetDropPoint();

		return dropPoint != null && dropPoint != Vector3.zero;
	}

	/// <summary>
	/// Keeps only enabled, non-trigger box colliders tagged Interactable on the item or its
	/// children, and returns false for a null item or when none remain.
	/// </summary>
	private static bool TryGetBoxColliders(GameObject item, out System.Collections.Generic.List<BoxCollider> itemColliders)
	{
		itemColliders = new System.Collections.Generic.List<BoxCollider>();

		if ( item == null )
		{
			return false;
		}

		itemColliders = item.GetComponentsInChildren<BoxCollider>().ToList();
		itemColliders.RemoveAll(itemCollider => itemCollider == null
			|| !itemCollider.enabled
			|| itemCollider.isTrigger
			|| !itemCollider.CompareTag("Interactable"));

		return itemColliders != null && itemColliders.Count > 0;
	}

	private bool CreateEncapsulatingBoxCollider(GameObject item, float padding, out Vector3? size, out Vector3? center)
	{
		size = null;
		center = null;

		if ( !TryGetBoxColliders(item, out var itemColliders) )
		{
			return false;
		}

		if ( itemColliders == null ||
			itemColliders.Count <= 0 )
		{
			return false;
		}

		if ( itemColliders.Count == 1 )
		{
			var mainCollider = itemColliders[0];

			if ( mainCollider == null )
			{
				return false;
			}

			if ( !mainCollider.enabled )
			{
				return false;
			}

			if ( mainCollider.isTrigger )
			{
				return false;
			}

			// Summing the absolute world-space images of each local axis gives the world extent of
			// a rotated, scaled box; for a unit cube rotated 45 degrees about y, x and z each
			// become about 1.41.
			Vector3? scaledSize = AbsVector(mainCollider.transform.TransformVector(mainCollider.size.x, 0f, 0f))
				+ AbsVector(mainCollider.transform.TransformVector(0f, mainCollider.size.y, 0f))
				+ AbsVector(mainCollider.transform.TransformVector(0f, 0f, mainCollider.size.z));
			// Padding is added once per axis to the full size, not to each side.
			size = scaledSize + padding * Vector3.one;
			// The center stays in the collider's local space.
			center = mainCollider.center;

			return size != Vector3.zero;
		}

		// With several colliders, all eight corners of each are moved to world space and reduced
		// to one min/max box.
		List<Vector3> pointsToEncapsulate = new List<Vector3>();

		foreach ( var itemCollider in itemColliders )
		{
			if ( itemCollider == null ||
				!itemCollider.enabled ||
				itemCollider.isTrigger )
			{
				continue;
			}

			var collierColliderCenter = itemCollider.center;
			var halfItemColliderSize = itemCollider.size * 0.5f;

			var cubePointPositions = new[]
			{
				collierColliderCenter + new Vector3(-halfItemColliderSize.x, -halfItemColliderSize.y, -halfItemColliderSize.z),
				collierColliderCenter + new Vector3(-halfItemColliderSize.x, -halfItemColliderSize.y, halfItemColliderSize.z),
				collierColliderCenter + new Vector3(-halfItemColliderSize.x, halfItemColliderSize.y, -halfItemColliderSize.z),
				collierColliderCenter + new Vector3(-halfItemColliderSize.x, halfItemColliderSize.y, halfItemColliderSize.z),
				collierColliderCenter + new Vector3(halfItemColliderSize.x, -halfItemColliderSize.y, -halfItemColliderSize.z),
				collierColliderCenter + new Vector3(halfItemColliderSize.x, -halfItemColliderSize.y, halfItemColliderSize.z),
				collierColliderCenter + new Vector3(halfItemColliderSize.x, halfItemColliderSize.y, -halfItemColliderSize.z),
				collierColliderCenter + new Vector3(halfItemColliderSize.x, halfItemColliderSize.y, halfItemColliderSize.z),
			};

			foreach ( var cubePointPosition in cubePointPositions )
			{
				var localSpacePoint = itemCollider.transform.TransformPoint(cubePointPosition);
				pointsToEncapsulate.Add(localSpacePoint);
			}
		}

		var encapsulateMin = pointsToEncapsulate[0];
		var encapsulateMax = pointsToEncapsulate[0];

		foreach ( var pointToEncapsulate in pointsToEncapsulate )
		{
			encapsulateMin = Vector3.Min(encapsulateMin, pointToEncapsulate);
			encapsulateMax = Vector3.Max(encapsulateMax, pointToEncapsulate);
		}

		size = encapsulateMax - encapsulateMin + padding * Vector3.one;
		center = ( encapsulateMin + encapsulateMax ) * 0.5f;

		if ( size == null )
		{
			return false;
		}

		SetAbsoluteValues(ref size);
		// The center is expressed relative to the item's transform, while the size stays in world
		// units.
		center = item.transform.InverseTransformPoint(center.Value);

		return size != null
			&& size != Vector3.zero
			&& center != null;
	}

	private static void SetAbsoluteValues(ref Vector3? vector)
	{
		if ( !vector.HasValue )
		{
			return;
		}

		vector = AbsVector(vector.Value);
	}

	private static Vector3 AbsVector(Vector3 vector)
	{
		return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
	}

	/// <summary>
	/// Called on every scan result; turning the collider off again keeps it out of physics until
	/// the next scan.
	/// </summary>
	public void ResetDropPoint()
	{
		_dropPointCollider.enabled = false;
		IsSearching = false;
		IsSearched = false;
	}

	/// <summary>
	/// Picks the first positive value among the argument, _itemPadding and the AIController's
	/// value; without a controller it falls back to 0.01.
	/// </summary>
	private float GetPaddingValue(float padding)
	{
		return padding > 0f ? padding : _itemPadding > 0f ? _itemPadding : _aiController != null && _aiController != null
			? _aiController.DropPointItemPadding : 0.01f;
	}

	/// <summary>
	/// Only values above 0.01 count, so the default _searchPrecision of 0.01 is skipped and the
	/// AIController's value is used, or 0.5 when there is no controller.
	/// </summary>
	private float GetPrecisionValue(float precision)
	{
		return precision > 0.01f ? precision : _searchPrecision > 0.01f ? _searchPrecision : _aiController != null && _aiController != null
			? _aiController.DropPointSearchPrecision : 0.5f;
	}
}
