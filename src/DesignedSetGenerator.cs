/*
 * Fills an empty world from a hand-made text layout instead of generating it. The text is first
 * reworked column by column: a '*' turns into a run of breakables of random height, and the top
 * breakable under open space becomes walkable. The lines are then reversed so the last text line
 * is row 0, and each digit becomes a block, with the layout centred on x 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public static class DesignedSetGenerator
{
    private enum types
    {
        random,
        valley
    }

    public static void UpdateChunk(World _ch)
    {
        if(_ch.Blocks.Count == 0)
        {
            fillChunk(_ch, types.valley);
        }
    }

    private static void fillChunk(World _ch, types _type = types.random)
    {
        switch (_type)
        {
            case types.valley:
                fillChunkWithValley(_ch, getStringChunkForType(types.valley));
                break;
            case types.random:
                // Picks among every type except random, which currently leaves only valley.
                List<types> cand = Enum.GetValues(typeof (types)).Cast<types>().Where(t => t != types.random).ToList();
                fillChunk(_ch, cand[Random.Range(0, cand.Count)]);
                break;
        }
    }

    private static void fillChunkWithValley(World _chunk, string _textChunk)
    {
        // Reversing makes the last text line row 0, so the layout is built bottom-up.
        string[] lines = _textChunk.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Reverse().ToArray();
        int widthOfBlock = lines[0].Count();
        for (uint y = 0; y < lines.Length; y++)
        {
            for (int x = 0; x < widthOfBlock; x++)
            {
                // Each character must be a digit, or int.Parse throws. With width 9, x runs from
                // -4 to 4.
                Block b = getTypeFromNumber(int.Parse(lines[y][x].ToString()), x - widthOfBlock / 2, y);
                if (b != null)
                {
                    _chunk.AddBlock(b);
                }
            }
        }
    }

    /// <summary>
    /// 1 is a breakable with break count 1–3 (the int maximum 4 is excluded), 2 is walkable, 9 is a
    /// plain Block, and any other digit leaves the cell empty.
    /// </summary>
    private static Block getTypeFromNumber(int _number, int _x, uint _y)
    {
        if (_number == 1)
        {
            return new BreakableBlock(_x, _y, (uint) Random.Range(1, 4));
        }
        if (_number == 2)
        {
            return new TraversableBlock(_x, _y);
        }
        if (_number == 9)
        {
            return new Block(_x, _y);
        }
        return null;
    }

    private static string getStringChunkForType(types _t)
    {
        // Loads the valley1 resource whatever type is asked for.
        String retVal = (UnityEngine.Resources.Load("Chunks/" + "valley1") as TextAsset).text;
        return sanitizeChunkBlock(retVal);
    }

    private static string sanitizeChunkBlock(string _text)
    {
        string[] bufferLines = _text.Split(new[] {Environment.NewLine}, StringSplitOptions.None);

        covertVariableHeightToFixedHeight(bufferLines);
        capBreakableWithTraversable(bufferLines);

        return String.Join(Environment.NewLine, bufferLines);
    }

    /// <summary>
    /// Scans each column from the second-to-last line upward. A '1' with '0' above it, or a '1' in
    /// the first line, becomes '2'.
    /// </summary>
    private static void capBreakableWithTraversable(string[] lines)
    {
        int width = lines[0].Count();
        for (int col = 0; col < width; col++)
        {
            for (int row = lines.Count() - 2; row >= 0; row--)
            {
                if (row == 0 && lines[row][col] == '1')
                {
                    changeValueAtIndex(lines, col, (uint) row, '2');
                }
                else if (lines[row][col] == '0' && lines[row + 1][col] == '1')
                {
                    changeValueAtIndex(lines, col, (uint)(row + 1), '2');
                }
            }
        }
    }

    /// <summary>
    /// Text rows run top-down here. On a '*', the cell is set to '0' and the same row is read
    /// again. Zeros are then counted down to the next non-zero or the last line, and that stopping
    /// row plus randLen rows above it become '1'. Example: '*', '0', '0', '1' counts 3, and randLen
    /// 2 sets rows 3, 2 and 1.
    /// </summary>
    private static void covertVariableHeightToFixedHeight(string[] lines)
    {
        int width = lines[0].Count();
        for (int col = 0; col < width; col++)
        {
            uint row = 0;
            bool setRandom = false;
            int countLength = 0;
            while (row < lines.Count())
            {
                if (setRandom)
                {
                    if (lines[row][col] == '0' && row < lines.Count() - 1)
                    {
                        countLength++;
                    }
                    else
                    {
                        int randLen = Random.Range(1, countLength + 1);
                        for (int b = 0; b <= randLen; b++)
                        {
                            changeValueAtIndex(lines, col, (uint) (row - b), '1');
                        }
                        countLength = 0;
                        setRandom = false;
                    }
                    row++;
                }
                else if (lines[row][col] == '*')
                {
                    setRandom = true;
                    char[] chars = lines[row].ToCharArray();
                    chars[col] = '0';
                    lines[row] = new String(chars);
                }
                else
                {
                    row++;
                }
            }
        }
    }

    /// <summary>
    /// Strings are immutable, so the line is rebuilt with the one character replaced.
    /// </summary>
    private static void changeValueAtIndex(string[] lines, int _x, uint _y, char val)
    {
        char[] arr = lines[_y].ToCharArray();
        arr[_x] = val;
        lines[_y] = new String(arr);
    }
}
