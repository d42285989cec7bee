/*
 * Gives a component one shared instance: Awake registers it, and Instance finds the live component
 * of the type in the scene when none is registered yet or the registered one was destroyed.
 */
using UnityEngine;

namespace ELDETEC
{
	//! MonoBehaviour用シングルトン基底クラス
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				// Unity's null also covers a destroyed instance, which is then looked up again.
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				return instance;
			}
		}

		protected virtual void Awake()
		{
			instance = this as T;
		}
	}
}
