/*
 * Declares an empty component that derives from SingletonMonoBehaviour of itself.
 */
using UnityEngine;

namespace ELDETEC {
	public class SimpleParticleFactory : SingletonMonoBehaviour<SimpleParticleFactory> {

	}
}
