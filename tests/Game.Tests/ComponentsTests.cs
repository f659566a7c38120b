using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests {
  public class ComponentsTests {
    /// <summary>
    /// Each test needs a fresh engine so objects left by another test are not found by name.
    /// </summary>
    public ComponentsTests() { Engine.reset(); }

    [Fact]
    public void destroy_after_waits_delay_seconds_from_start() {
      var d = new GameObject("temp").AddComponent<DestroyAfter>();
      d.delay = 2;
      // 1.9 s is below the delay of 2; another 0.2 s brings the total to 2.1 and passes it.
      PlayerLoop.run(1.9f);
      Assert.NotNull(GameObject.Find("temp"));
      PlayerLoop.run(0.2f);
      Assert.Null(GameObject.Find("temp"));
    }

    [Fact]
    public void ui_down_up_counts_left_presses_and_resets_on_disable() {
      var go = new GameObject("button");
      var d = go.AddComponent<UIDownUp>();
      var left = new PointerEventData();
      var right = new PointerEventData { button = PointerEventData.InputButton.Right };
      // Only left-button presses count.
      d.OnPointerDown(right);
      Assert.False(d.isDown);
      d.OnPointerDown(left);
      d.OnPointerDown(left);
      d.OnPointerUp(left);
      Assert.True(d.isDownRx.value);
      d.OnPointerUp(left);
      Assert.False(d.isDown);
      // An extra release must not drive the count below zero, so the next press registers as down.
      d.OnPointerUp(left);
      d.OnPointerDown(left);
      Assert.True(d.isDown);
      // Disabling clears the count, so one press and release after re-enabling ends up.
      go.SetActive(false);
      Assert.False(d.isDown);
      go.SetActive(true);
      d.OnPointerDown(left);
      d.OnPointerUp(left);
      Assert.False(d.isDown);
    }
  }
}
