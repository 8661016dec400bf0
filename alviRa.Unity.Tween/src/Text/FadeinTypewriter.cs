/*
 * Reveals a TextMeshPro text by sweeping a soft-edged transparency window across it, with every
 * line laid end to end on one horizontal axis. The window is fadeinRangePercentage times the text
 * bounds width wide and moves at the bounds width divided by singleLineFadeinDuration per second.
 * Start records the component's RGB and launches FadeinProcess, which hides the text and then,
 * each frame, advances the window, moves the start and end character indices through the static
 * helpers and writes per-vertex alpha into the mesh colours. Characters behind the window are
 * opaque, characters inside it get a linear gradient, and characters ahead of it stay at 0. When
 * the sweep ends, or Stop runs, the component colour is restored with alpha 1 and its mesh is
 * flagged for rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using alviRa.Unity;

namespace alviRa.Unity.Tween.Text
{
  /// <summary>
  /// 淡入打字机。
  /// </summary>
  public class FadeinTypewriter
  {

    /// <summary>
    /// Initial fadeinRangePercentage of each new instance; 0.1 makes the soft edge one tenth of the
    /// text bounds width.
    /// </summary>
    public static readonly float defaultFadeinRangePercentage = 0.1f;
    /// <summary>
    /// Time for the window to travel a distance equal to the text bounds width; with 4 and a text
    /// 200 units wide, the window moves 50 units per second.
    /// </summary>
    public static readonly float defaultSingleLineFadeinDuration = 4f;


    /// <summary>
    /// Written into the component at the start of FadeinProcess; only the Start overloads that take
    /// a string set it, so Start() replays the last text given.
    /// </summary>
    private string text;
    /// <summary>
    /// Only RGB is kept, so an alpha of 0 left by an interrupted run is never captured; every
    /// restore uses alpha 1.
    /// </summary>
    private Vector3 initialRGB;

    /// <summary>
    /// Handle of the current FadeinProcess; Stop acts only while it reports running.
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// Read by the frame loop on every frame; while true, no time passes and no vertex is
    /// rewritten. Start does not reset it, so a paused instance also starts paused.
    /// </summary>
    public bool paused { get; private set; }
    public bool enableDebug { get; set; }
    /// <summary>
    /// True advances the sweep by Time.deltaTime, so it follows Time.timeScale; false uses
    /// Time.unscaledDeltaTime.
    /// </summary>
    public bool timeScale { get; set; }
    public TextMeshProUGUI textMeshProUGUI { get; set; }

    /// <summary>
    /// 淡入时间占单行长度的比例。
    /// </summary>
    public float fadeinRangePercentage { get; set; } = defaultFadeinRangePercentage;

    /// <summary>
    /// 单行淡入时间。
    /// </summary>
    public float singleLineFadeinDuration { get; set; } = defaultSingleLineFadeinDuration;


    /// <summary>
    /// The parameterless forms default timeScale to true and leave the component null, which Start
    /// rejects until textMeshProUGUI is set.
    /// </summary>
    public FadeinTypewriter() : this(null, true) { }
    public FadeinTypewriter(bool timeScale) : this(null, timeScale) { }
    public FadeinTypewriter(TextMeshProUGUI textMeshProUGUI) : this(textMeshProUGUI, true) { }
    public FadeinTypewriter(TextMeshProUGUI textMeshProUGUI, bool timeScale)
    {
      this.timeScale = timeScale;
      this.textMeshProUGUI = textMeshProUGUI;
    }

    public Coroutine Start()
    {
      if (textMeshProUGUI == null)
      {
        throw new Exception($"{nameof(FadeinTypewriter)}.{nameof(Start)}: 未指定 {nameof(textMeshProUGUI)}");
      }

      // Ends a previous run without restoring its colour, because the colour is read again on the
      // next line; only RGB is taken from it, so the zero alpha of that run does not carry over.
      Stop(false);

      var color = textMeshProUGUI.color;
      initialRGB = new Vector3(color.r, color.g, color.b);

      // Stored so that Stop can end this run.
      return coroutine = CoroutineStarter.Start(FadeinProcess);
    }
    public Coroutine Start(string text)
    {
      this.text = text;
      return Start();
    }
    public Coroutine Start(string text, float singleLineFadeinDuration)
    {
      this.singleLineFadeinDuration = singleLineFadeinDuration;
      return Start(text);
    }
    /// <summary>
    /// Each overload stores its value in the matching property and calls the next shorter overload,
    /// so these values persist into later Start calls.
    /// </summary>
    public Coroutine Start(string text, float fadeinRangePercentage, float singleLineFadeinDuration)
    {
      this.fadeinRangePercentage = fadeinRangePercentage;
      return Start(text, singleLineFadeinDuration);
    }
    /// <param name="textMeshProUGUI">需要开始淡入效果的文字组件</param>
    /// <param name="text">文字内容</param>
    public Coroutine Start(TextMeshProUGUI textMeshProUGUI, string text, float fadeinRangePercentage, float singleLineFadeinDuration)
    {
      // A run on the component being replaced is stopped there, so that text is shown again.
      Stop();
      this.textMeshProUGUI = textMeshProUGUI;
      return Start(text, fadeinRangePercentage, singleLineFadeinDuration);
    }

    /// <summary>
    /// Takes effect on the next frame of FadeinProcess; passedTime is kept, so Unpause resumes the
    /// sweep where it stopped.
    /// </summary>
    public void Pause()
    {
      paused = true;
    }

    public void Unpause()
    {
      paused = false;
    }

    /// <summary>
    /// Does nothing unless a run is active. With resetTextColor false the component keeps its
    /// current colour, which has alpha 0 during a run, but havePropertiesChanged still forces a
    /// rebuild that drops the per-vertex alpha edits.
    /// </summary>
    public void Stop(bool resetTextColor = true)
    {
      if (coroutine != null && coroutine.running)
      {
        coroutine.Stop();
        if (resetTextColor)
        {
          textMeshProUGUI.color = new Color(initialRGB.x, initialRGB.y, initialRGB.z, 1f);
        }
        textMeshProUGUI.havePropertiesChanged = true;
      }
    }


    /// <summary>
    /// Runs as a coroutine: one frame of setup, then one loop iteration per frame until passedTime
    /// reaches the computed duration.
    /// </summary>
    private IEnumerator FadeinProcess()
    {
      textMeshProUGUI.text = text;

      // A component alpha of 0 makes every generated vertex transparent, so characters the window
      // has not reached stay hidden; the loop only ever raises alpha.
      var color = textMeshProUGUI.color;
      color.a = 0f;
      textMeshProUGUI.color = color;

      // Waiting one frame lets the component rebuild its mesh for the new text, so the bounds and
      // textInfo read below describe it.
      yield return null;

      var bounds = textMeshProUGUI.bounds;
      var internalData = new InternalData();

      // 文字的左边界。
      internalData.meshStartX = bounds.min.x;
      // 文字的边界大小。
      var textBoundSizeX = bounds.size.x;

      // The colour arrays inside textInfo are edited in place below, and UpdateVertexData then
      // pushes the changed colors32 to the mesh.
      internalData.textInfo = textMeshProUGUI.textInfo;
      float totalMeshMaxX = 0f;

      {
        // Running sum of line lengths: lines of length 100, 80 and 60 give offsets 0, 100 and 180,
        // with a total of 240.
        // Only the first lineCount entries belong to this text; the array may be longer.
        var lineInfos = internalData.textInfo.lineInfo;
        internalData.accumulateWidthLUT = new List<float>(lineInfos.Length);
        for (int i = 0; i < internalData.textInfo.lineCount; i++)
        {
          internalData.accumulateWidthLUT.Add(totalMeshMaxX);
          totalMeshMaxX += lineInfos[i].length;
        }
      }

      // With a bounds width of 200 and a percentage of 0.1, the window is 20 units wide.
      var fadeinRangeX = textBoundSizeX * fadeinRangePercentage;

      // 文字在 X 轴上的移动速度。
      float xSpeed = textBoundSizeX / singleLineFadeinDuration;
      // 理想状态下整段文字的淡入总时长。
      var duration = (totalMeshMaxX + fadeinRangeX) / xSpeed;

      // The window starts wholly left of the text, from -20 to 0 in the example, so a character
      // begins fading only after the leading edge passes it. The duration covers the total line
      // length plus one window width: lines totalling 240, a window of 20 and a speed of 50 give
      // (240 + 20) / 50 = 5.2 seconds.
      internalData.fadeinRange = new Vector2(-fadeinRangeX, 0);

      var passedTime = 0f;

      // Fade in the characters, which is within the fadeRange.
      internalData.fadeCharStartIndex = 0;
      // Both indices start at the first character and only move forward. Characters before the
      // start index are opaque, and characters from the start index to the end index inclusive are
      // in the gradient.
      internalData.fadeCharEndIndex = 0;

      // The length of the characterInfo array bounds the forward scans in the helpers.
      internalData.textLength = internalData.textInfo.characterInfo.Length;



      // The loop ends on elapsed time alone, not on the indices reaching the last character.
      while (passedTime < duration)
      {

        if (paused)
        {
          yield return null;
          continue;
        }

        float deltaTime = timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
        float deltaX = deltaTime * xSpeed;

        passedTime += deltaTime;
        // deltaX is the distance the window moves this frame; both edges shift by the same amount,
        // so the window width stays fixed.
        internalData.fadeinRange += new Vector2(deltaX, deltaX);

        // Remembered so that the characters skipped by this frame's index update can be made
        // opaque below.
        int lastFadeCharStartIndex = internalData.fadeCharStartIndex;

        var startCharInfo = internalData.textInfo.characterInfo[internalData.fadeCharStartIndex];
        // GetLeftPosX measures the character's top-right x, so the start index moves once the
        // trailing edge is past the character's right side; invisible characters are stepped over
        // at once.
        if ((!startCharInfo.isVisible) || GetLeftPosX(startCharInfo, ref internalData) < internalData.fadeinRange.x)
        {
          UpdateFadeCharStart(internalData.fadeCharStartIndex, ref internalData);
        }

        var endCharInfo = internalData.textInfo.characterInfo[internalData.fadeCharEndIndex];
        // The end index is pushed forward once the leading edge passes the current end character's
        // top-right x.
        if ((!endCharInfo.isVisible) || GetLeftPosX(endCharInfo, ref internalData) < internalData.fadeinRange.y)
        {
          UpdateFadeCharEnd(internalData.fadeCharEndIndex, ref internalData);
        }

        // Fully visible text area.
        for (int i = 0; i < lastFadeCharStartIndex; i++)
        {
          // Every character left of the previous start index is set opaque again on every frame,
          // not only once.
          var charInfo = internalData.textInfo.characterInfo[i];
          var meshInfo = internalData.textInfo.meshInfo[charInfo.materialReferenceIndex];
          var colors32 = meshInfo.colors32;

          // vertexIndex is the first of the character's four quad vertices in the colors32 array
          // of its material.
          int j = charInfo.vertexIndex;
          colors32[j + 0].a = 255;
          colors32[j + 1].a = 255;
          colors32[j + 2].a = 255;
          colors32[j + 3].a = 255;
        }

        // Lights by the end of the previous enumerated.
        for (; lastFadeCharStartIndex < internalData.fadeCharStartIndex; lastFadeCharStartIndex++)
        {
          // Characters the start index passed this frame become opaque here; in debug mode their
          // green and blue channels are also set to full.
          var charInfo = internalData.textInfo.characterInfo[lastFadeCharStartIndex];

          if (charInfo.isVisible)
          {
            var meshInfo = internalData.textInfo.meshInfo[charInfo.materialReferenceIndex];
            var colors32 = meshInfo.colors32;
            int j = charInfo.vertexIndex;

            colors32[j + 0].a = 255;
            colors32[j + 1].a = 255;
            colors32[j + 2].a = 255;
            colors32[j + 3].a = 255;

            if (enableDebug)
            {
              colors32[j + 0].g = 255;
              colors32[j + 0].b = 255;
              colors32[j + 1].g = 255;
              colors32[j + 1].b = 255;
              colors32[j + 2].g = 255;
              colors32[j + 2].b = 255;
              colors32[j + 3].g = 255;
              colors32[j + 3].b = 255;
            }
          }
        }

        // Gradient fading.
        for (int i = internalData.fadeCharStartIndex; i <= internalData.fadeCharEndIndex; i++)
        {
          var charInfo = internalData.textInfo.characterInfo[i];
          if (charInfo.isVisible)
          {
            var meshInfo = internalData.textInfo.meshInfo[charInfo.materialReferenceIndex];
            var colors32 = meshInfo.colors32;
            int j = charInfo.vertexIndex;

            // Left and right x of the character on the combined line axis, taken at its top-left
            // and top-right vertices.
            GetLeftToRightPosX(charInfo, out float posx_TL, out float posx_TR, ref internalData);

            // Vertices 0 and 1 follow the left x, and vertices 2 and 3 follow the right x; a side
            // already behind the trailing edge is opaque, and otherwise it takes the gradient
            // value.
            if (posx_TL < internalData.fadeinRange.x)
            {
              colors32[j + 0].a = 255;
              colors32[j + 1].a = 255;

              // Debug mode paints the gradient characters red so that the window can be seen.
              if (enableDebug)
              {
                colors32[j + 0].r = 255;
                colors32[j + 1].r = 255;
                colors32[j + 0].g = 0;
                colors32[j + 1].g = 0;
                colors32[j + 0].b = 0;
                colors32[j + 1].b = 0;
              }
            }
            else
            {
              var fade = GetCharacterFading(posx_TL, ref internalData);

              colors32[j + 0].a = fade;
              colors32[j + 1].a = fade;

              if (enableDebug)
              {
                colors32[j + 0].r = 255;
                colors32[j + 1].r = 255;
                colors32[j + 0].g = 0;
                colors32[j + 1].g = 0;
                colors32[j + 0].b = 0;
                colors32[j + 1].b = 0;
              }
            }

            // The right side is written only once the leading edge has passed it; until then it
            // keeps its alpha from earlier frames, which is 0 from the initial hide.
            if (posx_TR < internalData.fadeinRange.y)
            {
              var fade = GetCharacterFading(posx_TR, ref internalData);

              colors32[j + 2].a = fade;
              colors32[j + 3].a = fade;

              if (enableDebug)
              {
                colors32[j + 2].r = 255;
                colors32[j + 3].r = 255;
                colors32[j + 2].g = 0;
                colors32[j + 3].g = 0;
                colors32[j + 2].b = 0;
                colors32[j + 3].b = 0;
              }
            }
          }
        }

        // Only vertex colours are uploaded, so no layout is recomputed while the sweep runs.
        textMeshProUGUI.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
        yield return null;
      }

      // Restoring alpha 1 and flagging a rebuild replaces all per-vertex edits with uniformly
      // opaque text.
      textMeshProUGUI.color = new Color(initialRGB.x, initialRGB.y, initialRGB.z, 1f);
      textMeshProUGUI.havePropertiesChanged = true;
    }

    /// <summary>
    /// 求指定值的淡入结果。
    /// </summary>
    private static byte GetCharacterFading(float x, ref InternalData cache)
    {
      // This is a linear ramp over the window: x at the trailing edge gives 255 and x at the
      // leading edge gives 0. With a window from 30 to 50, x = 40 gives t = 0.5, and (byte)127.5 =
      // 127. Mathf.Lerp clamps t, so points outside the window give 255 or 0.
      return (byte)(Mathf.Lerp(1, 0, (x - cache.fadeinRange.x) / (cache.fadeinRange.y - cache.fadeinRange.x)) * 255);
    }

    /// <summary>
    /// Moves the start index forward past characters whose right side is behind the trailing edge,
    /// stepping over invisible ones. A next character that straddles the edge becomes the start,
    /// and one lying wholly ahead leaves the index unchanged. Recursion stops at textLength.
    /// </summary>
    private static void UpdateFadeCharStart(int currentStartCharIndex, ref InternalData cache)
    {
      int nextStartCharIndex = currentStartCharIndex + 1;
      if (nextStartCharIndex >= cache.textLength)
      {
        return;
      }

      var nextStartCharInfo = cache.textInfo.characterInfo[nextStartCharIndex];
      if (!nextStartCharInfo.isVisible)
      {
        cache.fadeCharStartIndex = nextStartCharIndex;
        UpdateFadeCharStart(nextStartCharIndex + 1, ref cache);
        return;
      }

      GetLeftToRightPosX(nextStartCharInfo, out float left, out float right, ref cache);

      if (right < cache.fadeinRange.x)
      {
        cache.fadeCharStartIndex = nextStartCharIndex;
        UpdateFadeCharStart(cache.fadeCharStartIndex, ref cache);
        return;
      }

      if (left > cache.fadeinRange.x)
      {
        return;
      }

      cache.fadeCharStartIndex = nextStartCharIndex;
    }

    /// <summary>
    /// Moves the end index forward over each following character that the leading edge has reached
    /// on either side, stepping over invisible ones. It stops at the first character lying wholly
    /// ahead of the edge, or at textLength.
    /// </summary>
    private static void UpdateFadeCharEnd(int currentEndCharIndex, ref InternalData cache)
    {
      int nextEndCharIndex = currentEndCharIndex + 1;
      if (nextEndCharIndex >= cache.textLength)
      {
        return;
      }

      var potentialEndCharInfo = cache.textInfo.characterInfo[nextEndCharIndex];

      if (!potentialEndCharInfo.isVisible)
      {
        cache.fadeCharEndIndex = nextEndCharIndex;
        UpdateFadeCharEnd(nextEndCharIndex + 1, ref cache);
        return;
      }

      GetLeftToRightPosX(potentialEndCharInfo, out float left, out float right, ref cache);

      if (left < cache.fadeinRange.y || right < cache.fadeinRange.y)
      {
        cache.fadeCharEndIndex = nextEndCharIndex;
        UpdateFadeCharEnd(cache.fadeCharEndIndex, ref cache);
        return;
      }
    }

    /// <summary>
    /// 计算指定字母组件在目前最长一行文本中的左侧位置。
    /// </summary>
    private static float GetLeftPosX(TMP_CharacterInfo characterInfo, ref InternalData cache)
    {
      // Returns the top-right x relative to the text's left edge, plus the summed length of the
      // preceding lines. For example, a character 30 units in on the second line, after a first
      // line of length 100, sits at 130.
      return characterInfo.vertex_TR.position.x - cache.meshStartX + cache.accumulateWidthLUT[characterInfo.lineNumber];
    }

    /// <summary>
    /// 计算指定字母组件在目前最长一行文本中的左右两侧位置。
    /// </summary>
    private static void GetLeftToRightPosX(TMP_CharacterInfo characterInfo, out float left, out float right, ref InternalData cache)
    {
      // Applies the same mapping as GetLeftPosX to both top vertices, looking up the line offset
      // only once.
      float lineLength = cache.accumulateWidthLUT[characterInfo.lineNumber];

      left = characterInfo.vertex_TL.position.x - cache.meshStartX + lineLength;
      right = characterInfo.vertex_TR.position.x - cache.meshStartX + lineLength;
    }

    /// <summary>
    /// Carries the sweep state between FadeinProcess and the static helpers; it is passed by ref so
    /// that the index updates made by the helpers reach the caller.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct InternalData
    {
      /// <summary>
      /// The trailing edge is in x and the leading edge in y, both on the combined line axis.
      /// </summary>
      public Vector2 fadeinRange;
      public int textLength;
      public TMP_TextInfo textInfo;

      public int fadeCharStartIndex;
      public int fadeCharEndIndex;

      /// <summary>
      /// 整段文字的左下角 X 轴方向的最小值。
      /// </summary>
      public float meshStartX;

      /// <summary>
      /// 将每行文字的长度从第一行开始累计相加。
      /// </summary>
      public List<float> accumulateWidthLUT;
    }

  }
}
