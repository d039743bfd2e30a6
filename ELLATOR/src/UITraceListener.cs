/*
 * Trace listener that writes messages into a WPF TextBox, keeping them in a queue until a textbox
 * is assigned. Setting Target replays the queue in arrival order. Later writes are marshalled to
 * the textbox's dispatcher, so they may come from any thread.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Controls;

namespace GARVATRO
{
  /// <summary>
  /// Trace listener, which dumps the messages into a textbox
  /// </summary>
  public class UITraceListener : TraceListener
  {
    /// <summary>
    /// Null until Target is set; while it is null, writes go to the queue instead.
    /// </summary>
    private TextBox _target;
    private Queue<String> _messages;

    public UITraceListener()
    {
      _target = null;
      _messages = new Queue<String>();
    }

    public TextBox Target
    {
      get { return _target; }
      set
      {
        // Replayed synchronously on the setter's calling thread, so value must be non-null
        // whenever messages are queued.
        while (_messages.Count > 0)
        {
          value.AppendText(_messages.Dequeue());
        }
        _target = value;
      }
    }

    public override void Write(String message)
    {
      try
      {
        if (_target == null)
        {
          _messages.Enqueue(message);
          return;
        }

        // BeginInvoke schedules the append on the textbox's UI thread and returns at once;
        // exceptions raised while scheduling are swallowed.
        _target.Dispatcher.BeginInvoke(new Action(
                              () =>
                              {
                                _target.AppendText(message);
                                _target.ScrollToEnd();
                              }));
      }
      catch (Exception)
      {
      }

    }

    public override void WriteLine(String message)
    {
      try
      {
        if (_target == null)
        {
          // The "\r\n" is added here so buffered lines keep their breaks when replayed.
          _messages.Enqueue(message + "\r\n");
          return;
        }

        _target.Dispatcher.BeginInvoke(new Action(
                                      () =>
                                      {
                                        _target.AppendText(message + "\r\n");
                                        _target.ScrollToEnd();
                                      }));
      }
      catch (Exception)
      {
      }
    }
  }
}
