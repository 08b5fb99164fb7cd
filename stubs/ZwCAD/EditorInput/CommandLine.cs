// Stand-in for the ZwCAD command line (not part of the API, internal): the typed input that the
// host program (zwcad.exe) and the Editor's prompts read in turn, and the text window they echo to.
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("zwcad")]
[assembly: InternalsVisibleTo("Program.Tests")]

namespace ZwSoft.ZwCAD.EditorInput
{
    internal static class CommandLine
    {
        internal static TextReader Input = Console.In;
        internal static TextWriter Output = Console.Out;
        /// <summary>Runs a command by name (the host sets it); false when no command has that name.</summary>
        internal static Func<string, bool> Execute = name => false;
        /// <summary>The commands running, innermost last (CMDNAMES).</summary>
        internal static readonly List<string> Running = new List<string>();
        /// <summary>Set when a prompt of the running command was answered with *Cancel* (Esc).</summary>
        internal static bool Cancelled;
        internal static bool Ended;
        private static readonly LinkedList<string> ahead = new LinkedList<string>();
        private static readonly List<string> sent = new List<string>();
        private static int column, readsAfterEnd;

        /// <summary>A new session of the host: input and output, nothing queued or running.</summary>
        internal static void Reset(TextReader input, TextWriter output)
        {
            Input = input;
            Output = output;
            ahead.Clear();
            sent.Clear();
            Running.Clear();
            Cancelled = Ended = false;
            column = readsAfterEnd = 0;
        }

        /// <summary>Input that goes before the next line (Editor.Command's arguments, the rest of a word-limited answer).</summary>
        internal static int Push(IEnumerable<string> tokens)
        {
            LinkedListNode<string> first = ahead.First;
            int n = 0;
            foreach (string t in tokens)
            {
                if (first == null) ahead.AddLast(t); else ahead.AddBefore(first, t);
                n++;
            }
            return n;
        }

        internal static void Drop(int n)
        {
            for (; n > 0 && ahead.Count > 0; n--) ahead.RemoveFirst();
        }

        /// <summary>
        /// Document.SendStringToExecute: the text as typed, a space or newline being Enter (so
        /// "_TB " is one line "_TB"); Ctrl+C (char 3) cancels nothing between commands and is
        /// dropped. It is read after the running command ends, ahead of the next input line.
        /// </summary>
        internal static void Send(string text)
        {
            List<string> parts = text.Replace("\x03", "").Replace("\r", "").Split(' ', '\n').ToList();
            if (parts[parts.Count - 1].Length == 0) parts.RemoveAt(parts.Count - 1);
            sent.AddRange(parts);
        }

        /// <summary>Between commands: what SendStringToExecute queued becomes the next input.</summary>
        internal static void TakeSent()
        {
            Push(sent);
            sent.Clear();
        }

        /// <summary>Whether input remains (false once the end of input was read and nothing is queued).</summary>
        internal static bool HasInput => ahead.Count > 0 || !Ended;

        /// <summary>The next input line; null at the end of input.</summary>
        internal static string Read()
        {
            if (ahead.Count > 0)
            {
                string s = ahead.First.Value;
                ahead.RemoveFirst();
                return s;
            }
            string line = Ended ? null : Input.ReadLine();
            if (line != null) return line.TrimEnd('\r');
            Ended = true;
            // A command that keeps prompting after the input has ended is stopped.
            if (++readsAfterEnd > 100) throw new OperationCanceledException("end of input");
            return null;
        }

        /// <summary>Shows a prompt and reads its answer, echoing it as typed.</summary>
        internal static string Ask(string prompt)
        {
            NewLine();
            Write(prompt);
            string line = Read();
            Output.WriteLine(line ?? "");
            column = 0;
            return line;
        }

        /// <summary>Writes text; a message's leading "\n" starts no empty line at the start of a line.</summary>
        internal static void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            if (column == 0 && text[0] == '\n') text = text.Substring(1);
            Output.Write(text);
            int nl = text.LastIndexOf('\n');
            column = nl < 0 ? column + text.Length : text.Length - nl - 1;
        }

        internal static void NewLine()
        {
            if (column == 0) return;
            Output.WriteLine();
            column = 0;
        }
    }
}
