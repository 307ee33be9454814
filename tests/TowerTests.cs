using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace M51
{
    public class TowerTests
    {
        /// <summary>
        /// Writes the task to a new temporary folder, solves it as the main form does, and returns
        /// the lines of the .51 file. When a ListBox is given, the result is listed in it too. The
        /// folder's name ends in ".in" as well, which the .51 file's path must keep.
        /// </summary>
        static string[] Solve(string task, ListBox lb = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "m51-" + Guid.NewGuid().ToString("N") + ".in");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "task.in");
            File.WriteAllText(path, task);

            Tower t = new Tower(path);
            if (lb != null)
                t.PrintResult(lb);
            string[] result = File.ReadAllLines(Path.Combine(dir, "task.51"));
            Directory.Delete(dir, true);
            return result;
        }

        [Fact]
        public void FullLayerTypeFillsTheLayerThenGoesUpAndListsEveryBlock()
        {
            ListBox lb = new ListBox();
            string[] result = Solve("3 2 P\nred 1x1 7\n", lb);

            Assert.Equal(new[] { "2 3 P",
                "1 1 1 red 1X1", "1 1 2 red 1X1", "1 1 3 red 1X1",
                "1 2 1 red 1X1", "1 2 2 red 1X1", "1 2 3 red 1X1",
                "2 1 1 red 1X1" }, result);

            string[] listed = lb.Items.Cast<string>().ToArray();
            Assert.Equal(9, listed.Length);
            Assert.Matches("^--Pro soubor: .*task\\.in--$", listed[0]);
            Assert.Equal(result.Skip(1), listed.Skip(1).Take(7));
            Assert.Matches("^--Konec souboru: .*task\\.in--$", listed[8]);

            // Windows line breaks, and none after the last line.
            Assert.Equal(result, Solve("3 2 P\r\nred 1x1 7"));

            // A 2x2 block takes all four cells of the layer, so the next block goes up.
            Assert.Equal(new[] { "2 2 P", "1 1 1 b 2X2", "2 1 1 r 1X1" },
                Solve("2 2 P\nb 2x2 1\nr 1x1 1\n"));
        }

        [Fact]
        public void BorderTypeStartsBlocksOnlyOnTheOuterRing()
        {
            Assert.Equal(new[] { "3 3 O",
                "1 1 1 w 1X1", "1 1 3 w 1X1", "1 2 1 w 1X1", "1 2 3 w 1X1",
                "1 3 1 w 1X1", "1 3 3 w 1X1", "1 1 2 w 1X1", "1 3 2 w 1X1",
                "2 1 1 w 1X1" }, Solve("3 3 O\nw 1x1 9\n"));
        }

        [Fact]
        public void BlocksThatDoNotFitAsGivenArePlacedTurnedOrBackward()
        {
            // g only fits turned: rows 1 and 2 of column 2.
            Assert.Equal(new[] { "2 2 P", "1 1 1 a 1X1", "1 1 2 g 2X1" },
                Solve("2 2 P\na 1x1 1\ng 2x1 1\n"));

            // g only fits backward from row 2, column 3, over columns 2 and 3.
            Assert.Equal(new[] { "2 3 O", "1 1 1 r 2X1", "1 1 3 b 1X1", "1 2 2 g 1X2" },
                Solve("3 2 O\nr 1x2 1\nb 1x1 1\ng 2x1 1\n"));
        }
    }
}
