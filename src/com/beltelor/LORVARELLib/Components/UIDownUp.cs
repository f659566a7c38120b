/*
 * Tracks whether the left pointer button is held down on a UI element and exposes this as a
 * reactive value. downs counts presses so that the flag clears only on the last release. Disabling
 * resets both the count and the flag.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Components {
  public class UIDownUp : UIBehaviour, IPointerDownHandler, IPointerUpHandler {
    readonly IRxRef<bool> _isDownRx = RxRef.a(false);

    int downs;

    public IRxVal<bool> isDownRx {
      get { return _isDownRx; }
    }

    public bool isDown {
      get { return _isDownRx.value; }
    }

    public void OnPointerDown(PointerEventData eventData) {
      if (eventData.button == PointerEventData.InputButton.Left) {
        downs++;
        _isDownRx.value = true;
      }
    }

    public void OnPointerUp(PointerEventData eventData) {
      if (eventData.button == PointerEventData.InputButton.Left) {
        downs--;
        // Clamped at zero, so an extra up event cannot push the count negative. For example, two
        // downs and then one up leave downs at 1, and the element stays down.
        if (downs <= 0) {
          downs = 0;
          _isDownRx.value = false;
        }
      }
    }

    protected override void OnDisable() {
      _isDownRx.value = false;
      downs = 0;
      base.OnDisable();
    }
  }
}
