// Stand-in for Unity 4's collisions, not Unity's physics: axis-aligned boxes in x and y, a
// CharacterController that stops at solid faces, and the hit and trigger messages (see Host.Triggers).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Collider : Behaviour {
		// Overlaps thinner than this, such as standing on a face, do not count.
		const float Skin = 0.001f;

		public bool isTrigger;
		public Vector3 center;

		internal virtual Vector3 Extents() {
			return new Vector3();
		}

		private Vector3 Centre {
			get { return transform.position + center; }
		}

		// How far the two boxes overlap along x (axis 0) or y (axis 1); negative when apart.
		internal float Overlap(Collider other, int axis) {
			Vector3 a = Centre, b = other.Centre;
			Vector3 ea = Extents(), eb = other.Extents();
			return axis == 0 ? ea.x + eb.x - Math.Abs(a.x - b.x) : ea.y + eb.y - Math.Abs(a.y - b.y);
		}

		internal bool Touches(Collider other) {
			return Overlap(other, 0) > Skin && Overlap(other, 1) > Skin;
		}

		internal bool Ahead(Collider other, int axis, float distance) {
			Vector3 gap = other.Centre - Centre;
			return Overlap(other, 1 - axis) > Skin && (axis == 0 ? gap.x : gap.y) * distance > 0.0f;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Vector3 Extents() {
			return size * 0.5f;
		}
	}

	public class ControllerColliderHit {
		public Collider collider;
		public Vector3 moveDirection;
	}

	public class CharacterController : Collider {
		public float radius = 0.5f;
		public float height = 2.0f;
		public bool isGrounded;

		internal override Vector3 Extents() {
			return new Vector3(radius, height / 2.0f, radius);
		}

		// Moves along x, then y, each stopped at the first solid face; each collider touched gets a hit message.
		public void Move(Vector3 motion) {
			List<Collider> colliders = Host.Colliders(), hits = new List<Collider>();
			Sweep(0, motion.x, colliders, hits);
			isGrounded = Sweep(1, motion.y, colliders, hits) && motion.y < 0.0f;
			foreach(Collider hit in hits) {
				gameObject.Send("OnControllerColliderHit", new ControllerColliderHit { collider = hit, moveDirection = motion.normalized });
			}
		}

		bool Sweep(int axis, float distance, List<Collider> colliders, List<Collider> hits) {
			Collider hit = null;
			foreach(Collider other in colliders) {
				if(other.isTrigger || Owns(other.transform) || Touches(other) || !Ahead(other, axis, distance)) continue;
				float gap = Math.Max(0.0f, -Overlap(other, axis));
				if(gap < Math.Abs(distance)) {
					distance = Math.Sign(distance) * gap;
					hit = other;
				}
			}
			transform.position += axis == 0 ? new Vector3(distance, 0, 0) : new Vector3(0, distance, 0);
			if(hit != null) hits.Add(hit);
			return hit != null;
		}

		bool Owns(Transform other) {
			return other == transform || other.parent != null && Owns(other.parent);
		}
	}
}
