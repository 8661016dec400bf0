/*
 * Reveals a TextMeshPro text one character at a time at a fixed interval by raising per-vertex
 * alpha. Start fixes the text and base colour of the run, taking them from the component when they
 * are not given. TypewriteProcess then hides the text, reveals a growing prefix after each wait
 * and finally restores the colour. Text and colour are cleared after every finished or stopped
 * run, and onCompleted or onStopped is raised, followed by onFinished in both cases.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using alviRa.Unity;

namespace alviRa.Unity.Tween.Text
{
  /// <summary>
  /// 标准打字机。
  /// </summary>
  public class StandardTypewriter
  {

    private float _interval;

    /// <summary>
    /// Base colour of the current run, and null between runs; its alpha is the alpha that revealed
    /// characters receive.
    /// </summary>
    private Color? initialColor;

    /// <summary>
    /// Both waits are rebuilt together in SetInterval; timeScale picks which one the loop yields.
    /// </summary>
    private Wait wait;
    private WaitRealtime waitRealtime;

    private Coroutine coroutine;


    /// <summary>
    /// 中止时的回调。
    /// </summary>
    public event Action onStopped;


    /// <summary>
    /// 结束时的回调。
    /// </summary>
    public event Action onFinished;


    /// <summary>
    /// 完成时的回调。
    /// </summary>
    public event Action onCompleted;


    public bool paused { get; private set; }
    public bool timeScale { get; set; }

    /// <summary>
    /// 每字时间间隔。
    /// </summary>
    public float interval { get { return _interval; } set { SetInterval(value); } }
    public string text { get; set; }
    public TextMeshProUGUI textMeshProUGUI { get; set; }


    /// <summary>
    /// These constructors leave interval at 0 and both wait objects unset until interval is
    /// assigned.
    /// </summary>
    public StandardTypewriter() : this(null, true) { }
    public StandardTypewriter(bool timeScale) : this(null, timeScale) { }
    public StandardTypewriter(TextMeshProUGUI textMeshProUGUI) : this(textMeshProUGUI, true) { }
    /// <summary>
    /// timeScale stays false here, so the loop yields waitRealtime.
    /// </summary>
    public StandardTypewriter(float interval)
    {
      SetInterval(interval);
    }
    public StandardTypewriter(string text, float interval) : this(interval)
    {
      this.text = text;
    }
    public StandardTypewriter(TextMeshProUGUI textMeshProUGUI, bool timeScale)
    {
      this.timeScale = timeScale;
      this.textMeshProUGUI = textMeshProUGUI;
    }

    public Coroutine Start()
    {
      if (textMeshProUGUI == null)
      {
        throw new Exception($"{nameof(StandardTypewriter)}.{nameof(Start)}: 未指定 {nameof(textMeshProUGUI)}");
      }

      // Stop clears text and color, so the ones just passed (or those of the run being replaced) are kept.
      string keptText = text;
      Color? keptColor = initialColor;
      Stop(false);
      text = keptText;
      initialColor = keptColor;

      // Any value not supplied falls back to what the component currently shows.
      text ??= textMeshProUGUI.text;
      initialColor ??= textMeshProUGUI.color;

      return coroutine = CoroutineStarter.Start(TypewriteProcess);
    }
    public Coroutine Start(string text)
    {
      this.text = text;
      return Start();
    }
    public Coroutine Start(Color textColor)
    {
      initialColor = textColor;
      return Start();
    }
    public Coroutine Start(TextMeshProUGUI textMeshProUGUI, string text)
    {
      // A run on the component being replaced is stopped there, so that text shows its colour again.
      Stop();
      this.textMeshProUGUI = textMeshProUGUI;
      return Start(text);
    }
    public Coroutine Start(TextMeshProUGUI textMeshProUGUI, string text, Color textColor)
    {
      // Stop runs before initialColor is set because Stop clears it; the Stop inside the next
      // overload then finds nothing running.
      Stop();
      initialColor = textColor;
      return Start(textMeshProUGUI, text);
    }

    public void Pause()
    {
      paused = true;
    }

    public void Unpause()
    {
      paused = false;
    }

    public void Stop(bool resetTextColor = true)
    {
      if (coroutine != null && coroutine.running)
      {
        coroutine.Stop();
        if (resetTextColor)
        {
          textMeshProUGUI.color = initialColor.Value;
        }
        textMeshProUGUI.havePropertiesChanged = true;

        // Clearing these makes the next Start read text and colour afresh instead of reusing this
        // run's values.
        initialColor = null;
        text = null;

        onStopped?.Invoke();
        onFinished?.Invoke();
      }
    }


    private void SetInterval(float interval)
    {
      _interval = interval;
      wait = new Wait(interval);
      waitRealtime = new WaitRealtime(interval);
    }

    private IEnumerator TypewriteProcess()
    {
      textMeshProUGUI.text = text;

      textMeshProUGUI.color = initialColor.Value.SetA(0);

      // Waiting one frame lets the component rebuild its mesh, so textInfo describes the new text.
      yield return null;

      TMP_TextInfo textInfo = textMeshProUGUI.textInfo;

      int index = 0;

      while (index < textInfo.characterCount)
      {
        if (paused)
        {
          yield return null;
          continue;
        }

        // Characters before index are shown on each iteration. For "abc" the iterations show
        // nothing, then "a", then "ab", and the final colour restore shows "c".
        for (int i = 0; i < index; i++)
        {
          TMP_CharacterInfo charInfo = textInfo.characterInfo[i];

          Color32[] colors = textInfo.meshInfo[charInfo.materialReferenceIndex].colors32;

          int j = charInfo.vertexIndex;
          // A base alpha of 0.5 gives (byte)127.5 = 127.
          byte alpha = (byte)(initialColor.Value.a * 255);

          colors[j + 0].a = alpha;
          colors[j + 1].a = alpha;
          colors[j + 2].a = alpha;
          colors[j + 3].a = alpha;
        }

        textMeshProUGUI.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);

        yield return timeScale ? wait : waitRealtime;

        index++;
      }

      // Restoring the component colour and flagging a rebuild replaces the per-vertex alpha with
      // the base colour on every character.
      textMeshProUGUI.color = initialColor.Value;
      textMeshProUGUI.havePropertiesChanged = true;

      initialColor = null;
      text = null;

      onCompleted?.Invoke();
      onFinished?.Invoke();
    }

  }
}
