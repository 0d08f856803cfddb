/*
 * Extension that tries to focus an input element and never lets an exception escape to the caller.
 */
using System;
using System.Windows;

namespace BRANELOR.Cyrarex.Util
{
  public static class FocusHelper
  {
    public static void TryFocus(this IInputElement element)
    {
      try
      {
        element.Focus();
      }
      catch (InvalidOperationException)
      {
        // For a UIElement, the retry is queued on the element's dispatcher instead of run at once;
        // other input elements get no retry.
        try
        {
          var uiElement = element as UIElement;
          uiElement?.Dispatcher.BeginInvoke((Action)(() => element.Focus()));
        }
        catch
        {
          // ignored
        }
      }
      catch (NullReferenceException)
      {
        // ignored
      }
      catch (Exception)
      {
        // ignored
      }
    }
  }
}
