/*
 * Runs the game in a 60 by 40 tmux pane whose working folder is a new temporary directory, and
 * reaches it only through tmux. Keys sends tmux key names, and Screen captures the pane as text.
 * The WaitFor methods poll that capture until a condition holds, or fail with the last screen.
 * Cell turns a captured frame into field cell numbers, and Dispose kills the session and deletes
 * the folder.
 */
using System.Diagnostics;
using Xunit;

namespace Змейка.Tests
{
    // Runs the built game in its own detached tmux session, as a person runs it in a terminal.
    sealed class Terminal : IDisposable
    {
        /// <summary>
        /// The GUID keeps sessions of tests running at the same time apart.
        /// </summary>
        readonly string name = "snake-" + Guid.NewGuid().ToString("N");
        public readonly string Folder = Directory.CreateTempSubdirectory("snake-").FullName;
        public string ScoreFile => Path.Combine(Folder, "bin", "Score.txt");

        public Terminal() => Start();

        /// <summary>
        /// LANG=C.UTF-8 inside the session lets the Cyrillic text and glyphs be drawn and matched.
        /// </summary>
        public void Start() => Tmux("-u", "new-session", "-d", "-s", name, "-x", "60", "-y", "40", "-c", Folder,
            "-e", "LANG=C.UTF-8", $"dotnet \"{Path.Combine(AppContext.BaseDirectory, "Snake.dll")}\"");

        public void Keys(params string[] keys) => Tmux(["send-keys", "-t", name, .. keys]);

        public string Screen() => Tmux("capture-pane", "-p", "-t", name).output;

        public string WaitFor(string text, int seconds = 20) => WaitFor(s => s.Contains(text), seconds);

        public string WaitFor(Func<string, bool> seen, int seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            string screen;
            while (!seen(screen = Screen()))
            {
                // The time is checked only after a failed look, so the last screen is always part
                // of the message.
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "Not seen in time; the screen:\n" + screen);
                Thread.Sleep(50);
            }
            return screen;
        }

        /// <summary>
        /// tmux closes the session when the game process exits, so has-session then returns a
        /// nonzero code.
        /// </summary>
        public void WaitForEnd() => WaitFor(_ => Tmux("has-session", "-t", name).code != 0, 10);

        // Answers the speed menu and starts the game with startKey; returns the first whole frame.
        public string StartGame(string speed, string startKey = "Enter")
        {
            WaitFor("1 - быстро");
            Keys(speed, "Enter");
            WaitFor("Нажмите чтобы начать игру");
            Keys(startKey);
            return WaitFor("Ваш счёт: 0");
        }

        // The field cell (row*18 + column) where glyph stands on a whole frame, or -1.
        public static int Cell(string screen, char glyph)
        {
            string[] lines = screen.Split('\n');
            int top = Array.FindIndex(lines, line => line.StartsWith("####################"));
            // Rows are read below the first wall line of 20 '#', at most 27 of them. Searching
            // from index 1 skips the left wall. For example, a glyph at index 3 on row 2 gives
            // 2*18 + 3 - 1 = 38.
            for (int row = 0; top >= 0 && row < 27 && top + 1 + row < lines.Length; row++)
            {
                int column = lines[top + 1 + row].IndexOf(glyph, 1);
                if (column > 0)
                    return row * 18 + column - 1;
            }
            return -1;
        }

        (int code, string output) Tmux(params string[] args)
        {
            var start = new ProcessStartInfo("tmux") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            start.Environment["LANG"] = "C.UTF-8";
            using var tmux = Process.Start(start)!;
            string output = tmux.StandardOutput.ReadToEnd();
            tmux.WaitForExit();
            return (tmux.ExitCode, output);
        }

        public void Dispose()
        {
            // The session is killed before the folder is deleted, since the folder is its working
            // directory.
            Tmux("kill-session", "-t", name);
            Directory.Delete(Folder, true);
        }
    }
}
