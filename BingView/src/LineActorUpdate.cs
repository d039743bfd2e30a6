/*
 * Declares a delegate with the standard sender and EventArgs event signature.
 */
using System;

namespace GARVATRO.BingView
{
  public delegate void LineActorUpdate(object sender, EventArgs e);
}
