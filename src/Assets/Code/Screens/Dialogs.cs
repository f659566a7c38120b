/*
 * Builds modal dialogs from a prefab under one parent. Each button, including an optional dismiss
 * button, hides and destroys its dialog before running its action. ModalDialog lays out the
 * buttons held in a These value and turns a yes/no question into a Future<bool>. ModalInputDialog
 * adds an input field whose text is handed to the clicked button's action. DialogFactory wraps a
 * pool to show one-button info messages.
 */
using System;
using System.Linq;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Dialog {
  /// <summary>Makes dialog objects over the screens; a clicked button closes its dialog first.</summary>
  public sealed class DialogPool {
    readonly Transform parent;
    readonly string prefabName;

    public DialogPool(Transform parent, string prefabName) {
      this.parent = parent;
      this.prefabName = prefabName;
    }

    public GameObject create(string text) {
      var dialog = ViewBuilder.obj(prefabName, parent);
      ViewBuilder.text("text", dialog.transform, text);
      return dialog;
    }

    public static void button(GameObject dialog, string name, Action onClick) {
      ViewBuilder.button(name, dialog.transform).onClick.subscribe(_ => {
        // The dialog is hidden and destroyed before onClick runs, so an action that opens another
        // dialog never has this one showing beside it.
        dialog.SetActive(false);
        UnityEngine.Object.Destroy(dialog);
        onClick();
      });
    }
  }

  public static class ModalDialog {
    public enum ButtonColor { GREEN, ORANGE }

    public abstract class ButtonAction {
      public abstract void run();
    }

    public sealed class BA_NoOp : ButtonAction {
      /// <summary>
      /// One shared instance for buttons with nothing to do; the private constructor keeps it the
      /// only one.
      /// </summary>
      public static readonly BA_NoOp instance = new BA_NoOp();
      BA_NoOp() {}
      public override void run() {}
    }

    public sealed class BA_Code : ButtonAction {
      readonly Action code;
      public BA_Code(Action code) { this.code = code; }
      public override void run() { code(); }
    }

    public sealed class ButtonCommonData {
      public readonly string text;
      public readonly ButtonColor color;

      public ButtonCommonData(string text, ButtonColor color) {
        this.text = text;
        this.color = color;
      }
    }

    public sealed class ButtonData {
      public readonly ButtonCommonData common;
      public readonly ButtonAction action;

      public ButtonData(ButtonCommonData common, ButtonAction action) {
        this.common = common;
        this.action = action;
      }

      public ButtonData(string text, ButtonColor color, ButtonAction action) : this(new ButtonCommonData(text, color), action) {}
      public ButtonData(string text, ButtonColor color) : this(text, color, BA_NoOp.instance) {}
    }

    /// <summary>A dialog with its buttons; with dismissable set, "dismiss" closes it and runs dismiss.</summary>
    public static void run(
      string text, These<ButtonData, ButtonData> buttons, DialogPool pool, ButtonAction dismiss,
      bool dismissable = true, Vector2 position = default(Vector2)
    ) {
      var dialog = pool.create(text);
      // Buttons from the first side come before those from the second; a side with no value adds
      // none.
      foreach (var b in buttons.thisValue.asEnum().Concat(buttons.thatValue.asEnum()))
        DialogPool.button(dialog, b.common.text, b.action.run);
      // Added after the other buttons, and like them it closes the dialog before its action runs.
      if (dismissable) DialogPool.button(dialog, "dismiss", dismiss.run);
    }

    /// <summary>Completes true with yes, false with no or a dismiss.</summary>
    public static Future<bool> ask(string text, string yes, string no, DialogPool pool) {
      // Each button closes the dialog, so the one clicked decides the result: yes completes true,
      // while no and dismiss complete false.
      return Future<bool>.async(p => run(
        text,
        F.these(
          new ButtonData(yes, ButtonColor.GREEN, new BA_Code(() => p.complete(true))),
          new ButtonData(no, ButtonColor.ORANGE, new BA_Code(() => p.complete(false)))
        ),
        pool, new BA_Code(() => p.complete(false))
      ));
    }
  }

  public static class ModalInputDialog {
    public sealed class ButtonData {
      public readonly string text;
      public readonly Fn<string, ModalDialog.ButtonAction> onClick;

      public ButtonData(string text, ModalDialog.ButtonColor color, Fn<string, ModalDialog.ButtonAction> onClick) {
        this.text = text;
        this.onClick = onClick;
      }

      public ButtonData(string text, ModalDialog.ButtonColor color) : this(text, color, _ => ModalDialog.BA_NoOp.instance) {}
    }

    /// <summary>A dialog with an input field; a button's action is made from the text typed in.</summary>
    public static void runInput(
      string title, string hint, These<ButtonData, ButtonData> buttons, DialogPool pool, ModalDialog.ButtonAction dismiss
    ) {
      var dialog = pool.create(title + "\n" + hint);
      var input = ViewBuilder.obj("input", dialog.transform).AddComponent<InputField>();
      foreach (var b in buttons.thisValue.asEnum().Concat(buttons.thatValue.asEnum()))
        DialogPool.button(dialog, b.text, () => b.onClick(input.text).run());
      // Unlike ModalDialog.run, this always adds the dismiss button.
      DialogPool.button(dialog, "dismiss", dismiss.run);
    }
  }
}

namespace Assets.Code.Screens.Factories {
  using Dialog;

  public sealed class DialogFactory {
    public readonly DialogPool pool;

    public DialogFactory(Transform canvasForeground, string dialogPrefab) { pool = new DialogPool(canvasForeground, dialogPrefab); }

    public void createShortInfo(string text, string button = "OK") {
      // Both the OK button and the dismiss button only close the dialog.
      ModalDialog.run(text, new ModalDialog.ButtonData(button, ModalDialog.ButtonColor.GREEN).thiz().t<ModalDialog.ButtonData>(), pool, ModalDialog.BA_NoOp.instance);
    }
  }
}
