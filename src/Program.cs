/*
 * Runs a console box-pushing puzzle on a square grid of integer cell codes: 0 floor, 1 wall, 2
 * box, 3 target, 4 box on target, 5 player and 8 player on target, going by how PrintField draws
 * them and how move changes them. Run loads lvls/lvl1.txt through ReadField and then loops:
 * PrintField draws the grid, AnalizeField tests for a win, a key is read, and KeyClick finds the
 * player and passes three cells in a row, by reference, to move. The grid array is the only shared
 * state. R and L replace it by rereading a level file, and a win moves to the next level number
 * until no file exists for it.
 */
using System;

namespace SwipeBox
{
    class Program
    {
        static void Main(string[] args)
        {
            Run();
        }

        static void Run()
        {
            // The level number is also the file suffix, so level 3 reads lvls/lvl3.txt.
            int LvlCode = 1;
            int[,] field = ReadField("lvls/lvl" + LvlCode + ".txt");

            while (true)
            {

                PrintField(ref field, LvlCode);

                // The win test comes before the key read, so a grid solved by the last move has
                // already been printed and is detected at the start of the next pass.
                if (AnalizeField(ref field))
                {
                    Console.WriteLine("!!!!WIN!!!!");
                    Console.ReadKey();
                    LvlCode++;
                    // The program ends here once the next level has no file, for example when
                    // lvl9.txt is absent after level 8.
                    if (!System.IO.File.Exists("lvls/lvl" + LvlCode + ".txt"))
                    {
                        return;
                    }
                    field = ReadField("lvls/lvl" + LvlCode + ".txt");
                    PrintField(ref field, LvlCode);
                }
                ConsoleKeyInfo key = Console.ReadKey(true);

                if (key.Key == ConsoleKey.Q)
                {
                    return;
                }
                if (key.Key == ConsoleKey.R)
                {
                    field = ReadField("lvls/lvl" + LvlCode + ".txt");
                }
                else if (key.Key == ConsoleKey.L)
                {
                    Console.Write("Enter your code: ");
                    int temp = LoadLvl2(Console.ReadLine(), LvlCode);
                    // An unknown string returns the current level, so it is reported as an error.
                    // The current level's own code also returns the current level and takes the
                    // same branch.
                    if (temp != LvlCode)
                    {
                        LvlCode = temp;
                        field = ReadField("lvls/lvl" + temp + ".txt");
                    }
                    else
                    {
                        Console.WriteLine("Error Code, Press Any Key");
                        Console.ReadKey();
                    }
                }

                // This runs for every key, including R and L. Only arrow keys change the grid; any
                // other key leaves it as it is.
                KeyClick(ref field, key.Key);
            }
        }

        /// <summary>
        /// Builds a candidate level from the code's arithmetic and its last five decimal digits.
        /// For example, 12345 gives c = 10 + 7 - 190 = -173. Its digits are a=1, b=2, middle=3, d=4
        /// and e=5, and 3 % 12 is 3, so the method returns now.
        /// </summary>
        static int LoadLvl(int code, int now)
        {
            int c = code / 1234 + code % 31 - code % 221;

            int e = code % 10;
            code = code / 10;
            int d = code % 10;
            code = code / 10;
            int middle = code % 10;
            code = code / 10;
            int b = code % 10;
            code = code / 10;
            int a = code % 10;
            code = code / 10;

            // The candidate is accepted only when the middle digit is a multiple of the sum of the
            // other four digits.
            if (middle % (e + d + b + a) == 0)
            {
                return c;
            }
            return now;
        }

        /// <summary>
        /// Maps each of eight fixed five-letter strings to levels 1 to 8. Any other input,
        /// including null, returns now.
        /// </summary>
        internal static int LoadLvl2(string code, int now)
        {
            switch (code)
            {
                case "aaaaa":
                    return 1;
                case "abcde":
                    return 2;
                case "abbba":
                    return 3;
                case "edada":
                    return 4;
                case "babca":
                    return 5;
                case "decad":
                    return 6;
                case "fedad":
                    return 7;
                case "deadc":
                    return 8;
                default:
                    return now;
            }
        }
        /// <summary>
        /// Each cell is drawn as one coloured glyph and a space. Floor is drawn in black, so it is
        /// hard to see on a dark console. A value with no branch prints nothing, so the rest of
        /// that row shifts left.
        /// </summary>
        internal static void PrintField(ref int[,] field, int lvl)
        {
            Console.Clear();
            Console.WriteLine("Level " + lvl);
            Console.WriteLine("Q - Quit; R - Restart Level; L - Load Level");
            for (int i = 0; i < field.GetLength(0); i++)
            {
                for (int j = 0; j < field.GetLength(1); j++)
                {
                    if (field[i, j] == 0)
                    {
                        Console.ForegroundColor = ConsoleColor.Black;
                        Console.Write("# ");
                    }
                    else if (field[i, j] == 1)
                    {
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.Write("# ");
                    }
                    else if (field[i, j] == 2)
                    {
                        Console.ForegroundColor = ConsoleColor.Cyan;
                        Console.Write("\u2642 ");
                    }
                    else if (field[i, j] == 3)
                    {
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        Console.Write("\u2640 ");
                    }
                    else if (field[i, j] == 4)
                    {
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.Write("\u2665 ");
                    }
                    else if (field[i, j] == 5)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.Write("\u263A ");
                    }
                    else if (field[i, j] == 8)
                    {
                        Console.ForegroundColor = ConsoleColor.DarkMagenta;
                        Console.Write("\u263B ");
                    }
                    // The colour is reset after every cell so it does not carry over into the next
                    // row or the header of the next frame.
                    Console.ResetColor();
                }
                Console.WriteLine();
            }
        }

        static void GraphPrintField(ref int[,] field)
        {

        }

        /// <summary>
        /// Array.Copy works through a multidimensional array in row-major order. Copying
        /// original.Length elements from the 1x1 array that ReadField passes in moves only its
        /// single element into the new rows-by-cols array.
        /// </summary>
        public static void ResizeArray<T>(ref T[,] original, int cols, int rows)
        {
            var newArray = new T[rows, cols];
            Array.Copy(original, newArray, original.Length);

            original = newArray;
        }

        /// <summary>
        /// Splits the file into digit tokens separated by spaces or line breaks and stores them in
        /// values. It then fills a square grid row by row. Any character that is not an allowed
        /// digit or a separator stops parsing and returns the 1x1 all-zero grid.
        /// </summary>
        internal static int[,] ReadField(string name)
        {
            int num = 0;
            string text = System.IO.File.ReadAllText(name);
            int[] values = new int[text.Length];
            int[,] field = new int[1, 1];
            string numString = " ";
            // The scan starts at index 1, which keeps the text[i - 1] check in range. As a result,
            // text[0] never becomes part of a token.
            for (int i = 1; i < text.Length; i++)
            {
                // Adjacent allowed digits join into one token, so "12" becomes 12. The leading
                // space in numString is accepted by Convert.ToInt32.
                if (text[i] == '0' || text[i] == '1' || text[i] == '2' || text[i] == '3' || text[i] == '4' || text[i] == '5' || text[i] == '8')
                {
                    numString = numString + text[i];
                    // A token at the very end of the file is stored without increasing num. The
                    // size calculation below makes up for this with its +1.
                    if (i + 1 == text.Length)
                    {
                        values[num] = Convert.ToInt32(numString);
                    }
                }
                else if (text[i] == ' ' || text[i] == '\r' || text[i] == '\n')
                {
                    // A run of separators such as "\r\n" closes only one token, because only the
                    // first separator follows a digit.
                    if (text[i - 1] != ' ' && text[i - 1] != '\r' && text[i - 1] != '\n')
                    {
                        values[num] = Convert.ToInt32(numString);
                        numString = " ";
                        num++;
                    }
                }
                else
                {
                    return field;
                }
            }
            // With nine cells and no trailing newline, num is 8 and the square root of 9 gives a
            // size of 3. With a trailing newline, num is 9 and the square root of 10 (about 3.16)
            // rounds to 3.
            int size = Convert.ToInt32(Math.Sqrt(num + 1));
            ResizeArray(ref field, size, size);
            // j moves through values in file order while k and j2 walk rows and columns, which
            // lays the tokens out row-major.
            for (int j = 0, k = 0; k < size; k++)
            {
                for (int j2 = 0; j2 < size; j2++)
                {
                    field[k, j2] = values[j];
                    j++;
                }
            }
            return field;
        }

        /// <summary>
        /// Returns true only when no cell holds 3 or 8, meaning every target is covered by a box.
        /// </summary>
        internal static bool AnalizeField(ref int[,] field)
        {
            bool win = true;
            for (int i = 0; i < field.GetLength(0); i++)
            {
                for (int j = 0; j < field.GetLength(1); j++)
                {
                    if (field[i, j] == 3 || field[i, j] == 8)
                    {
                        win = false;
                        // The break leaves only the inner loop. The outer loop keeps scanning, but
                        // win cannot become true again.
                        break;
                    }
                }
            }
            return win;
        }



        /// <summary>
        /// Moves the player in now by one step toward next, pushing a box in next into nextOfNext
        /// when that cell is floor or target. Walls and blocked pushes return with all three cells
        /// unchanged, as does any next value without a branch.
        /// </summary>
        static void move(ref int now, ref int next, ref int nextOfNext, int player)
        {
            // The vacated cell must get back what lay under the player: plain floor when player
            // is 5, a target when player is 8.
            if (next == 0)
            {
                next = 5;
                if (player == 5)
                {
                    now = 0;
                }
                else
                {
                    now = 3;
                }
            }
            else if (next == 1)
            {
                return;
            }
            else if (next == 2)
            {
                // Pushing a box onto floor leaves the box as 2, and the player takes the box's old
                // cell.
                if (nextOfNext == 0)
                {
                    if (player == 5)
                    {
                        now = 0;
                    }
                    else
                    {
                        now = 3;
                    }
                    next = 5;
                    nextOfNext = 2;
                }
                else if (nextOfNext == 1)
                {
                    return;
                }
                else if (nextOfNext == 2)
                {
                    return;
                }
                else if (nextOfNext == 3)
                {
                    // Pushing a box onto a target turns that cell into 4 (box on target).
                    if (player == 5)
                    {
                        now = 0;
                    }
                    else
                    {
                        now = 3;
                    }
                    next = 5;
                    nextOfNext = 4;
                }
                else if (nextOfNext == 4)
                {
                    return;
                }
            }
            else if (next == 3)
            {
                // Stepping onto a target turns the player into 8, so the target comes back when
                // the player leaves.
                next = 8;
                if (player == 5)
                {
                    now = 0;
                }
                else
                {
                    now = 3;
                }
            }
            else if (next == 4)
            {
                // A box already on a target leaves that target under the player (8) when it is
                // pushed, and becomes 2 or 4 depending on where it lands.
                if (nextOfNext == 0)
                {
                    if (player == 5)
                    {
                        now = 0;
                    }
                    else
                    {
                        now = 3;
                    }
                    next = 8;
                    nextOfNext = 2;
                }
                else if (nextOfNext == 1)
                {
                    return;
                }
                else if (nextOfNext == 2)
                {
                    return;
                }
                else if (nextOfNext == 3)
                {
                    if (player == 5)
                    {
                        now = 0;
                    }
                    else
                    {
                        now = 3;
                    }
                    next = 8;
                    nextOfNext = 4;
                }
                else if (nextOfNext == 4)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Scans row-major for the first 5 or 8 cell and applies the arrow direction once.
        /// </summary>
        internal static void KeyClick(ref int[,] field, ConsoleKey key)
        {
            bool next = false;
            for (int i = 0; i < field.GetLength(0); i++)
            {
                for (int j = 0; j < field.GetLength(1); j++)
                {
                    if (field[i, j] == 5 || field[i, j] == 8)
                    {
                        int player = field[i, j];
                        switch (key)
                        {
                            case ConsoleKey.LeftArrow:
                                // The player must be at least two cells from the edge in the
                                // chosen direction, because move always takes a reference to
                                // nextOfNext. For example, a player in column 1 cannot step left
                                // into column 0.
                                if (j > 1)
                                {
                                    move(ref field[i, j], ref field[i, j - 1], ref field[i, j - 2], player);
                                    next = true;
                                }
                                break;

                            case ConsoleKey.RightArrow:
                                if (j < field.GetLength(1) - 2)
                                {
                                    move(ref field[i, j], ref field[i, j + 1], ref field[i, j + 2], player);
                                    next = true;
                                }
                                break;

                            case ConsoleKey.UpArrow:
                                if (i > 1)
                                {
                                    move(ref field[i, j], ref field[i - 1, j], ref field[i - 2, j], player);
                                    next = true;
                                }
                                break;

                            case ConsoleKey.DownArrow:
                                if (i < field.GetLength(0) - 2)
                                {
                                    move(ref field[i, j], ref field[i + 1, j], ref field[i + 2, j], player);
                                    next = true;
                                }
                                break;
                        }
                    }
                    // Stopping after the first move matters: after a right or down move the player
                    // sits later in the scan, and without this break it would be found and moved
                    // again.
                    if (next == true)
                    {
                        break;
                    }
                }
                if (next == true)
                {
                    return;
                }
            }
        }
    }
}
