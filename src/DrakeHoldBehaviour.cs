/*
 * Carries an entity by moving its pickable child onto a bind transform on the character and hiding
 * the entity object, then puts it back on release or death. HoldAction records the child's
 * original parent and local pose so that UnBind can restore them. Entity and action are set
 * together by Hold and cleared together after each release or death.
 */
using System;
using UnityEngine;

public class DrakeHoldBehaviour : DrakeAnimationBehaviour, IDrakeRagdollBehaviour
{
	public ICarryableEntity entity { get; private set; }
	public HoldAction action { get; private set; }

	public void Hold(ICarryableEntity entity, bool instant, bool bind)
	{
		this.entity = entity;

		// Instant holds set the carry type, the holding flag and full weight on layer 1 at once;
		// the pickup behaviour calls Hold with instant false and ramps these itself.
		if (instant)
		{
			animator.SetFloat(settings.carryType, context.GetCarryType(entity.data.type));
			animator.SetBool(settings.holding, true);
			animator.SetLayerWeight(1, 1f);
		}

		if (bind)
		{
			if (entity.carryableObject)
			{
				action = new HoldAction(entity.carryableObject);
			}
			else
			{
				throw new InvalidOperationException(entity + " Needs a child that can be picked up");
			}

			action.Bind(GetBind(entity.data.type), true);

			// The child has already been reparented under the character, so deactivating the
			// entity object leaves the carried model visible.
			entity.gameObject.SetActive(false);
		}
	}

	public void Release(ICarryableEntity entity, Vector3? point)
	{
		if (IsHolding(entity))
		{
			if (point.HasValue)
			{
				entity.MoveTo(point.Value);
			}

			// Keeps only the character's yaw, so the released entity stands upright facing the
			// same way as the character.
			entity.transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
			entity.gameObject.SetActive(true);
			action.UnBind(action.parent, true);
		}
		else
		{
			Debug.LogWarning("Cannot release entity that isn't being held!");
		}

		Clear();
	}

	public bool IsHolding(ICarryableEntity entity)
	{
		// action is tested through HoldAction's implicit bool operator, which is true whenever it
		// is not null.
		return action && entity != null && this.entity == entity;
	}

	public override void OnDeath(PuzzleTileType type)
	{
		if (entity != null && action)
		{
			entity.gameObject.SetActive(true);

			Explosive explosive = entity as Explosive;
			// An explosive is reparented keeping its world pose and is then shot; any other entity
			// gets its original local pose back and is removed from the entities manager.
			if (explosive)
			{
				action.UnBind(action.parent, false);
				explosive.Shot();
			}
			else
			{
				action.UnBind(action.parent, true);
				PuzzleEntitiesManager.instance.RemoveItem(entity as PuzzleEntity);
			}
		}

		Clear();
	}

	/// <summary>
	/// Gong maps to gunBind; Explosive and every other type use barrelBind.
	/// </summary>
	private Transform GetBind(PuzzleTileType type)
	{
		switch (type)
		{
			case PuzzleTileType.Explosive:
				return context.barrelBind;
			case PuzzleTileType.Gong:
				return context.gunBind;
			default:
				return context.barrelBind;
		}
	}

	private void Clear()
	{
		entity = null;
		action = null;
	}

	public class HoldAction
	{
		public readonly Transform child;
		public readonly Transform parent;
		public readonly Vector3 childPosition;
		public readonly Quaternion childRotation;

		public HoldAction(Transform child)
		{
			this.child = child;
			parent = child.parent;
			childPosition = child.localPosition;
			childRotation = child.localRotation;
		}

		public void Bind(Transform transform, bool resetPosition)
		{
			child.SetParent(transform, true);

			if (resetPosition)
			{
				child.localPosition = Vector3.zero;
				child.localRotation = Quaternion.identity;
			}
		}

		public void UnBind(Transform transform, bool resetPosition)
		{
			child.SetParent(transform, true);

			if (resetPosition)
			{
				child.localPosition = childPosition;
				child.localRotation = childRotation;
			}
		}

		/// <summary>
		/// Lets callers write `if (action)` as a null test.
		/// </summary>
		public static implicit operator bool(HoldAction action)
		{
			return action != null;
		}
	}
}
