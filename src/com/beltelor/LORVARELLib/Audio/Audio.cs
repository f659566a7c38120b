using UnityEngine;

namespace com.beltelor.LORVARELLib.Audio {
  /// <summary>A sound clip played at a volume.</summary>
  public sealed class Audio {
    public readonly AudioClip clip;
    public Audio(AudioClip clip) { this.clip = clip; }

    public void play(AudioSource source) { source.PlayOneShot(clip); }
  }
}
