// Stands in for the engine's physics: rays along +z against the boxes of active BoxColliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 mOrigin;
		private Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			mOrigin = origin;
			mDirection = direction;
		}

		public Vector3 origin { get { return mOrigin; } }
		public Vector3 direction { get { return mDirection; } }
	}

	public struct RaycastHit
	{
		private Collider mCollider;
		private float mDistance;

		internal RaycastHit(Collider collider, float distance)
		{
			mCollider = collider;
			mDistance = distance;
		}

		public Collider collider { get { return mCollider; } }
		internal float distance { get { return mDistance; } }
	}

	public class Collider : Component
	{
		private bool mEnabled = true;

		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
	}

	public class BoxCollider : Collider
	{
		private Vector3 mCenter;
		private Vector3 mSize = Vector3.one;

		public Vector3 center { get { return mCenter; } set { mCenter = value; } }
		public Vector3 size { get { return mSize; } set { mSize = value; } }
		public Vector3 extents { get { return mSize * 0.5f; } }

		// The box in world space: centre and (positive) size.
		internal Vector3 worldCenter { get { return transform.position + Vector3.Scale(mCenter, transform.lossyScale); } }

		internal Vector3 worldSize
		{
			get
			{
				Vector3 s = Vector3.Scale(mSize, transform.lossyScale);
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}
	}

	public sealed class Physics
	{
		// Hits on active, enabled box colliders that contain the ray's x,y, nearest first (a 2-D game: nothing is behind the camera).
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy || go.layer == 2)
					continue;
				foreach (Component c in go.components)
				{
					BoxCollider box = c as BoxCollider;
					if (box == null || !box.enabled)
						continue;
					Vector3 center = box.worldCenter;
					Vector3 half = box.worldSize * 0.5f;
					Vector3 o = ray.origin;
					if (o.x < center.x - half.x || o.x > center.x + half.x || o.y < center.y - half.y || o.y > center.y + half.y)
						continue;
					hits.Add(new RaycastHit(box, center.z - half.z - o.z));
				}
			}
			// Hits come back sorted by distance here, while Unity's RaycastAll gives its hits in
			// no set order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
