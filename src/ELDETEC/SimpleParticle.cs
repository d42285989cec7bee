/*
 * Drives a UI particle that starts at its parent's local origin. Each frame it moves, grows and
 * changes alpha through its CanvasGroup, while a damping factor shrinks all three rates until its
 * lifetime runs out.
 */
using UnityEngine;

namespace ELDETEC {
	[RequireComponent (typeof (CanvasGroup))]
	public class SimpleParticle : MonoBehaviour {
		protected float lifeTime = 3.0f;
		protected Vector3 pos = Vector3.zero;
		protected Vector3 vel = Vector3.zero;
		protected float scale;
		protected float scaleVel = 1.0f;
		protected float damping = 0.99f;
		protected float velAlpha = -1.0f;
		protected CanvasGroup canvasGroup;
		protected Transform cachedTransform;

		private void Awake() {
			pos = Vector3.zero;
			canvasGroup = GetComponent<CanvasGroup>();
			cachedTransform = transform;
		}

		public void Init(Transform parent, float life, Vector3 v, float vel_alpha, float s, float s_vel, float d) {
			vel = v;
			lifeTime = life;
			velAlpha = vel_alpha;
			pos = Vector3.zero;
			scale = s;
			scaleVel = s_vel;
			canvasGroup.alpha = 1.0f;
			damping = d;
			// Damping must lie in (0, 1], so the rates only shrink or stay constant.
			Debug.Assert(damping <= 1 && 0.0f < damping);

			cachedTransform.SetParent(parent);
			cachedTransform.localPosition = Vector3.zero;	// Here at first
			cachedTransform.localScale = scale * Vector3.one;
		}
		
		private void Update() {
			lifeTime -= Time.deltaTime;

			if (lifeTime < 0) {
				// Deactivates rather than destroys, so the object remains for reuse once
				// reactivated and passed through Init again.
				gameObject.SetActive(false);
				return;
			}

			// Damping is applied per frame, so at 0.99 the rates fall to about 0.37 of their start
			// after 100 frames.
			vel *= damping;
			scaleVel *= damping;
			velAlpha *= damping;
			pos += vel * Time.deltaTime;		// Move the position
			scale += scaleVel * Time.deltaTime;
			cachedTransform.localPosition = pos;		// Apply
			canvasGroup.alpha += velAlpha * Time.deltaTime;
			cachedTransform.localScale = scale * Vector3.one;
		}
	}
}
