/*
 * Runs dialogs on the console by printing numbered choices and reading a typed number. The public
 * Show takes the options path when the args carry at least one option, and the button path
 * otherwise. The button path turns the button set into boxed DialogResult values and reuses the
 * same numbered prompt. The async variant does the same blocking work and wraps the outcome in a
 * finished task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Privito.Common.Notifying
{
    public class ConsoleDialogBox : IDialogBox
    {
        public DialogResult Show(DialogBoxArgs args, out object value)
        {
            value = null;
            // A null Options array makes this comparison false, so a null array takes the button
            // path just as an empty one does.
            if (args.Options?.Length > 0)
            {
                value = Show(args.Message, args.Options);
                return DialogResult.OK;
            }
            else
            {
                return Show(args.Message, args.Buttons);
            }
        }

        private DialogResult Show(string message, DialogButtons buttons)
        {
            Console.WriteLine(message);

            // With no buttons there is nothing to choose, so any key press counts as OK.
            if (buttons == DialogButtons.None)
            {
                Console.WriteLine("Press any key to continue...");
                Console.ReadKey();
                return DialogResult.OK;
            }

            object[] options = GetOptions(buttons);
            // The cast holds because GetOptions fills the list only with boxed DialogResult
            // values; for YesNo, typing 1 picks the second entry and returns DialogResult.No.
            return (DialogResult)Show(message, options);
        }

        private object Show(string message, object[] options)
        {
            Console.WriteLine(message);
            // Keys are zero-based positions, so three options are printed as [0], [1] and [2].
            var optionsPairs = options.Select((option, index) => new { option, index }).ToDictionary(x => x.index, x => x.option);
            foreach (var keyValuePair in optionsPairs)
            {
                Console.WriteLine($"[{keyValuePair.Key}] - {keyValuePair.Value}");
            }

            int result;
            // Keeps reading lines until one parses as an integer that is also a listed key; input
            // such as 3 with three options, or a word, is ignored and read again.
            do
            {
            }
            while (!(int.TryParse(Console.ReadLine(), out result) && optionsPairs.ContainsKey(result)));

            return optionsPairs[result];
        }

        /// <summary>
        /// Throws for any other button set. None is handled before this is reached.
        /// </summary>
        private static object[] GetOptions(DialogButtons buttons)
        {
            switch (buttons)
            {
                case DialogButtons.OK:
                    return new object[] { DialogResult.OK };
                case DialogButtons.OkNotOkCancel:
                    return new object[] { DialogResult.OK, DialogResult.No, DialogResult.Cancel };
                case DialogButtons.OKCancel:
                    return new object[] { DialogResult.OK, DialogResult.Cancel };
                case DialogButtons.YesNo:
                    return new object[] { DialogResult.Yes, DialogResult.No };
                case DialogButtons.YesNoCancel:
                    return new object[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
            }

            throw new Exception($"Unexpected {nameof(DialogButtons)}: {buttons}.");
        }

        public Task<(DialogResult, object)> ShowFromContextMenuAsync(DialogBoxArgs args)
        {
            // The console prompt blocks on the calling thread, and its outcome is wrapped in an
            // already completed task.
            var result = Show(args, out var value);
            return Task.FromResult((result, value));
        }
    }
}
