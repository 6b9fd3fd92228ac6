// Stand-in for the Unity engine (not rebuilt): Transform with a parent chain, so that a child's
// world position follows its parents' position, rotation and scale; RectTransform for the UI.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		private Vector3 localPos;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;
		[NonSerialized] private Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public Vector3 TransformPoint(Vector3 point) {
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 v = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}

		public void SetParent(Transform newParent) {
			SetParent(newParent, true);
		}

		/// <summary>By default the object keeps its place, turn and size in the world.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		public void Rotate(Vector3 eulers) {
			localRot = localRot * Quaternion.Euler(eulers);
		}

		/// <summary>Takes the place of the transform that AddComponent replaces.</summary>
		internal void Adopt(Transform old) {
			localPos = old.localPos;
			localRot = old.localRot;
			localScl = old.localScl;
			parentTransform = old.parentTransform;
			children = old.children;
			children.ForEach(c => c.parentTransform = this);
			if (parentTransform != null) {
				parentTransform.children[parentTransform.children.IndexOf(old)] = this;
			}
		}
	}

	public sealed class RectTransform : Transform {
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta, anchorMin, anchorMax;

		/// <summary>
		/// Only the pivot and sizeDelta shape the rect here. Unity also adds the parent's size
		/// scaled by anchorMax minus anchorMin, so the two match only when the anchors coincide.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}
}
