/*
 * Sends messages, questions, input prompts, editors, browsers, views, choices, reports, file
 * dialogs, background work and web page requests to one handler held in a static field. Apart from
 * QuestionYesNo, which turns the answer into a bool, each method passes its arguments unchanged
 * and either returns or discards the handler's result. All behavior therefore depends on which
 * handler was assigned last.
 */
using System.Threading;

namespace Galnevex.Library
{
  /// <summary>
  /// Static front for UI actions. Every call goes to the IController set through the IController
  /// property, which must be set before first use.
  /// </summary>
  public class Controller
  {
    /// <summary>
    /// Shared by all callers. If it is still null, any call throws a NullReferenceException.
    /// </summary>
    private static IController controller;


    public static Result Show(string message, MessageType type)
    {
      return controller.Show(message, type);
    }


    public static void Information(string message)
    {
      // The handler's Result is discarded, so callers get no answer back.
      controller.Show(message, MessageType.Information);
    }

    /// <summary>
    /// True only for a Yes answer; any other result gives false.
    /// </summary>
    public static bool QuestionYesNo(string message)
    {
      return controller.Show(message, MessageType.QuestionYesNo) == Result.Yes;
    }


    public static Result QuestionYesNoCancel(string message)
    {
      return controller.Show(message, MessageType.QuestionYesNoCancel);
    }

    public static void Warning(string message)
    {
      // Goes through Show rather than the field directly, with the same effect. The result is
      // discarded, as in Error.
      Show(message, MessageType.Warning);
    }


    public static void Error(string message)
    {
      Show(message, MessageType.Error);
    }


    public static Result Input(string text, out object output, object value = null)
    {
      // The handler must assign output. value is passed as given and defaults to null.
      return controller.Input(text, out output, value);
    }


    public static long Insert(Editor editor)
    {
      // Returns the handler's number unchanged. What it means is decided by the handler.
      return controller.Insert(editor);
    }


    public static bool Open(Editor editor)
    {
      return controller.Open(editor);
    }


    public static bool Update(Editor editor, long id)
    {
      return controller.Update(editor, id);
    }


    public static bool BrowserOpen(Browser browser, bool isDialog = false)
    {
      return controller.BrowserOpen(browser, isDialog);
    }


    public static bool ViewOpen(View view, bool isDialog)
    {
      return controller.ViewOpen(view, isDialog);
    }


    public static long Choice(Choice choice)
    {
      return controller.Choice(choice);
    }


    public static void Reports(Reports reports)
    {
      controller.Reports(reports);
    }


    public static string SaveFileBox(string title, string filter, string defaultExt, string fileName = "")
    {
      return controller.SaveFileBox(title, filter, defaultExt, fileName);
    }


    public static string OpenFileBox(string title, string filter, string defaultExt, string fileName = "")
    {
      return controller.OpenFileBox(title, filter, defaultExt, fileName);
    }


    public static void Thread(ThreadStart thread)
    {
      // This code does not choose whether the delegate runs on another thread or in the calling
      // one. The handler decides.
      controller.Thread(thread);
    }


    public static void WebBrowser(string url)
    {
      controller.WebBrowser(url);
    }


    public static void WebBrowser2(string url)
    {
      controller.WebBrowser2(url);
    }


    public static void GoToWebsite(string url)
    {
      controller.GoToWebsite(url);
    }


    /// <summary>
    /// Write-only. Setting it again replaces the handler for all later calls.
    /// </summary>
    public static IController IController
    {
      set { controller = value; }
    }


  }
}
