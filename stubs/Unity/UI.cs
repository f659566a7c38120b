// Stand-in for Unity's UI and event system: texts, input fields and pointer events.
using System.Linq;
using System.Text;

namespace UnityEngine.EventSystems {
  public class UIBehaviour : MonoBehaviour {
    protected virtual void OnDisable() {}
  }

  public interface IEventSystemHandler {}
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

  public class PointerEventData {
    public enum InputButton { Left, Right }
    public InputButton button;
  }
}

namespace UnityEngine.UI {
  public class Text : EventSystems.UIBehaviour {
    public string text = "";
  }

  public class InputField : EventSystems.UIBehaviour {
    public string text = "";
  }
}

namespace UnityEngine {
  /// <summary>
  /// The renderer: a text dump of the active objects, a line each for a text, an input field and a
  /// clickable object, indented by depth.
  /// </summary>
  public static class TextRenderer {
    public static string render() {
      var sb = new StringBuilder();
      foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToList()) render(go, 0, sb);
      return sb.ToString();
    }

    static void render(GameObject go, int depth, StringBuilder sb) {
      if (!go.activeInHierarchy) return;
      var pad = new string(' ', depth * 2);
      var input = go.GetComponent<UI.InputField>();
      if (input != null) sb.AppendLine(pad + "<" + go.name + ": " + input.text + ">");
      else if (go.GetComponent<EventSystems.IPointerClickHandler>() != null) sb.AppendLine(pad + "[" + go.name + "]");
      var text = go.GetComponent<UI.Text>();
      if (text != null && text.text != "") sb.AppendLine(pad + text.text);
      foreach (var c in go.transform.children.ToList()) render(c.gameObject, depth + 1, sb);
    }
  }
}
