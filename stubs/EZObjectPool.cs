// Replacement for the EZObjectPools library: a pool makes its fixed number of inactive copies of a
// template at once and hands out a free one at a time.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools {
	public class EZObjectPool : MonoBehaviour {
		public List<GameObject> ObjectList = new List<GameObject>();

		public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediate, bool shared) {
			EZObjectPool pool = new GameObject(name).AddComponent<EZObjectPool>();
			for (int i = 0; i < size; i++) {
				GameObject copy = Instantiate(template);
				copy.SetActive(false);
				pool.ObjectList.Add(copy);
			}
			return pool;
		}

		/// <summary>Activates a free (inactive) copy at the place; false when every copy is in use.</summary>
		public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj) {
			obj = ObjectList.Find(o => !o.activeSelf);
			if (obj == null) {
				return false;
			}
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(true);
			return true;
		}
	}
}
