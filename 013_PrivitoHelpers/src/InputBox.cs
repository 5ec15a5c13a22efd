/*
 * Prompt wrappers over DialogBox.Prompt, where a missing title or default text becomes an empty
 * string.
 */
using System.Collections.Generic;
using Privito.Common.Notifying;

namespace Privito.Helpers {
  public static class InputBox {
    public static string Show(string message) {
      return InputBox.Show(message, string.Empty);
    }
    public static string Show(string message, string title) {
      return InputBox.Show(message, title, string.Empty);
    }
    public static string Show(string message, string title, string @default) {
      return DialogBox.Prompt(message, title, @default);
    }

    public static bool Show<T>(string message, out T value) {
      // Returns whether the prompt produced a value; the value itself comes back through the out
      // parameter.
      return DialogBox.Prompt(message, out value);
    }
    public static T Show<T>(string message) {
      return DialogBox.Prompt<T>(message);
    }
    public static T Show<T>(string message, IEnumerable<T> options) {
      // Prompts for a choice among the given options.
      return DialogBox.Prompt(message, options);
    }
  }
}
