/*
 * Tracks the names of objects whose collider name contains "wall" and that this foot touched from
 * above, dropping a name when that contact ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FootEntity : MonoBehaviour {
    public PlayerEntity own;
    List<string> colls = new List<string>();

    private void OnCollisionEnter(Collision collision) {
        if (collision.collider.name.Contains("wall")) {
            // Only the first contact point is compared, so a foot above it counts as standing on
            // the wall.
            if (transform.position.y > collision.contacts[0].point.y) {
                colls.Add(collision.gameObject.name);
            }
        }
    }

    private void OnCollisionExit(Collision collision) {
        // Remove takes out one matching entry.
        if (colls.Contains(collision.gameObject.name)) {
            colls.Remove(collision.gameObject.name);
        }
    }

    private void OnCollisionStay(Collision collision) {
    }
}
