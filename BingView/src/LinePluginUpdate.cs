/*
 * Declares another delegate with the standard sender and EventArgs event signature.
 */
using System;

namespace GARVATRO.BingView
{
  public delegate void LinePluginUpdate(object sender, EventArgs e);
}
