// Stands in for the Unity engine's physics (not Unity's code): bodies that fall, move by their
// velocity and bounce off axis-aligned boxes, and the collisions that the game's scripts hear of.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic;

		// mass 1
		public void AddForce(Vector3 force){ velocity += force * Time.deltaTime; }
		/// <summary>
		/// Velocity changes at once here, while Unity's default force mode accumulates the force
		/// and applies it in the next physics step.
		/// </summary>
		public void AddForce(float x, float y, float z){ AddForce(new Vector3(x, y, z)); }
	}

	// An axis-aligned box around its object's position, sized by the scene.
	public class Collider : Component {
		public bool enabled = true;
		public Vector3 center, size;

		internal float[] Min(){ Vector3 c = transform.position + center - size * 0.5f; return new[] { c.x, c.y, c.z }; }
		internal float[] Max(){ Vector3 c = transform.position + center + size * 0.5f; return new[] { c.x, c.y, c.z }; }
	}

	public class Collision {
		public GameObject gameObject { get; internal set; }
	}

	static class Physics {
		const float gravity = -9.81f, bounce = 0.5f, friction = 0.8f, restSpeed = 1f, contact = 0.01f;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset(){ touching.Clear(); }

		internal static void Step(){
			List<Collider> cols = Engine.Live<Collider>().Where(c => c.enabled).ToList();
			List<Collider> walls = cols.Where(c => c.GetComponentInParent<Rigidbody>() == null).ToList();
			foreach(Rigidbody body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic)){
				// Gravity acts on every non-kinematic body, with no useGravity switch as Unity's
				// Rigidbody has.
				body.velocity += new Vector3(0, gravity * Time.deltaTime, 0);
				body.transform.position += body.velocity * Time.deltaTime;
				Collider own = body.GetComponent<Collider>();
				if(own != null && own.enabled)
					foreach(Collider wall in walls)
						PushOut(body, own, wall);
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			// Kinematic bodies count here too, so a kinematic body touching a static collider gets
			// OnCollisionEnter, which Unity does not send.
			foreach(Collider own in cols.Where(c => c.GetComponent<Rigidbody>() != null))
				foreach(Collider other in cols.Where(c => c.gameObject != own.gameObject && Overlap(own, c, contact))){
					if(now.Contains((other, own)))
						continue;
					now.Add((own, other));
					if(!touching.Contains((own, other)) && !touching.Contains((other, own))){
						Send(own.gameObject, other.gameObject);
						Send(other.gameObject, own.gameObject);
					}
				}
			touching = now;
		}

		static void Send(GameObject to, GameObject other){
			foreach(MonoBehaviour script in to.components.OfType<MonoBehaviour>())
				script.Send("OnCollisionEnter", new Collision { gameObject = other });
		}

		static bool Overlap(Collider a, Collider b, float margin){
			float[] aMin = a.Min(), aMax = a.Max(), bMin = b.Min(), bMax = b.Max();
			for(int i = 0; i < 3; i++)
				if(aMin[i] >= bMax[i] + margin || bMin[i] >= aMax[i] + margin)
					return false;
			return true;
		}

		// Out along the axis of least overlap; the speed into the wall becomes a smaller bounce,
		// and the speed along it is slowed.
		static void PushOut(Rigidbody body, Collider own, Collider wall){
			if(!Overlap(own, wall, 0))
				return;
			float[] aMin = own.Min(), aMax = own.Max(), bMin = wall.Min(), bMax = wall.Max();
			int axis = 0;
			float shift = float.MaxValue;
			for(int i = 0; i < 3; i++){
				float up = bMax[i] - aMin[i], down = bMin[i] - aMax[i];
				float least = up < -down ? up : down;
				if(Math.Abs(least) < Math.Abs(shift)){
					axis = i;
					shift = least;
				}
			}
			float[] pos = { body.transform.position.x, body.transform.position.y, body.transform.position.z };
			float[] vel = { body.velocity.x, body.velocity.y, body.velocity.z };
			pos[axis] += shift;
			for(int i = 0; i < 3; i++)
				if(i != axis)
					vel[i] *= friction;
			if(vel[axis] * shift < 0)
				vel[axis] = Math.Abs(vel[axis]) < restSpeed ? 0 : -vel[axis] * bounce;
			body.transform.position = new Vector3(pos[0], pos[1], pos[2]);
			body.velocity = new Vector3(vel[0], vel[1], vel[2]);
		}
	}
}
