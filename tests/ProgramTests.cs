/*
 * Tests the SwipeBox game logic in Program by driving it with arrow keys and checking the
 * resulting cell grids, win detection, level codes, level files and console drawing. Grids are int
 * arrays; the expected results show 5 as the player, 2 as a box, 3 as a target, 4 as a box on a
 * target and 8 as the player on a target.
 */
using System;
using System.IO;
using Xunit;

namespace SwipeBox.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Applies the keys in order. KeyClick gets the array by ref and changes it in place, so
        /// the caller's array is changed as well.
        /// </summary>
        static int[,] Press(int[,] field, params ConsoleKey[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                Program.KeyClick(ref field, keys[i]);
            }
            return field;
        }

        [Fact]
        public void Moving()
        {
            Assert.Equal(new int[,] { { 1, 0, 5, 1 } }, Press(new int[,] { { 1, 5, 0, 1 } }, ConsoleKey.RightArrow));
            Assert.Equal(new int[,] { { 1, 1, 5, 0, 1 } }, Press(new int[,] { { 1, 1, 5, 0, 1 } }, ConsoleKey.LeftArrow));
            int[,] column = { { 1 }, { 5 }, { 3 }, { 0 }, { 1 } };
            Assert.Equal(new int[,] { { 1 }, { 0 }, { 8 }, { 0 }, { 1 } }, Press(column, ConsoleKey.DownArrow));
            Assert.Equal(new int[,] { { 1 }, { 0 }, { 3 }, { 5 }, { 1 } }, Press(column, ConsoleKey.DownArrow));
            Assert.Equal(new int[,] { { 1 }, { 0 }, { 8 }, { 0 }, { 1 } }, Press(column, ConsoleKey.UpArrow));
        }

        [Fact]
        public void Pushing()
        {
            Assert.Equal(new int[,] { { 1, 0, 5, 2, 1 } }, Press(new int[,] { { 1, 5, 2, 0, 1 } }, ConsoleKey.RightArrow));
            Assert.Equal(new int[,] { { 1, 0, 5, 4, 1 } }, Press(new int[,] { { 1, 5, 2, 3, 1 } }, ConsoleKey.RightArrow));
            // Player 8 pushes a box off a target: the box becomes 2, the player lands on the
            // target as 8 and the old cell turns back into 3.
            Assert.Equal(new int[,] { { 1, 2, 8, 3, 1 } }, Press(new int[,] { { 1, 0, 4, 8, 1 } }, ConsoleKey.LeftArrow));
            // A box against 1, or a second box behind it, cannot be pushed, so the grid is
            // unchanged.
            Assert.Equal(new int[,] { { 1, 5, 2, 1 } }, Press(new int[,] { { 1, 5, 2, 1 } }, ConsoleKey.RightArrow));
            Assert.Equal(new int[,] { { 1, 5, 2, 2, 0, 1 } }, Press(new int[,] { { 1, 5, 2, 2, 0, 1 } }, ConsoleKey.RightArrow));
        }

        [Fact]
        public void Winning()
        {
            // These cases expect false while a 3 or an 8 remains and true once neither is left.
            int[,] target = { { 1, 4, 3, 2, 5 } };
            int[,] player = { { 1, 4, 8, 2, 1 } };
            int[,] won = { { 1, 4, 0, 5, 4 } };
            Assert.False(Program.AnalizeField(ref target));
            Assert.False(Program.AnalizeField(ref player));
            Assert.True(Program.AnalizeField(ref won));
        }

        [Fact]
        public void Codes()
        {
            Assert.Equal(8, Program.LoadLvl2("deadc", 3));
            // An unrecognized code returns the level passed in unchanged.
            Assert.Equal(3, Program.LoadLvl2("zzzzz", 3));
        }

        [Fact]
        public void Levels()
        {
            // Every shipped level must be square with more than one row, contain exactly one
            // player cell (5 or 8) and not start already won.
            for (int level = 1; level <= 8; level++)
            {
                int[,] field = Program.ReadField("lvls/lvl" + level + ".txt");
                int players = 0;
                Assert.True(field.GetLength(0) > 1);
                Assert.Equal(field.GetLength(0), field.GetLength(1));
                foreach (int cell in field)
                {
                    if (cell == 5 || cell == 8)
                    {
                        players++;
                    }
                }
                Assert.Equal(1, players);
                Assert.False(Program.AnalizeField(ref field));
            }
        }

        [Fact]
        public void WholeLevel()
        {
            int[,] field = Program.ReadField("lvls/lvl1.txt");
            Assert.False(Program.AnalizeField(ref field));
            field = Press(field, ConsoleKey.RightArrow);
            Assert.True(Program.AnalizeField(ref field));
        }

        [Fact]
        public void OtherCharacter()
        {
            string name = Path.Combine(Path.GetTempPath(), "swipebox-bad.txt");
            File.WriteAllText(name, "\n1 1 1\n1 x 1\n1 1 1\n");
            // A stray character after a leading blank line makes ReadField return a 1×1 zero grid.
            Assert.Equal(new int[1, 1], Program.ReadField(name));
        }

        [Fact]
        public void Drawing()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            int[,] field = { { 0, 1, 2, 3, 4, 5, 8 } };
            Console.SetOut(output);
            try
            {
                Program.PrintField(ref field, 3);
            }
            finally
            {
                // Restoring Console.Out in finally keeps later tests from writing into this
                // StringWriter.
                Console.SetOut(console);
            }
            string n = Environment.NewLine;
            // Each cell prints as a symbol plus a space, with 0 and 1 both shown as "#", after a
            // level line and a key help line.
            Assert.Equal("Level 3" + n + "Q - Quit; R - Restart Level; L - Load Level" + n + "# # \u2642 \u2640 \u2665 \u263A \u263B " + n, output.ToString());
        }
    }
}
