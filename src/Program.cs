/*
 * Sets the console window's title, text colour and, on Windows only, its width, then starts a
 * Snake game.
 */
using static System.Console;

namespace Змейка
{
    class Program
    {
        public static void Main()
        {
            Title = "Snake";//Название окна
            ForegroundColor = ConsoleColor.DarkYellow; //Цвет символов
            if (OperatingSystem.IsWindows()) WindowWidth = 40;//Размер поля
            Snake snake = new();
            snake.Game();
        }
    }
}
