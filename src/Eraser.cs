/*
 * Destroys any tree, rock, bush or grass object whose collider stays in this trigger, logging its
 * name.
 */
using UnityEngine;

public class Eraser : MonoBehaviour {

    public void OnTriggerStay(Collider other) {
        if (other.tag == "tree" || other.tag == "rock" || other.tag == "bush" || other.tag == "grass") {
            Destroy(other.transform.gameObject);
            Debug.Log("Collider=" + other.name);
        }
    }
}
