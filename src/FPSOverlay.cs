/*
 * Shows a frame-rate readout averaged over half-second windows and coloured by threshold. OnShow
 * resets the counters and sets the colours. Update adds each frame's rate and, once the window
 * runs out, writes the average and starts a new window.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSOverlay : BaseOverlay {
  #region Private Attributes

  private float _updateInterval;

  private float _accum;
  private int _frames;
  private float _timeLeft;

  #endregion

  #region Public Attributes

  public Text counterLabel;

  #endregion

  #region Private Attributes

  private Color32 _greenColor;
  private Color32 _yellowColor;
  private Color32 _redColor;

  #endregion

  #region Protected Methods

  protected override void OnShow() {
    _updateInterval = 0.5f;
    _accum = 0;
    _frames = 0;
    _timeLeft = _updateInterval;

    _greenColor = new Color32(50, 160, 40, 255);
    _yellowColor = new Color32(190, 170, 30, 255);
    _redColor = new Color32(200, 50, 30, 255);
  }

  protected override void OnHide() {}

  #endregion

  #region Unity Methods

  private void Update() {
    _timeLeft -= Time.deltaTime;
    // Adds this frame's instantaneous rate, scaled by timeScale, so frames while paused at
    // timeScale 0 add nothing.
    _accum +=  Time.timeScale / Time.deltaTime;
    ++_frames;

    if (_timeLeft <= 0.0) {
      // For example, 15 frames at 1/30 s and timeScale 1 use up the 0.5 s window: 15 × 30 = 450,
      // and 450 / 15 = 30, which shows green.
      float fps = _accum / _frames;
      string format = string.Format("{0:F2} FPS", fps);
      counterLabel.text = format;

      // Below 22 shows red, 22 up to 26 shows yellow, and 26 or more shows green.
      if (fps < 22f) {
        this.counterLabel.SetColor(_redColor);
      } else if (fps < 26f) {
        this.counterLabel.SetColor(_yellowColor);
      } else {
        this.counterLabel.SetColor(_greenColor);
      }

      _timeLeft = _updateInterval;
      _accum = 0.0f;
      _frames = 0;
    }
  }

  #endregion
}
