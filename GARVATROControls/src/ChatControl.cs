/*
 * Renders a chat log in a templated WPF control and sends the user's input out through an event.
 * Lines arrive through the public add* methods, each of which builds a styled Paragraph that
 * starts with a timestamp. Chat text passes through getRunsWithSmilies, which swaps emoticon codes
 * for animated images. Finished paragraphs go through addBlock, which holds them in startupCache
 * until OnApplyTemplate has found the output box and then appends them directly. Pressing Return
 * or clicking the send button raises OnSendChatLine and echoes the line as the user's own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;

namespace GARVATRO.Controls
{
  /// <summary>
  /// The control template must supply all three named parts, because OnApplyTemplate dereferences
  /// each one without a null check.
  /// </summary>
  [TemplatePart(Name = ElementChatOutput, Type = typeof(RichTextBox))]
  [TemplatePart(Name = ElementChatInput, Type = typeof(TextBox))]
  [TemplatePart(Name = ElementChatSend, Type = typeof(Button))]
  public class ChatControl : Control
  {
    /// <summary>
    /// These constants are the only link between the code and the part names used in the control
    /// template, so a rename must be made in both places.
    /// </summary>
    private const string ElementChatOutput = "PART_ChatOutput";
    private const string ElementChatInput = "PART_ChatInput";
    private const string ElementChatSend = "PART_ChatSend";
    
    private RichTextBox rtbChat;
    private TextBox tbChat;
    private Button btSend;

    /// <summary>
    /// Raised with the trimmed input text, before the line is echoed locally; sendChatLine does
    /// nothing while no handler is attached.
    /// </summary>
    public event SendChatLineEvent OnSendChatLine;

    /// <summary>
    /// Prefix for lines from addOwnLine; if it is never set, the line starts with just ": ".
    /// </summary>
    private string _ownUsername;

    public string OwnUsername
    {
      get { return _ownUsername; }
      set { _ownUsername = value; }
    }

    /// <summary>
    /// Holds paragraphs added before the template is applied, while rtbChat is still null;
    /// OnApplyTemplate moves them into the new document in arrival order and then empties this
    /// list.
    /// </summary>
    private List<Block> startupCache = new List<Block>();

    /// <summary>
    /// The single entry point for new paragraphs, so every add* method works both before and after
    /// the template exists.
    /// </summary>
    private void addBlock(Block b)
    {
      if (rtbChat == null)
      {
        startupCache.Add(b);
      }
      else
      {
        rtbChat.Document.Blocks.Add(b);

        // Any exception from scrolling is swallowed, so a failed scroll never loses the block that
        // was just added.
        try
        {
          rtbChat.ScrollToEnd();
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Replaces the whole FlowDocument rather than removing blocks one by one, and also empties the
    /// input box; blocks still held in startupCache are left alone.
    /// </summary>
    public void Clear()
    {
      if (rtbChat != null)
      {
        rtbChat.Document = new FlowDocument();
      }

      if (tbChat != null)
      {
        tbChat.Text = "";
      }
    }

    /// <summary>
    /// The metadata override makes WPF look up the default style keyed by this type; the emoticon
    /// table is static, so it is filled only once for all instances.
    /// </summary>
    static ChatControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ChatControl), new FrameworkPropertyMetadata(typeof(ChatControl)));

      initSmilies();
    }

    /// <summary>
    /// SetResourceReference binds the style dynamically, so the lines already shown are restyled if
    /// the resource changes later.
    /// </summary>
    private Paragraph createParagraph()
    {
      Paragraph para = new Paragraph();
      para.SetResourceReference(Paragraph.StyleProperty, "ChatControlParagraph");
      return para;
    }

    /// <summary>
    /// Uses the local clock and the current culture's long time format, with the value in brackets
    /// and a trailing space.
    /// </summary>
    private Run getTimeRun()
    {
      Run run = new Run("[" + DateTime.Now.ToLongTimeString() + "] ");
      run.SetResourceReference(Run.StyleProperty, "ChatControlTimeValue");
      return run;
    }

    /// <summary>
    /// res is a resource key, not a style object; it is resolved dynamically like the paragraph
    /// style.
    /// </summary>
    private Run getStyledRun(String text, String res)
    {
      Run run = new Run(text);
      run.SetResourceReference(Run.StyleProperty, res);
      return run;
    }

    /// <summary>
    /// Formats a line the local user typed, using the own-line style keys so it can look different
    /// from lines by others.
    /// </summary>
    public void addOwnLine(String line)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(_ownUsername + ": ", "ChatControlOwnChatLineUsername"));
      
      // The list mixes text Runs with image UIElements; each kind needs its own Inlines.Add
      // overload, and an item of any other type is dropped.
      foreach (object o in getRunsWithSmilies(line, "ChatControlOwnChatLine"))
      {
        if (o is Inline)
        {
          para.Inlines.Add(o as Inline);
        }
        else if (o is UIElement)
        {
          para.Inlines.Add((UIElement)o);
        }
      }

      addBlock(para);
    }

    /// <summary>
    /// Same layout as addOwnLine, but the name comes from the caller and the other-user style keys
    /// are used.
    /// </summary>
    public void addChatLine(String user, String line)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(user + ": ", "ChatControlChatLineUsername"));

      foreach (object o in getRunsWithSmilies(line, "ChatControlChatLine"))
      {
        if (o is Inline)
        {
          para.Inlines.Add(o as Inline);
        }
        else if (o is UIElement)
        {
          para.Inlines.Add((UIElement)o);
        }
      }

      addBlock(para);
    }

    /// <summary>
    /// msg is added as a single styled run without emoticon processing.
    /// </summary>
    public void addSystemMessage(String msg)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(msg, "ChatControlSystemMessage"));

      addBlock(para);
    }



    public void addErrorMessage(String msg)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(msg, "ChatControlErrorLine"));

      addBlock(para);
    }

    /// <summary>
    /// The localised suffix is read from the application resources at call time; a missing key
    /// casts to null and leaves just the leading space.
    /// </summary>
    public void addEnterMessage(String user)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(user, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_EnteredLobby"], "ChatControlSystemMessage"));

      addBlock(para);
    }

    public void addLeaveMessage(String user)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(user, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_LeavedLobby"], "ChatControlSystemMessage"));

      addBlock(para);
    }


    /// <summary>
    /// Built from two localised fragments around a highlighted race name, for example user, Part1,
    /// race, Part2, so the translation can place text on both sides of the name.
    /// </summary>
    public void addNewRaceMessage(String user, String race)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(user, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_RaceCreatedPart1"] + " ", "ChatControlSystemMessage"));
      para.Inlines.Add(getStyledRun(race, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_RaceCreatedPart2"], "ChatControlSystemMessage"));

      addBlock(para);
    }

    /// <summary>
    /// Like addNewRaceMessage, but with no user name, so the first fragment begins the message.
    /// </summary>
    public void addClosedRaceMessage(String race)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun((string)Application.Current.Resources["Lobby_RaceClosedPart1"] + " ", "ChatControlSystemMessage"));
      para.Inlines.Add(getStyledRun(race, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_RaceClosedPart2"], "ChatControlSystemMessage"));

      addBlock(para);
    }

    public void addJoinMessage(String user)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(user, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_RaceJoined"], "ChatControlSystemMessage"));

      addBlock(para);
    }

    public void addLeaveRaceMessage(String user)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(user, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_RaceLeaved"], "ChatControlSystemMessage"));

      addBlock(para);
    }
    public void addKickMessage(String user)
    {
      Paragraph para = createParagraph();
      para.Inlines.Add(getTimeRun());
      para.Inlines.Add(getStyledRun(user, "ChatControlSystemMessageHighlight"));
      para.Inlines.Add(getStyledRun(" " + (string)Application.Current.Resources["Lobby_RaceKicked"], "ChatControlSystemMessage"));

      addBlock(para);
    }

    /// <summary>
    /// Maps an emoticon code to an image file name under Media\smilies; several codes share the
    /// same file.
    /// </summary>
    private static Dictionary<string, string> smilyDefinition = new Dictionary<string, string>();

    /// <summary>
    /// Each assignment uses the indexer, so calling this again overwrites entries instead of
    /// throwing on duplicate keys.
    /// </summary>
    private static void initSmilies()
    {
      smilyDefinition[":bang:"] = "banghead.gif";
      smilyDefinition[":grin:"] = "icon_biggrin.gif";
      smilyDefinition[":smile:"] = "icon_smile.gif";
      smilyDefinition[":wink:"] = "icon_wink.gif";
      smilyDefinition[":???:"] = "icon_confused.gif";
      smilyDefinition[":cool:"] = "icon_cool.gif";
      smilyDefinition[":cry:"] = "icon_cry.gif";
      smilyDefinition[":oops:"] = "icon_redface.gif";
      smilyDefinition[":eek:"] = "icon_eek.gif";
      smilyDefinition[":evil:"] = "icon_evil.gif";
      smilyDefinition[":sad:"] = "icon_frown.gif";
      smilyDefinition[":lol:"] = "icon_lol.gif";
      smilyDefinition[":mad:"] = "icon_mad.gif";
      smilyDefinition[":razz:"] = "icon_razz.gif";
      smilyDefinition[":roll:"] = "icon_rolleyes.gif";


      // The short forms point to the same images as the named codes above, so :) and :smile:
      // render alike.
      smilyDefinition[":)"] = "icon_smile.gif";
      smilyDefinition[":-)"] = "icon_smile.gif";
      smilyDefinition[":-?"] = "icon_confused.gif";
      smilyDefinition["8)"] = "icon_cool.gif";
      smilyDefinition["8-)"] = "icon_cool.gif";
      smilyDefinition[":o"] = "icon_eek.gif";
      smilyDefinition[":-o"] = "icon_eek.gif";
      smilyDefinition[":x"] = "icon_mad.gif";
      smilyDefinition[":-x"] = "icon_mad.gif";
      smilyDefinition[":("] = "icon_frown.gif";
      smilyDefinition[":-("] = "icon_frown.gif";
      smilyDefinition[":P"] = "icon_razz.gif";
      smilyDefinition[":-P"] = "icon_razz.gif";
      smilyDefinition[";)"] = "icon_wink.gif";
      smilyDefinition[";-)"] = "icon_wink.gif";
      smilyDefinition[":D"] = "icon_biggrin.gif";
      smilyDefinition[":-D"] = "icon_biggrin.gif";
    }

    /// <summary>
    /// Returns a list of Runs and images for one message, starting from a single run that holds the
    /// whole text. Each emoticon key is tried in turn against every text run still in the list, so
    /// one message can hold many codes of many kinds.
    /// </summary>
    private List<object> getRunsWithSmilies(String msg, String res)
    {
      List<object> runs = new List<object>();
      runs.Add(getStyledRun(msg, res));

      foreach (KeyValuePair<string, string> pair in smilyDefinition)
      {
        for (int i = 0; i < runs.Count; i++ )
        {
          // Only Runs are searched, so images that were already inserted are skipped as the index
          // moves past them.
          if (runs[i] is Run && ((Run)runs[i]).Text.Contains(pair.Key))
          {
            String rest = ((Run)runs[i]).Text;
            // The split happens at the first occurrence only; later occurrences stay in last,
            // which the loop checks on a following pass.
            String first = rest.Substring(0, rest.IndexOf(pair.Key));
            String last = rest.Substring(rest.IndexOf(pair.Key) + pair.Key.Length);
            runs.RemoveAt(i);
            // Inserting at the same index three times, last then image then first, leaves them in
            // reading order. Example: "hi :) yo" gives "hi ", the image, and " yo", with i then
            // pointing at the image.
            runs.Insert(i, getStyledRun(last, res));

            // The path is relative, so it resolves against the process's current directory. If the
            // file is absent, no image is inserted and the code simply vanishes from the text.
            FileInfo file = new FileInfo("Media\\smilies\\" + pair.Value);
            if (file.Exists)
            {
              PELLERIX.Controls.AnimatedImage img = new PELLERIX.Controls.AnimatedImage();
              Bitmap bmp = new Bitmap(file.FullName);

              img.AnimatedBitmap = bmp;
              img.Stretch = System.Windows.Media.Stretch.None;
              runs.Insert(i, img);
            }

            runs.Insert(i, getStyledRun(first, res));
          }
        }
      }

      return runs;
    }

    /// <summary>
    /// Called by WPF once the template is built; from here on addBlock writes directly to rtbChat.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      rtbChat = GetTemplateChild(ElementChatOutput) as RichTextBox;
      tbChat = GetTemplateChild(ElementChatInput) as TextBox;
      btSend = GetTemplateChild(ElementChatSend) as Button;

      tbChat.PreviewKeyDown += new KeyEventHandler(tbChat_PreviewKeyDown);
      btSend.Click += new RoutedEventHandler(btSend_Click);

      // A fresh document is created before the cached blocks are copied, so only lines held in
      // startupCache are carried over.
      rtbChat.Document = new FlowDocument();
      foreach (Block b in startupCache)
      {
        rtbChat.Document.Blocks.Add(b);
      }

      startupCache.Clear();
    }

    /// <summary>
    /// Trims the input and ignores blank or whitespace-only text. With no OnSendChatLine
    /// subscriber, the text stays in the box and is neither echoed nor cleared.
    /// </summary>
    private void sendChatLine()
    {
      if (tbChat.Text.Trim() != "" && OnSendChatLine != null)
      {
        OnSendChatLine(tbChat.Text.Trim());
        addOwnLine(tbChat.Text.Trim());
        tbChat.Text = "";
      }
    }


    private void btSend_Click(object sender, RoutedEventArgs e)
    {
      sendChatLine();
    }

    /// <summary>
    /// PreviewKeyDown sees Return before the TextBox handles it, and the event is not marked
    /// handled, so the key still reaches the box afterwards.
    /// </summary>
    private void tbChat_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return || e.Key == Key.Return)
      {
        sendChatLine();
      }
    }
  }
}
