/*
 * Turns text into a list of growing prefixes and passes one to onUpdate per interval, leaving
 * display to the listener. Start stops any current run and builds textTokenList, either as one
 * prefix per character or, with enableRichText, through a tag parser that keeps b, i, size and
 * color tags balanced in every prefix. If the rich-text parse fails, plain per-character prefixes
 * are used instead. PlayProcess then sends the prefixes, ending with onCompleted and onFinished,
 * or with onStoped and onFinished when stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using alviRa.Unity;

namespace alviRa.Unity.Tween.Text
{
  public class Typewriter
  {

    /// <summary>
    /// Interval used by the constructors that take none.
    /// </summary>
    public static readonly float defaultInterval = 0.2f;

    /// <summary>
    /// A closing tag name must end with '&gt;' within 6 characters after the '/', so names up to 5
    /// characters long, such as color, are found.
    /// </summary>
    private static readonly int richTextEndFlagMaxLength = 6;
    /// <summary>
    /// An opening tag's '&gt;' must lie within 16 characters after the '&lt;', so its content is at
    /// most 15 characters long, as in size=24.
    /// </summary>
    private static readonly int richTextStartFlagMaxLength = 16;


    #region 变量

    private float _interval;

    /// <summary>
    /// Result array reused by Split; each call overwrites it, so its contents must be read before
    /// the next call.
    /// </summary>
    private readonly string[] splitCache = new string[2];

    /// <summary>
    /// Prefixes built by Start and sent in order by PlayProcess; there is one entry per displayed
    /// character, and tags add none.
    /// </summary>
    private readonly List<string> textTokenList = new List<string>();

    private readonly Stack<RichTextFlag> richTextStack = new Stack<RichTextFlag>();

    private Wait wait;

    /// <summary>
    /// 正在执行的协程。
    /// </summary>
    private Coroutine coroutine;

    #endregion 变量


    #region 回调

    /// <summary>
    /// 中止时的回调。
    /// </summary>
    public event Action onStoped;

    /// <summary>
    /// 结束时的回调。
    /// </summary>
    public event Action onFinished;

    /// <summary>
    /// 完成时的回调。
    /// </summary>
    public event Action onCompleted;

    /// <summary>
    /// 文字更新时的回调。
    /// </summary>
    public event Action<string> onUpdate;

    #endregion 回调


    #region 属性

    /// <summary>
    /// 每字时间间隔。
    /// </summary>
    public float interval { get { return _interval; } set { SetInterval(value); } }

    public string text { get; set; }

    public bool enableRichText { get; set; }

    #endregion 属性


    #region 构造函数

    public Typewriter()
    {
      SetInterval(defaultInterval);
    }

    public Typewriter(string text) : this()
    {
      this.text = text;
    }

    public Typewriter(float interval)
    {
      SetInterval(interval);
    }

    public Typewriter(bool enableRichText) : this()
    {
      this.enableRichText = enableRichText;
    }

    public Typewriter(string text, float interval) : this(interval)
    {
      this.text = text;
    }

    public Typewriter(string text, bool enableRichText) : this()
    {
      this.text = text;
      this.enableRichText = enableRichText;
    }

    public Typewriter(string text, float interval, bool enableRichText) : this(interval)
    {
      this.text = text;
      this.enableRichText = enableRichText;
    }

    #endregion 构造函数


    #region 公开函数

    public Coroutine Start()
    {
      // A run still going is stopped first, so only one run sends onUpdate.
      Stop();

      // Both branches clear and refill textTokenList, so prefixes from an earlier text never
      // remain.
      if (!enableRichText)
      {
        InitializeText();
      }
      else
      {
        if (!TryInitializeRichText())
        {
          // 富文本解析失败时降级处理。
          InitializeText();
        }
      }

      return coroutine = CoroutineStarter.Start(PlayProcess);
    }

    public Coroutine Start(string text)
    {
      this.text = text;
      return Start();
    }

    public Coroutine Start(string text, float interval)
    {
      this.text = text;
      SetInterval(interval);
      return Start();
    }

    public void Stop()
    {
      // Without a started, still-running coroutine, nothing happens and no event is raised.
      if (coroutine == default)
      {
        return;
      }

      if (!coroutine.running)
      {
        return;
      }

      coroutine.Stop();

      onStoped?.Invoke();
      onFinished?.Invoke();
    }

    #endregion 公开函数


    #region 私有函数

    /// <summary>
    /// The first prefix is sent without a wait before it, and one interval passes after the last
    /// prefix before onCompleted.
    /// </summary>
    private IEnumerator PlayProcess()
    {
      int index = 0;

      while (index < textTokenList.Count)
      {
        onUpdate?.Invoke(textTokenList[index]);
        index++;

        yield return wait;
      }

      onCompleted?.Invoke();
      onFinished?.Invoke();
    }

    private void SetInterval(float interval)
    {
      // Stores the interval and builds the single Wait that is yielded between prefixes.
      wait = new Wait(_interval = interval);
    }

    private void InitializeText()
    {
      if (text == default)
      {
        throw new Exception($"{nameof(Typewriter)}.{nameof(InitializeText)}: {nameof(text)} cannot be null!");
      }

      textTokenList.Clear();

      // For "abc" the list becomes "a", "ab", "abc".
      for (int i = 0, length = text.Length; i < length; i++)
      {
        textTokenList.Add(text[..(i + 1)]);
      }
    }

    private bool TryInitializeRichText()
    {
      if (text == default)
      {
        throw new Exception($"{nameof(Typewriter)}.{nameof(TryInitializeRichText)}: {nameof(text)} cannot be null!");
      }

      textTokenList.Clear();

      RichTextFlag originalRichTextFlag, curRichTextFlag;
      // The root flag has no prefix or suffix; rendering it gives all the text read so far, with
      // every open tag closed.
      originalRichTextFlag = curRichTextFlag = InitializeRichTextStack();

      int i = 0;

      while (i < text.Length)
      {
        // Any '<' that does not start a recognised tag falls through to default_ and is kept as a
        // literal character.
        if (text[i] == '<')
        {
          // index points just past '<'; a closing tag needs index < Length - 2, so that '/', a
          // name character and '>' can fit.
          int index = i + 1;

          // 匹配尾标签。
          if (index < text.Length - 2 && text[index] == '/')
          {
            index++;

            int j = index;

            for (int n = j + richTextEndFlagMaxLength; j < n; j++)
            {
              if (j >= text.Length)
              {
                break;
              }

              if (text[j] == '>')
              {
                // 完成匹配

                string endFlagString = text[index..j];

                // A closing tag that does not match the innermost open tag fails the whole parse,
                // and Start then falls back to plain per-character tokens. Names are compared in
                // lower case, as opening tags are.
                switch (endFlagString.ToLower())
                {
                  case "size":
                    // At the root, whose type matches no case, a closing tag with nothing open
                    // also fails.
                    if (curRichTextFlag.richTextType != RichTextFlag.RichTextType.Size)
                    {
                      return false;
                    }
                    break;

                  case "color":
                    if (curRichTextFlag.richTextType != RichTextFlag.RichTextType.Color)
                    {
                      return false;
                    }
                    break;

                  case "i":
                    if (curRichTextFlag.richTextType != RichTextFlag.RichTextType.Italic)
                    {
                      return false;
                    }
                    break;

                  case "b":
                    if (curRichTextFlag.richTextType != RichTextFlag.RichTextType.Boldface)
                    {
                      return false;
                    }
                    break;

                  default:
                    // 降级处理
                    goto default_;
                }

                // i moves to the '>', and continue_ then steps past it.
                i = j;

                // 向父级转移
                RichTextFlag childRichTextFlag = curRichTextFlag;
                curRichTextFlag = childRichTextFlag.parent;
                curRichTextFlag.RemoveChild(childRichTextFlag);
                // The closed child is folded into its parent's content so that later parent text
                // renders after it. Without this, "<b>x</b>y" would render as "y<b>x</b>", because
                // content is written before children.
                curRichTextFlag.Append(childRichTextFlag.ToString());

                goto continue_;
              }
            }
          }
          // 匹配首标签。
          else
          {
            int startFlagStartIndex = index;

            int j = startFlagStartIndex;
            for (int n = j + richTextStartFlagMaxLength; j < n; j++)
            {
              if (j >= text.Length)
              {
                break;
              }

              if (text[j] == '>')
              {
                // 匹配到完整的富文本标签。

                string startFlagString = text[startFlagStartIndex..j];

                // An unsupported or malformed opening tag ends the scan, and the '<' becomes a
                // literal.
                if (!CreateRichTextFlag(startFlagString, out RichTextFlag richTextFlag))
                {
                  break;
                }

                i = j;

                // The new flag becomes the innermost open tag, and the characters that follow are
                // appended to it.
                richTextFlag.SetParent(curRichTextFlag);
                curRichTextFlag.AddChild(richTextFlag);

                // 向子级转移
                curRichTextFlag = richTextFlag;

                goto continue_;
              }
            }
          }
        }

      default_:
        curRichTextFlag.Append($"{text[i]}");
        // Each literal character yields one token, the full rendering from the root; for
        // "a<b>c</b>" the tokens are "a" and "a<b>c</b>". Tags still open at that point are closed
        // in the token by their suffix.
        textTokenList.Add(originalRichTextFlag.ToString());

      continue_:
        i++;
      }

      // Reaching the end with tags still open still counts as success.
      return true;
    }

    /// <summary>
    /// 从字符串中解析出富文本标签信息（不含 "<>"）。
    /// </summary>
    private bool CreateRichTextFlag(string richTextStartFlag, out RichTextFlag richTextFlag)
    {
      if (richTextStartFlag.Length >= 1)
      {
        // The whole tag is lowered, so the rebuilt prefix is lower case too: "SIZE=24" becomes
        // "<size=24>".
        string lowerRichTextStartFlag = richTextStartFlag.ToLower();

        // Bold.
        if (lowerRichTextStartFlag == "b")
        {
          richTextFlag = new RichTextFlag("<b>", "</b>", RichTextFlag.RichTextType.Boldface);
          return true;
        }

        // Italic.
        if (lowerRichTextStartFlag == "i")
        {
          richTextFlag = new RichTextFlag("<i>", "</i>", RichTextFlag.RichTextType.Italic);
          return true;
        }

        // Only the first '=' splits, so the value may itself contain '='; a tag without '=' gets
        // null here and fails.
        var kv = Split(lowerRichTextStartFlag, '=');
        if (kv != default)
        {
          // Size.
          if (kv[0] == "size" && IsInt(kv[1]))
          {
            richTextFlag = new RichTextFlag($"<size={kv[1]}>", "</size>", RichTextFlag.RichTextType.Size);
            return true;
          }

          // Color.
          if (kv[0] == "color" && ColorUtility.TryParseHEXToRGB(kv[1], out Color _))
          {
            richTextFlag = new RichTextFlag($"<color={kv[1]}>", "</color>", RichTextFlag.RichTextType.Color);
            return true;
          }
        }
      }

      richTextFlag = default;
      return false;
    }

    /// <summary>
    /// 初始化富文本标签解析栈。
    /// </summary>
    /// <returns>
    /// 栈底的富文本标签标识类。
    /// </returns>
    private RichTextFlag InitializeRichTextStack()
    {
      // Clearing the stack and pushing a fresh root gives each parse its own tree.
      richTextStack.Clear();

      RichTextFlag root = new RichTextFlag(RichTextFlag.RichTextType.Root);
      richTextStack.Push(root);

      return root;
    }

    /// <summary>
    /// 在字符串中查找首个用于分隔的字符并在此处分割。
    /// </summary>
    private string[] Split(string str, char separator)
    {
      int length = str.Length;

      for (int i = 0; i < length; i++)
      {
        if (str[i] == separator)
        {
          splitCache[0] = str[0..i];
          // For "size=24" this yields "size" and "24".
          splitCache[1] = str[(i + 1)..^0];

          return splitCache;
        }
      }

      return default;
    }

    internal static bool IsInt(string str)
    {
      // True when every character is numeric; an empty string has no characters and returns true.
      return str.All(character => char.IsNumber(character));
    }

    /// <summary>
    /// Node of the open-tag tree; it renders as its prefix, its own content, each child in order,
    /// then its suffix. The root's prefix and suffix are null and render as nothing.
    /// </summary>
    private class RichTextFlag
    {

      public string prefix { get; private set; }
      public string suffix { get; private set; }
      public string content { get; private set; }
      public RichTextFlag parent { get; private set; }
      public RichTextType richTextType { get; private set; }

      private readonly List<RichTextFlag> childrenList = new List<RichTextFlag>();

      public RichTextFlag(RichTextType richTextType)
      {
        this.richTextType = richTextType;
      }

      public RichTextFlag(string prefix, string suffix, RichTextType richTextType)
      {
        this.prefix = prefix;
        this.suffix = suffix;
        this.richTextType = richTextType;
      }

      public void Append(string newContent)
      {
        // content starts as null, and appending to null yields just the new text.
        content += newContent;
      }

      public void SetParent(RichTextFlag richTextFlag)
      {
        parent = richTextFlag;
      }

      public void AddChild(RichTextFlag richTextFlag)
      {
        childrenList.Add(richTextFlag);
      }

      public void RemoveChild(RichTextFlag richTextFlag)
      {
        // Removal is by reference; it is used when a tag closes, just before that tag's rendering
        // is appended to the parent.
        childrenList.Remove(richTextFlag);
      }

      public override string ToString()
      {
        string childStr = "";
        foreach (var child in childrenList)
        {
          childStr += child.ToString();
        }

        return $"{prefix}{content}{childStr}{suffix}";
      }

      public enum RichTextType
      {
        Root,
        Size,
        Color,
        Italic,
        Boldface
      }
    }

    #endregion 私有函数
  }
}
