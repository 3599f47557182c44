using WindowsInput;
using WindowsInput.Native;
using static System.Console;
using static System.Threading.Thread;
using static System.IO.File;

namespace Змейка
{
    class Snake
    {
        private Movement direction = Movement.DOWN;//Направление змейки
        private string[] field = new string[505];//Ширина игрового поля
        private string[] obj = new string[1];//Объекты игрового поля
        private int[] snake = new int[486];//Ширина змейки игрового поля
        private int applePlaced, score, max, rowStart, appleLeft, head, guide;
        private Random random = new Random();//Для зёрнышка игрового поля
        private string dirP = @"bin";//Папка с игровыми настройками
        private string file = @"bin/Score.txt";//Для сохранения счёта
        private string load = Path.Combine(Directory.GetCurrentDirectory(),@"bin/Score.txt");//load-путь к файлу со счётом
        enum Movement : int//Задаём направление змейки
        {
            UP, DOWN, LEFT, RIGHT
        }

        ConsoleKeyInfo keyInfo;//Нажатая клавиша
        FileStream filestream;//Файловый поток для счёта
        StreamReader scR;//Для чтения счёта
        public void Game()
        {
            // A missing folder or file triggers creating a score file that holds "0". This way the
            // read of the best score below always finds a number.
            if (!Directory.Exists(dirP) || !File.Exists(file))//Есть ли тут что-то мне интересное?
            {
                Directory.CreateDirectory(dirP);//Создаю новую папку
                filestream = new FileStream(file, FileMode.Create);//Файловый поток
                scR = new StreamReader(filestream);//Создаю "вирт.канал" между коидом и файлом
                StreamWriter scBuf = new StreamWriter(filestream);//Конструктор в файл
                scBuf.Write("0");//Записываю в файл 0
                scBuf.Close();
                // The reader is reopened on the path after the writer has closed the stream it
                // shared.
                scR = new StreamReader(load);
                Sleep(200);
                WriteLine("Загрузка 100%");
                WriteLine("");
            }
            else
            {
                scR = new StreamReader(load);//Добавил "файловый конструктор"
            }
            Sleep(100);
            max = Convert.ToInt32(scR.ReadLine());//Считывает лучший счёт из файла
            scR.Close();//Чистка
            // Cell 240 is row 13, column 6 (240 = 13*18 + 6), near the middle of the field.
            head = 240;
            applePlaced = 0;
            // The score starts at 1 so that the loops in Move draw no body at first. The shown
            // score is always score-1.
            score = 1;
            snake[0] = 240;
            direction = Movement.DOWN;

            WriteLine("Выбирите скорость");
            WriteLine("3 - медленно | 2 - средне | 1 - быстро");
            int speed = 160;
            try
            {
                speed = Convert.ToInt32(ReadLine());//Ввод скорости
            }
            catch
            {
                // Invalid input restarts the whole setup. Any number other than 1, 2 or 3 is used
                // directly as the delay in milliseconds.
                Game();
            }
            if (speed == 3)
            {
                speed = 180;
            }
            if (speed == 2)
            {
                speed = 100;
            }
            if (speed == 1)
            {
                speed = 40;
            }
            Clear();//Чистка полея
            // guide survives restarts because it is a field, so the F11 press and the controls
            // help appear only once per process.
            if (guide == 0)//Подсказка только при первом запуске
            {
                InputSimulator sim = new();//Симулятор нажатия кнопки
                sim.Keyboard.KeyDown(VirtualKeyCode.F11);//F11 нажать кнопку
                sim.Keyboard.KeyUp(VirtualKeyCode.F11);//F11 отжать кнопку
                WriteLine("Управление \nW - Вверх \nA - Влево \nS - Вниз \nD - Вправо");
                Sleep(2000);
            }
            guide = 1;
            WriteLine("Нажмите чтобы начать игру");
            keyInfo = ReadKey(true);//Ожидаем нажатия кнопок
            if (OperatingSystem.IsWindows()) WindowWidth = 20;//Ширина окна под игровое поле
            // Every cell is reset to a space. Cells past 486 stay blank so that reads beyond the
            // drawn field are not null.
            for (int a = 0; a < field.Length; a++)
            {
                field[a] = " ";//Пустая клетка поля
            }
            do
            {
                // The last key stays in keyInfo while no new key is pressed, so the snake keeps
                // moving in that direction each tick.
                if (KeyAvailable)
                {
                    keyInfo = ReadKey(true);
                }
                // Eat first clears every snake glyph from the field, and then Move redraws the
                // head and body. Swapping these two calls would erase the frame that was just
                // drawn.
                Eat(field);//Создаём яблоки для змейки                
                Move(field);//Создаём для него перемещение
                if (keyInfo.Key == ConsoleKey.Escape)//Esc - пауза
                {
                    keyInfo = ReadKey();
                }
                if (keyInfo.Key == ConsoleKey.R)//R для форсированной перезагрузки
                {
                    if (OperatingSystem.IsWindows()) WindowWidth = 40;//Размер игрового поля переделал на старый
                    Clear();//Полная очистка 
                    for (int a = 0; a < field.Length; a++)
                    {
                        field[a] = " ";
                    }
                    score = 1;
                    head = 240;
                    // A restart calls Game recursively, which resets the direction, score and field.
                    Game();
                }
                // Cells from 486 on lie below the field, so reaching one is a wall hit at the bottom.
                // The body is marked "o" before the head moves, so the head landing on an "o" means it
                // ran into itself.
                if (snake[0] >= 486 || field[snake[0]] == "o")//Проигрыши
                {
                    if (score > max)//Если максимум меньше score
                    {
                        // score counts from 1, so the saved best is score-1. Its string form is
                        // what Game parses on the next run.
                        max = score - 1;//Максимум == score-1
                        WriteAllText(file, $"{max}");//Записываем новый максимум
                    }
                    WriteLine("####################");//Пишем GAME OVER
                    WriteLine("#### GAME OVER #####");
                    WriteLine($"### Ваш счёт: {score - 1} ####");
                    Sleep(2500);
                    Clear();
                    if (OperatingSystem.IsWindows()) WindowWidth = 40;
                    WriteLine($"### Лучший счёт: {max} ####");
                    WriteLine("\nНажмите R что бы начать сначала \nИли Esсape чтобы выйти");
                    ConsoleKeyInfo key;
                    do
                    {
                        key = ReadKey();
                        if (key.Key == ConsoleKey.R)//R чтобы закинуть в начало
                        {
                            Clear();
                            Game();
                        }
                    }
                    while (key.Key != ConsoleKey.Escape);//Escape чтобы выйти
                    Environment.Exit(0);
                }
                Clear();//Очистка перед перерисовкой
                WriteLine("####################");//Верхняя граница поля
                for (int a = 0; a < 27; a++)
                {
                    // The field is 27 rows of 18 cells stored row by row, so cell = row*18 +
                    // column. Each row is drawn from rowStart, which advances 18 per row and resets to 0
                    // after the frame.
                    WriteLine($"#{field[rowStart]}{field[rowStart + 1]}{field[rowStart + 2]}{field[rowStart + 3]}{field[rowStart + 4]}{field[rowStart + 5]}{field[rowStart + 6]}{field[rowStart + 7]}{field[rowStart + 8]}{field[rowStart + 9]}{field[rowStart + 10]}{field[rowStart + 11]}{field[rowStart + 12]}{field[rowStart + 13]}{field[rowStart + 14]}{field[rowStart + 15]}{field[rowStart + 16]}{field[rowStart + 17]}#");
                    rowStart = rowStart + 18;
                }
                WriteLine($"### Ваш счёт: {score - 1} ####");//Вывод нашего счёта на экран
                Sleep(speed);
                rowStart = 0;
            }
            while (score < snake.Length - 1);
        }
        void Move(string[] field)//Перемещение
        {
            // A move up from the top row, or left from cell 0, gives a negative index. The resulting
            // exception is treated as a loss.
            try
            {
                if (direction != Movement.RIGHT)//А
                {
                    // Pressing the opposite key keeps the current direction instead of reversing. The
                    // outer check blocks turning straight back into the body.
                    if ((keyInfo.Key == ConsoleKey.A) || ((keyInfo.Key == ConsoleKey.D) && ((direction == Movement.LEFT))))
                    {
                        direction = Movement.LEFT;
                        field[head - 1] = "<";
                        // The body cells come from the previous positions in snake[0..score-2], drawn
                        // before the shift. A body of score-1 cells follows the head.
                        for (int a = 1; a < score; a++)
                            field[snake[a - 1]] = "o";
                        head--;
                        // This shifts the first score entries of the trail one slot up, moving from
                        // the end toward the start. For example, with score 3: snake[3]=snake[2], then
                        // snake[2]=snake[1], then snake[1]=snake[0]. The head is written into slot 0
                        // afterwards.
                        for (int t = snake.Length; t > snake.Length - score; t--)
                            snake[t - snake.Length + score] = snake[t - snake.Length - 1 + score];
                        snake[0] = head;
                    }
                }
                if (direction != Movement.LEFT)//D
                {
                    if ((keyInfo.Key == ConsoleKey.D) || ((keyInfo.Key == ConsoleKey.A) && ((direction == Movement.RIGHT))))
                    {
                        direction = Movement.RIGHT;
                        field[head + 1] = ">";
                        for (int a = 1; a < score; a++)
                            field[snake[a - 1]] = "o";
                        head++;
                        for (int t = snake.Length; t > snake.Length - score; t--)
                            snake[t - snake.Length + score] = snake[t - snake.Length - 1 + score];
                        snake[0] = head;
                    }
                }
                if (direction != Movement.DOWN)//W
                {
                    if ((keyInfo.Key == ConsoleKey.W) || ((keyInfo.Key == ConsoleKey.S) && ((direction == Movement.UP))))
                    {
                        direction = Movement.UP;
                        field[head - 18] = "^";
                        for (int a = 1; a < score; a++)
                            field[snake[a - 1]] = "o";
                        head -= 18;
                        for (int t = snake.Length; t > snake.Length - score; t--)
                            snake[t - snake.Length + score] = snake[t - snake.Length - 1 + score];
                        snake[0] = head;
                    }
                }
                if (direction != Movement.UP)//S
                {
                    if ((keyInfo.Key == ConsoleKey.S) || ((keyInfo.Key == ConsoleKey.W) && ((direction == Movement.DOWN))))
                    {
                        direction = Movement.DOWN;                        
                        field[head + 18] = "v";
                        for (int a = 1; a < score; a++)
                            field[snake[a - 1]] = "o";
                        head += 18;
                        for (int t = snake.Length; t > snake.Length - score; t--)
                            snake[t - snake.Length + score] = snake[t - snake.Length - 1 + score];
                        snake[0] = head;
                    }
                }
            }
            catch
            {
                WriteLine("####################");
                WriteLine("#### GAME LOOSE ####");
                WriteLine("### Ваш счёт: 0 ####");
                Sleep(2500);
                Clear();
                if (OperatingSystem.IsWindows()) WindowWidth = 40;
                WriteLine($"### Лучший счёт: {max} ####");
                WriteLine("\nНажмите R что бы начать сначала \nИли Esсape чтобы выйти");
                ConsoleKeyInfo key;
                do
                {
                    key = ReadKey();
                    if(key.Key == ConsoleKey.R)
                    {
                        Clear();
                        Game();
                    }
                }
                while(key.Key != ConsoleKey.Escape);
                Environment.Exit(0);

            }
        }
        void Eat(string[] field)
        {
            // The apple cell is picked from 1..485. Cell 0 and cell 486 are never chosen.
            int apple = random.Next(1, 486);//Случайная клетка для яблока
            while (applePlaced == 0 && field[apple] != " ")//Яблоко только на пустую клетку, не на змейку
                apple = random.Next(1, 486);
            appleLeft = 0;
            if (applePlaced == 0)
                field[apple] = "о";//Яблоко, отличается от тела змейки "o"
            // applePlaced 0 means an apple must be placed. It is set back to 0 only after the apple is
            // eaten.
            applePlaced = 1;
            for (int a = 0; a <= 486; a++)//Проход по полю
            {
                if (((field[a] == "v")) || (field[a] == ">") || (field[a] == "<") || (field[a] == "^") || (field[a]=="o"))
                    field[a] = " ";//Стираем змейку перед перерисовкой
                // If no Cyrillic "о" is left after the sweep, the head has overwritten the apple
                // cell, which counts as eaten.
                if (field[a] == "о")//Яблоко на поле
                    appleLeft = 1;//Яблоко ещё не съедено
            }
            if (appleLeft == 0)
            {
                score++;//Яблоко съедено
                applePlaced = 0;//Нужно новое яблоко
            }
        }
    }
}
