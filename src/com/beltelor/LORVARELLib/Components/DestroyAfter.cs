/*
 * Destroys its game object delay seconds after Start, one second by default.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components {
  class DestroyAfter : MonoBehaviour {
    public float delay = 1f;

    void Start() {
      Destroy(gameObject, delay);
    }
  }
}
