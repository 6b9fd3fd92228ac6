using UnityEngine;
// this component only exists to mark this graphics component to be ignored by raycasting (not receive a raycast)
public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter {
    /// <summary>
    /// Always returning false keeps this graphic from blocking taps to what lies under it.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
        return false;
    }
}
