/*
 * Sets the object's Y rotation to the given angle times multiplier.
 */
using UnityEngine;

public class RotatingGear : MonoBehaviour {
    public float multiplier;

    public void rotate(float angle) {
        transform.rotation = Quaternion.Euler(0, angle * multiplier, 0);
    }
}
