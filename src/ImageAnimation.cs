/*
 * Plays a sprite sequence on an Image by stepping its overrideSprite from a coroutine at a fixed
 * rate. Play stores the rate, delays, direction and loop mode, stops any run in progress and
 * starts Animate. A run finishes in End, which fires the callback once. With autoPlay, the
 * inspector settings start playback on enable, and disabling stops playback and rewinds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using DriftwoodIsland;

public class ImageAnimation : UIBehaviour {

  [SerializeField]
  public Image image;
  [SerializeField]
  private Sprite[] sprites;

  [Header("Auto Play")]
  [SerializeField]
  private bool autoPlay = false;
  [SerializeField]
  private PlayDirection direction;
  [SerializeField]
  private PlayLoop loop;
  [SerializeField]
  private float startDelay;
  [SerializeField]
  private float loopDelay;
  [SerializeField]
  private int playFps;

  public enum PlayDirection {
    FORWARD,
    REVERSE
  }

  public enum PlayLoop {
    NONE,
    LOOP,
    YOYO
  }

  int frame = 0;

  Coroutine coroutine;

  int fps = 20;
  WaitForSeconds wait = new WaitForSeconds(0.033333335f);
  bool playing = false;
  PlayDirection playDirection;
  PlayLoop playLoop;
  WaitForSeconds delayStart;
  WaitForSeconds delayLoop;
  UnityEngine.Events.UnityAction callback;

  void OnEnabled() {
    Frame = 0;
    DisplayUtil.SetNativeSizeFromSprite(image, image.sprite);
    image.SetNativeSize();
  }

  protected override void OnEnable() {
    if ( autoPlay ) {
      Play(direction, loop, null, startDelay, loopDelay, playFps);
    }
  }

  protected override void OnDisable() {
    Stop(true);
  }

  public int FrameCount {
    get { return sprites == null ? 0 : sprites.Length; }
  }

  /// <summary>
  /// Clamps to the sprite range, so with five sprites setting 7 shows frame 4. It is ignored when
  /// there are no sprites.
  /// </summary>
  public int Frame {
    get { return frame; }
    set {
      if ( sprites == null || sprites.Length == 0 ) return;
      frame = Mathf.Clamp(value, 0, sprites.Length - 1);
      image.overrideSprite = sprites[frame];
    }
  }

  public int Fps {
    get { return fps; }
    set {
      if ( fps == value ) return;
      // Kept within 1 to 60 and cached as a WaitForSeconds so each tick doesn't allocate.
      fps = Mathf.Clamp(value, 1, 60);
      wait = new WaitForSeconds(1f / fps);
    }
  }
     
  public void Play(PlayDirection direction = PlayDirection.FORWARD, PlayLoop loop = PlayLoop.NONE, UnityEngine.Events.UnityAction callback = null, float delayStart = 0f, float delayLoop = 0f, int fps = 30) {
    if ( sprites == null ) return;

    Fps = fps;

    this.delayStart = (delayStart > 0f) ? new WaitForSeconds(delayStart) : null;
    this.delayLoop = (delayLoop > 0f) ? new WaitForSeconds(delayLoop) : null;

    playDirection = direction;
    playLoop = loop;

    // Stop clears the callback, so the new one is stored after it. Rewinding uses the direction
    // just set, so reverse play starts on the last frame.
    Stop(true);

    this.callback = callback;

    // On an inactive object no coroutine starts, and End runs the callback at once.
    if ( gameObject.activeInHierarchy ) {
      coroutine = this.StartCoroutine(Animate());
      playing = true;
    }
    else {
      End();
    }
  }

  public void Stop(bool rewind) {
    callback = null;
    if ( coroutine != null ) {
      StopCoroutine(coroutine);
      coroutine = null;
    }

    playing = false;

    if (rewind ) {
      Frame = (playDirection == PlayDirection.REVERSE) ? FrameCount - 1 : 0;
    }
  }

  IEnumerator Animate() {

    int playDir = (playDirection == PlayDirection.REVERSE) ? -1 : 1;
    int frameNext = Frame;

    if ( delayStart != null ) {
      yield return delayStart;
    }

    do {

      yield return wait;

      frameNext = Frame + playDir;

      // Stepping past either end: NONE finishes, LOOP jumps back to the starting frame after any
      // loop delay, and YOYO turns around.
      if ( frameNext >= sprites.Length || frameNext < 0 ) {
        switch ( playLoop ) {
          case PlayLoop.NONE:
            End();
          break;
          case PlayLoop.LOOP:
            if ( delayLoop != null ) {
              yield return delayLoop;
            }
            Frame = (playDirection == PlayDirection.REVERSE) ? sprites.Length - 1 : 0;
            break;
          // Turns without repeating the end frame, so four sprites played forward show
          // 0,1,2,3,2,1,0,1. The loop delay applies only when turning back to the original
          // direction.
          case PlayLoop.YOYO:
            playDir *= -1;
            if ( delayLoop != null ) {
              if ( (playDir == 1 && playDirection == PlayDirection.FORWARD) || (playDir == -1 && playDirection == PlayDirection.REVERSE) ) {
                yield return delayLoop;
              }
            }
            Frame = Mathf.Clamp(Frame + playDir, 0, sprites.Length - 1);
            break;
        }
      }
      else {
        Frame = frameNext;
      }
    } while ( playing );

    coroutine = null;
  }

	void End() {

    delayStart = null;
    delayLoop = null;
    playing = false;

    if ( callback != null ) {
      callback();
      callback = null;
    }
  }

  /// <summary>
  /// With sprites null, a later Play returns at once.
  /// </summary>
  public void Destroy() {

    delayStart = null;
    delayLoop = null;
    callback = null;
    StopAllCoroutines();

    coroutine = null;
    frame = 0;
    sprites = null;
  }
}
