/*
 * Declares callback signatures for showing and closing modal user controls, delivering course
 * thumbnail bytes, sending chat lines and toggling waiting messages.
 */
using System.Windows.Controls;

namespace GARVATRO.Controls
{
  public delegate void CloseModalControl(UserControl ctrl, bool withoutAnimation);

  public delegate void CourseThumbRendererHandler(GARVATRO.CourseManager.CourseTreeItem item, byte[] image);

  public delegate void SendChatLineEvent(string line);

  public delegate void ShowModalControl(UserControl ctrl, bool withoutAnimation);

  public delegate void ShowWaitingHandler(bool show, string msg);
}
