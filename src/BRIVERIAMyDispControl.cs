/*
 * Declares a delegate type for handlers that take an integer mode value.
 */
#region Using

using System.Windows;
using Microsoft.Win32;

#endregion

namespace TaichiHome.Controls
{
  public delegate void ModeChangeHandler(int mode);

}
