/*
 * Reads a text description of a grid and a list of coloured blocks, stacks the blocks into a grid
 * of 50 layers, and writes every placement to a file beside the input with the extension ".51".
 * The Tower constructor reads the whole input and runs Generate at once, so constructing a Tower
 * already writes the output file. Generate finds an empty anchor cell on the current layer and
 * tries the waiting blocks in list order, each in rotations 0 to 2, until one fits. A placed block
 * moves into Results with its anchor, layer and rotation stored in its Finals object, and
 * Block.ToString turns these into the printed line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace M51
{
    class Tower
    {
        // Variables

        List<Block> Results;
        string Path;

        /// <summary>
        /// Grid size from the input header; Width sizes the second grid axis (columns) and Lenght
        /// the first (rows).
        /// </summary>
        int Width;
        int Lenght;
        string Type;

        // Methods

        public Tower(string path)
        {
            Path = path;
            Results = new List<Block>();

            // The whole file is read before Generate runs, so parsing works on one string.
            StreamReader sr = new StreamReader(path);

            string content = sr.ReadToEnd();

            sr.Close();

            Generate(content);
        }

        /// <summary>
        /// Adds a marker line naming the input path, then one line per placed block in placement
        /// order, then a closing marker line.
        /// </summary>
        public void PrintResult(ListBox lb)
        {
            lb.Items.Add("--Pro soubor: " + Path + "--");
            foreach (Block b in Results)
            {
                lb.Items.Add(b.ToString());
            }
            lb.Items.Add("--Konec souboru: " + Path + "--");
        }

        /// <summary>
        /// Scans layer z row by row, column by column, and returns the first cell holding value as
        /// {row, column}, or null when the layer has none.
        /// </summary>
        private int[] FindValue(int[, ,] arr, int value, int z)
        {
            for (int l = 0; l < arr.GetLength(0); l++)
                for (int w = 0; w < arr.GetLength(1); w++)
                    if (arr[l, w, z] == value)
                        return new int[] { l, w };
            return null;
        }

        /// <summary>
        /// Checks only border cells of layer z. It tests the first and last column of each row,
        /// then the first and last row, and returns the first match as {row, column}, or null. For
        /// example, in a 3 by 4 layer the order starts (0,0), (0,3), (1,0), (1,3).
        /// </summary>
        private int[] FindValueInBounds(int[, ,] arr, int value, int z)
        {
            for (int l = 0; l < arr.GetLength(0); l++)
            {
                if (arr[l, 0, z] == value)
                    return new int[] { l, 0 };
                if (arr[l, arr.GetLength(1) - 1, z] == value)
                    return new int[] { l, arr.GetLength(1) - 1 };
            }
            for (int w = 0; w < arr.GetLength(1); w++)
            {
                if (arr[0, w, z] == value)
                    return new int[] { 0, w };
                if (arr[arr.GetLength(0) - 1, w, z] == value)
                    return new int[] { arr.GetLength(0) - 1, w };
            }
            return null;
        }

        private bool MatchColors(int[, ,] arr, int l, int w, int z)
        {
            return true;
        }

        private void Generate(string input)
        {
            // "\r\n" first becomes "\n\n", and the next replace brings it back to one break, so
            // Windows and Unix line endings split the same way.
            input = input.Replace('\r', '\n');

            input = input.Replace("\n\n", "\n");
            for (int i = 0; i < 4; i++)
                input = input.Replace("  ", " ");
            // The text is made to end with exactly one line break, so the final split element is
            // always empty.
            input = input.TrimEnd('\n') + "\n";

            string[] lines = input.Split('\n');

            string[] hlp = lines[0].Split(' ');
            Width = int.Parse(hlp[0]);
            Lenght = int.Parse(hlp[1]);
            Type = hlp[2];

            // The output takes the input's name with the extension ".51". The header is written as
            // length, width, type, which is the reverse of the input order.
            StreamWriter sw = new StreamWriter(System.IO.Path.ChangeExtension(Path, ".51"));
            sw.WriteLine(Lenght + " " + Width + " " + Type);
            sw.Close();

            List<Block> temp = new List<Block>();

            // The final split element, which is empty, is skipped.
            for (int i = 1; i < lines.Count() - 1; i++)
            {
                lines[i] = lines[i].Replace("\t", " ");
                // Each block line is read by position: color at 0, size as "aXb" at 1, and count
                // at 2.
                string[] split = lines[i].Split(' ');

                int a = 0;
                int b = 0;
                // The first number becomes the block's width and the second its length. For
                // example, "2x3" gives Block(2, 3), and the X may be either case.
                a = int.Parse((split[1].Split(new char[] { 'X', 'x' }))[0]);
                b = int.Parse((split[1].Split(new char[] { 'X', 'x' }))[1]);

                int count = int.Parse(split[2]);

                // A count of 3 adds three separate Block objects, so each copy is placed and
                // printed on its own.
                for (int j = 0; j < count; j++)
                    temp.Add(new Block(a, b, split[0]));
            }

            // The grid is indexed [row, column, layer], and -1 marks an empty cell; every
            // occupancy test compares against -1 only.
            int[, ,] arr = new int[Lenght, Width, 50];

            for (int l = 0; l < Lenght; l++)
                for (int w = 0; w < Width; w++)
                    for (int z = 0; z < 50; z++)
                        arr[l, w, z] = -1;



            // The search ends when no blocks remain, when attempts exceed twice the number of
            // blocks still waiting, or at layer 50. Attempts are reset whenever a block is placed.
            for (int floor = 0, attempts = 0; temp.Count > 0 && attempts < temp.Count * 2 && floor < 50; )
            {
                attempts++;

                int[] hlp2 = null;
                // Types "P" and "PB" may anchor a block on any free cell; other types anchor only
                // on a free border cell. The floor is raised until a layer with such a cell is
                // found.
                while ((Type == "P" || Type == "PB") ? (hlp2 = FindValue(arr, -1, floor)) == null : (hlp2 = FindValueInBounds(arr, -1, floor)) == null)
                    floor++;

                // Reaching layer 49 ends generation, and blocks still waiting stay unplaced.
                if (floor > 48) return;
                

                bool fail = false;

                int index = -1;
                int j = 0;

                if (temp.Count > 0)
                {
                    // First fit: blocks are tried from index 0 upward, and the first block that
                    // fits in any rotation is placed.
                    do
                    {
                        index++;

                        // Records every cell written during the current attempt so a failed
                        // rotation can be undone.
                        List<System.Drawing.Point> changes = new List<System.Drawing.Point>();

                        // Only rotations 0, 1 and 2 are tried here. If all three fail, j ends at
                        // 3, and the check after the loop reads that as no fit.
                        for (j = 0; j < 3; j++)
                        {
                            fail = false;
                            // a is the signed extent along columns and b the signed extent along
                            // rows. A negative value grows the block toward lower indices from the
                            // anchor.
                            int a = temp[index].WidthForRot(j);
                            int b = temp[index].LenghtForRot(j);
                            if (a > 0)
                            {
                                for (int i = 0; i < a; i++)
                                {
                                    // This pass marks the anchor's row from the anchor column
                                    // across a cells and fails at the grid edge or on an occupied
                                    // cell.
                                    if ((arr.GetLength(1) <= hlp2[1] + i) || (arr[hlp2[0], hlp2[1] + i, floor] != -1))
                                    {
                                        fail = true;
                                        break;
                                    }
                                    else
                                    {
                                        arr[hlp2[0], hlp2[1] + i, floor] = index + Results.Count;
                                        changes.Add(new System.Drawing.Point(hlp2[0], hlp2[1] + i));
                                        if (MatchColors(arr, hlp2[0], hlp2[1] + i, floor) == false)
                                            fail = true;
                                    }
                                }
                            }
                            else
                            {
                                // For a = -3 at column 4 this marks columns 4, 3 and 2.
                                for (int i = 0; i > a; i--)
                                {
                                    if ((hlp2[1] + i < 0) || (arr[hlp2[0], hlp2[1] + i, floor] != -1))
                                    {
                                        fail = true;
                                        break;
                                    }
                                    else
                                    {
                                        arr[hlp2[0], hlp2[1] + i, floor] = index + Results.Count;
                                        changes.Add(new System.Drawing.Point(hlp2[0], hlp2[1] + i));
                                        if (MatchColors(arr, hlp2[0], hlp2[1] + i, floor) == false)
                                            fail = true;
                                    }
                                }
                            }
                            // Rows beyond the anchor's row are only tried when the whole anchor
                            // row fits.
                            if (!fail)
                            {
                                if (b > 0)
                                {
                                    // Each further row is marked across the block's whole width.
                                    // This starts at 1 because the anchor's row was already marked
                                    // by the width pass.
                                    for (int i = 1; i < b && !fail; i++)
                                        for (int k = 0; k != a; k += Math.Sign(a))
                                        {
                                            if ((arr.GetLength(0) <= hlp2[0] + i) || (arr[hlp2[0] + i, hlp2[1] + k, floor] != -1))
                                            {
                                                fail = true;
                                                // This break leaves only the column loop, and the
                                                // row loop stops through its !fail condition.
                                                break;
                                            }
                                            else
                                            {
                                                arr[hlp2[0] + i, hlp2[1] + k, floor] = index + Results.Count;
                                                changes.Add(new System.Drawing.Point(hlp2[0] + i, hlp2[1] + k));
                                                if (MatchColors(arr, hlp2[0] + i, hlp2[1] + k, floor) == false)
                                                    fail = true;
                                            }
                                        }
                                }
                                else
                                {
                                    // This starts at -1 for the same reason, since the anchor's row
                                    // is shared with the width pass.
                                    for (int i = -1; i > b && !fail; i--)
                                        for (int k = 0; k != a; k += Math.Sign(a))
                                        {
                                            if ((hlp2[0] + i < 0) || (arr[hlp2[0] + i, hlp2[1] + k, floor] != -1))
                                            {
                                                fail = true;
                                                break;
                                            }
                                            else
                                            {
                                                arr[hlp2[0] + i, hlp2[1] + k, floor] = index + Results.Count;
                                                changes.Add(new System.Drawing.Point(hlp2[0] + i, hlp2[1] + k));
                                                if (MatchColors(arr, hlp2[0] + i, hlp2[1] + k, floor) == false)
                                                    fail = true;
                                            }
                                        }
                                }
                            }
                            // All cells written for this rotation go back to -1 before the next
                            // rotation is tried, so a failed attempt leaves the layer unchanged.
                            if (fail)
                            {
                                for (int i = 0; i < changes.Count; i++)
                                    arr[changes[i].X, changes[i].Y, floor] = -1;
                                continue;
                            }
                            // Leaving here keeps j below 3, which marks success.
                            break;
                        }
                    } while (fail && index < temp.Count - 1);
                }

                // Success stores the anchor as x = row and y = column, together with rotation and
                // layer. Removing the block from temp makes the next search start again from index
                // 0.
                if (j < 3)
                {
                    temp[index].Final.rot = j;
                    temp[index].Final.x = hlp2[0];
                    temp[index].Final.y = hlp2[1];
                    temp[index].Final.floor = floor;

                    Results.Add(temp[index]);
                    temp.RemoveAt(index);
                    attempts = 0;

                    if (Results.Count > 0)
                    {
                        // The output file is reopened in append mode for each placed block, so it
                        // gains one line per placement after the header.
                        StreamWriter writer = new StreamWriter(System.IO.Path.ChangeExtension(Path, ".51"), true);
                        writer.WriteLine(Results[Results.Count - 1].ToString());
                        writer.Close();
                    }
                }
                else
                    return;
            }
        }
    }

    /// <summary>
    /// Where a block was placed: x is the anchor row, y the anchor column, floor the layer, and rot
    /// the rotation index.
    /// </summary>
    class Finals
    {
        public int floor;
        public int x;
        public int y;
        public int rot;
    }

    class Block
    {
        private int Width;
        private int Lenght;
        public string Color { get; private set; }
        public Finals Final;

        public Block(int width, int length, string color)
        {
            Width = width;
            Lenght = length;
            Color = color;
            Final = new Finals();
        }

        /// <summary>
        /// Signed column extent for a rotation. Rotation 1 swaps the sides, and rotations 2 and 3
        /// negate them. For Block(2, 3) this gives 2, 3, -2 and -3.
        /// </summary>
        public int WidthForRot(int rot)
        {
            if (rot == 1)
                return Lenght;
            else if (rot == 2)
                return -Width;
            else if (rot == 3)
                return -Lenght;
            return Width;
        }

        /// <summary>
        /// Signed row extent, the counterpart of WidthForRot; for Block(2, 3) it gives 3, 2, -3 and
        /// -2.
        /// </summary>
        public int LenghtForRot(int rot)
        {
            if (rot == 1)
                return Width;
            else if (rot == 2)
                return -Lenght;
            else if (rot == 3)
                return -Width;
            return Lenght;
        }

        /// <summary>
        /// Output is 1-based and uses the block's lowest corner. For example, with rot 2, Width 3
        /// and y 5, the corner is 5-3+1=3 and prints as 4.
        /// </summary>
        public override string ToString()
        {
            int width = 0;
            if (WidthForRot(Final.rot) > 0)
                width = Final.y;
            else
                width = Final.y + WidthForRot(Final.rot) + 1;
            // When the extent is negative the anchor is the highest row, so the length is added
            // back to reach the lowest row.
            int leng = 0;
            if(LenghtForRot(Final.rot) > 0)
                leng = Final.x;
            else
                leng = Final.x + LenghtForRot(Final.rot) + 1;
            // The size is printed with the row extent first. With rot 0 it prints Lenght X Width,
            // and odd rotations swap the two so the order still matches the row-then-column
            // position.
            int x = Width;
            int y = Lenght;
            if(Final.rot % 2 == 1)
            {
                x = Lenght;
                y = Width;
            }
            return "" + (Final.floor+1) + " " + (leng+1) + " " + (width+1) + " " + Color + " " + y + "X" + x;
        }
    }
}
