/*
 * Drives the snake game end to end through Terminal. Each test starts it in a new tmux session,
 * sends keys, and polls the captured screen for the Russian prompts, the GAME OVER or GAME LOOSE
 * lines, and glyph positions found by Terminal.Cell. Scores are checked both on screen and in the
 * Score.txt file under the session's folder. Most tests end with Escape and wait until the session
 * closes.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Змейка.Tests
{
    public class GameTests
    {
        // The score that the GAME OVER lines show, once they are printed whole.
        static string GameOverScore(Terminal t) =>
            Regex.Match(t.WaitFor(s => Regex.IsMatch(s, @"GAME OVER[\s\S]*Ваш счёт: \d+ "), 60),
                @"GAME OVER[\s\S]*Ваш счёт: (\d+) ").Groups[1].Value;

        [Fact]
        public void FirstStartMakesScoreFileAndAsksSpeedAgainAfterNonNumber()
        {
            using var t = new Terminal();
            // On a first start, the loading screen reaches 100% before the speed menu, and the
            // score file already holds 0.
            Assert.Contains("Загрузка 100%", t.WaitFor("1 - быстро"));
            Assert.Equal("0", File.ReadAllText(t.ScoreFile));
            t.Keys("abc", "Enter");
            // A non-number answer brings the speed prompt back, so it must appear twice on the
            // screen.
            t.WaitFor(s => Regex.Matches(s, "Выбирите скорость").Count == 2);
            t.Keys("2", "Enter");
            t.WaitFor("Управление");
            t.WaitFor("Нажмите чтобы начать игру");
        }

        [Fact]
        public void BottomWallEndsInGameOverAndOneEscapeEndsTheGame()
        {
            using var t = new Terminal();
            t.StartGame("1");
            t.Keys("s");
            // Pressing s steers into the bottom wall. The best score shown must equal the score
            // just lost.
            t.WaitFor("Лучший счёт: " + GameOverScore(t));
            t.Keys("Escape");
            t.WaitForEnd();
        }

        [Fact]
        public void EatenAppleRaisesScoreAndIsKeptAsBest()
        {
            using var t = new Terminal();
            for (int tries = 0; ; tries++)
            {
                // Cell 240 is row 13, column 6 (240 = 13*18 + 6). Only an apple past it lies on
                // the path swept by moving right.
                Assert.True(tries < 20, "No apple after cell 240 in 20 games");
                string frame = t.StartGame("1");
                if (Terminal.Cell(frame, 'о') > 240)//Яблоко, кириллическая "о"
                    break;
                // r leaves the game for the speed menu, so the next StartGame answers it again.
                t.Keys("r");
            }
            // Moving right runs on row after row through every later cell, down to the bottom-right.
            t.Keys("d");
            string score = GameOverScore(t);
            Assert.True(int.Parse(score) >= 1);
            t.WaitFor("Лучший счёт: " + score);
            t.Keys("Escape");
            t.WaitForEnd();
            // After Escape, the file holds the score of the finished game.
            Assert.Equal(score, File.ReadAllText(t.ScoreFile));

            // The same folder and session name are reused, so the new run must read the best score
            // back from the file.
            t.Start();
            t.StartGame("1");
            t.Keys("d");
            t.WaitFor(s => Terminal.Cell(s, '>') >= 0);
            // Turning up right after moving right ends in GAME LOOSE, as the test below shows. The
            // earlier best must still be shown.
            t.Keys("w");
            t.WaitFor("Лучший счёт: " + score);
            t.Keys("Escape");
            t.WaitForEnd();
        }

        [Fact]
        public void RestartsByNonNumberAndByRLeaveNoOlderGameBehind()
        {
            using var t = new Terminal();
            t.WaitFor("1 - быстро");
            t.Keys("abc", "Enter");
            t.StartGame("1");
            t.Keys("r");
            t.WaitFor("1 - быстро");
            t.Keys("1", "Enter");
            // The controls text is expected only on the first pass through the menu, not after r.
            Assert.DoesNotContain("Управление", t.WaitFor("Нажмите чтобы начать игру"));
            t.Keys("s");
            string score = GameOverScore(t);
            t.WaitFor("Лучший счёт: " + score);
            t.Keys("Escape");
            t.WaitForEnd();
            // The file gets the score of the game ended by Escape, not of a game left by r.
            Assert.Equal(score, File.ReadAllText(t.ScoreFile));
        }

        [Fact]
        public void NewGameAfterGameLooseStartsDownward()
        {
            using var t = new Terminal();
            t.StartGame("1");
            t.Keys("d");
            t.WaitFor(s => Terminal.Cell(s, '>') >= 0);
            t.Keys("w");
            t.WaitFor("GAME LOOSE");
            t.WaitFor("Лучший счёт: 0");
            t.Keys("r");
            // Here s is the start key. The test expects GAME OVER, which means the snake heads for
            // the bottom wall.
            t.StartGame("1", "s");
            t.WaitFor("GAME OVER");
            t.WaitFor("Лучший счёт");
            t.Keys("Escape");
            t.WaitForEnd();
        }

        [Fact]
        public void SnakeDoesNotTurnBack()
        {
            using var t = new Terminal();
            t.StartGame("3");
            t.Keys("d");
            int start = Terminal.Cell(t.WaitFor(s => Terminal.Cell(s, '>') >= 0), '>');
            t.Keys("a");
            // Waiting until the right-facing head is three cells further proves that a was
            // ignored, and no left-facing head may appear.
            string screen = t.WaitFor(s => Terminal.Cell(s, '>') >= start + 3);
            Assert.Equal(-1, Terminal.Cell(screen, '<'));
        }

        [Fact]
        public void EscPausesAndOneKeyGoesOn()
        {
            using var t = new Terminal();
            t.StartGame("3");
            t.Keys("d");
            t.WaitFor(s => Terminal.Cell(s, '>') >= 0);
            t.Keys("Escape");
            Thread.Sleep(500);
            int paused = Terminal.Cell(t.Screen(), '>');
            Assert.True(paused >= 0);
            Thread.Sleep(1000);
            // The head stays in the same cell for a whole second while paused.
            Assert.Equal(paused, Terminal.Cell(t.Screen(), '>'));
            t.Keys("s");
            // Any key resumes the game. With s, a down-facing head must reach a later cell within
            // 5 seconds.
            t.WaitFor(s => Terminal.Cell(s, 'v') > paused, 5);
        }

        [Fact]
        public void LeavingCellZeroToTheLeftEndsInGameLoose()
        {
            using var t = new Terminal();
            t.StartGame("1");
            t.Keys("a");
            t.WaitFor("GAME LOOSE", 60);
        }
    }
}
