/*
 * The click forwarder component turns pointer clicks into a stream of Unit values. ViewBuilder
 * creates named GameObjects, optionally parented, with a forwarder or a Text attached.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Components.UI {
  /// <summary>Turns a pointer click on its object into onClick.</summary>
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> _onClick = new Subject<Unit>();
    public IObservable<Unit> onClick { get { return _onClick; } }

    /// <summary>
    /// Each click pushes Unit to every current subscriber and carries no click data.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) { _onClick.push(F.unit); }
  }

  /// <summary>Builds views in code: objects, buttons and texts under a parent.</summary>
  public static class ViewBuilder {
    public static GameObject obj(string name, Transform parent) {
      var go = new GameObject(name);
      // A null parent leaves the new object at the scene root.
      if (parent != null) go.transform.SetParent(parent);
      return go;
    }

    public static UIClickForwarder button(string name, Transform parent) {
      return obj(name, parent).AddComponent<UIClickForwarder>();
    }

    public static Text text(string name, Transform parent, string text = "") {
      var t = obj(name, parent).AddComponent<Text>();
      t.text = text;
      return t;
    }
  }
}
