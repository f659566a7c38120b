/*
 * Keeps one shared console whose command list is rebuilt on every opening. show clears it and
 * raises onShow, whose handlers add commands through DConsoleRegistrar, which prefixes each name
 * with the registrar's own name. It then builds one button per command, in first-registration
 * order, under a fresh view, plus a close button. hide destroys that view.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  /// <summary>
  /// The debug console. Opening it raises onShow, whose handlers register the commands; each shows
  /// as a button named "registrar/command", and a click closes the console, runs the command and
  /// logs what it returns.
  /// </summary>
  public sealed class DConsole {
    public static readonly DConsole instance = new DConsole();

    struct Command {
      public Fn<string> label;
      public Fn<object> run;
    }

    public event Act<DConsole> onShow;
    readonly List<string> order = new List<string>();
    readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();
    GameObject view;

    DConsole() {}

    public DConsoleRegistrar registrarFor(string name) { return new DConsoleRegistrar(this, name); }

    /// <summary>A command registered again under the same name replaces the earlier one.</summary>
    internal void add(string name, Fn<string> label, Fn<object> run) {
      // A name registered again keeps its first place in the button order, and only its command is
      // replaced.
      if (!commands.ContainsKey(name)) order.Add(name);
      commands[name] = new Command { label = label, run = run };
    }

    public void show() {
      // Clearing first drops commands from handlers that have since unsubscribed from onShow, and
      // closes any view that is still open so two views never exist.
      hide();
      order.Clear();
      commands.Clear();
      if (onShow != null) onShow(this);
      view = ViewBuilder.obj("DConsole", null);
      foreach (var name in order) {
        var command = commands[name];
        var button = ViewBuilder.button(name, view.transform);
        // The label is read once, while the view is built, so it shows the value as it was when
        // the console opened.
        if (command.label != null) ViewBuilder.text("label", button.transform, command.label());
        button.onClick.subscribe(_ => {
          // Hiding before running means a command that calls show keeps the view that call builds.
          hide();
          var result = command.run();
          // A null result logs only the name, such as "DConsole: ads/reset".
          Log.info("DConsole: " + name + (result == null ? "" : " = " + result));
        });
      }
      ViewBuilder.button("DConsole/close", view.transform).onClick.subscribe(_ => hide());
    }

    public void hide() {
      if (view != null) UnityEngine.Object.Destroy(view);
      view = null;
    }
  }

  public sealed class DConsoleRegistrar {
    readonly DConsole console;
    readonly string name;

    internal DConsoleRegistrar(DConsole console, string name) {
      this.console = console;
      this.name = name;
    }

    internal void register(string commandName, Fn<string> label, Fn<object> run) {
      // A registrar named "ads" and a command "reset" give "ads/reset", which is also the button's
      // name.
      console.add(name + "/" + commandName, label, run);
    }

    /// <summary>
    /// The result is boxed to object so that it can be logged.
    /// </summary>
    public void register<A>(string commandName, Fn<A> run) { register(commandName, null, () => run()); }

    public void register(string commandName, Action run) {
      register(commandName, null, () => {
        run();
        return null;
      });
    }
  }
}

namespace com.beltelor.LORVARELLib.Components.DebugConsole.ToggleControls {
  public static class ToggleExts {
    /// <summary>Shows the value in its label; a click flips it.</summary>
    public static void registerToggle(this DConsoleRegistrar r, string name, IRxRef<bool> rx) {
      // The run returns the flipped bool, so a click logs, for example, "name = True".
      r.register(name, () => name + ": " + rx.value, () => rx.value = !rx.value);
    }
  }
}
