/*
 * Builds a secret room into an empty world from one of three text layouts chosen at random, in
 * which each character is a digit naming a block type. getStringChunkForType picks a layout and
 * sanitizes it. Sanitizing normalizes line endings, turns any '*' cell into a stack of '1' cells
 * of random height, and changes '1' cells that sit under open '0' space into '2'. fillChunk then
 * reverses the rows so that the last text row sits at y 0, centers the columns on x 0, and adds
 * one block for each digit that maps to a type.
 */
using UnityEngine;
using System;
using System.Linq;

public static class SpecialWorldGenerator {
	#region chunk updates
	/// <summary>
	/// Generates only into an empty world; once any block exists, later calls do nothing.
	/// </summary>
	public static void UpdateChunk(World _world) {
		if (_world.Blocks.Count == 0) {
			fillChunk(_world);
		}
	}

	static void fillChunk(World _world) {
		string chunkBlocks = getStringChunkForType();

		uint yChunkIndex;

		// Reversing the rows puts the last text row at y 0, so each layout reads top-down in the
		// same way it appears in the world.
		string[] reversedRows = chunkBlocks.Split(new string[] {Environment.NewLine}, StringSplitOptions.None).Reverse().ToArray();

		for (yChunkIndex = 0; yChunkIndex < reversedRows.Length; yChunkIndex++) {
			// Rows are centered: with 22 characters x runs from -11 to 10, and with 24 characters
			// it runs from -12 to 11.
			int charCount = reversedRows[yChunkIndex].Count(), xChunkIndex;

			for (xChunkIndex = 0; xChunkIndex < charCount; xChunkIndex++) {
				// int.Parse fails on any character that is not a digit, so every '*' must already
				// have been replaced during sanitizing.
				Block newBlock = getTypeFromNumber(int.Parse(reversedRows[yChunkIndex][xChunkIndex].ToString()), (xChunkIndex - charCount / 2), yChunkIndex);

				if (newBlock != null) {
					_world.AddBlock(newBlock);
				}
			}
		}
	}

	/// <summary>
	/// Maps a layout digit to a new block at (_x, _y). The digits 1 and 9 both give a plain Block,
	/// while 0, 8 or any other number gives null and leaves the cell empty.
	/// </summary>
	static Block getTypeFromNumber(int _number, int _x, uint _y) {
		if (_number == 1) {
			return new Block(_x, _y);
		} else if (_number == 2) {
			return new TraversableBlock(_x, _y);
		} else if (_number == 3) {
			return new FloatingBlock(_x, _y);
		} else if (_number == 4) {
			return new CoinBlock(_x, _y);
		} else if (_number == 5) {
			return new DoorBlock(_x, _y, false);
		} else if (_number == 6) {
			return new CrateBlock(_x, _y, 1);
		} else if (_number == 7) {
			return new ElevatorBlock(_x, _y);
		} else if (_number == 9) {
			return new Block(_x, _y);
		}

		return null;
	}
	#endregion

	static string getStringChunkForType() {
		string chunkBlock = "95459\r\n92229";

		// The integer Range excludes 4, so layout is 1, 2 or 3.
		int layout = UnityEngine.Random.Range(1, 4);

		if (layout == 1) {
			chunkBlock = 	"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111119999999999999911111\r\n" +
							"111119544444444440911111\r\n" +
							"111119222222222234911111\r\n" +
							"111119000000000043911111\r\n" +
							"111119044444444430911111\r\n" +
							"111119432222222220911111\r\n" +
							"111119340000000000911111\r\n" +
							"111119034444444440911111\r\n" +
							"111119222222222234911111\r\n" +
							"111119000000000043911111\r\n" +
							"111119544444444430911111\r\n" +
							"111119222222222222911111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111\r\n" +
							"111111111111111111111111";
		}else if (layout == 2) {
			chunkBlock =	"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111110000011111111111\r\n" +
							"1111116606611111111111\r\n" +
							"1111116606611111111111\r\n" +
							"1111116606611111111111\r\n" +
							"1111116606611111111111\r\n" +
							"1111196656600059111111\r\n" +
							"1111112222222221111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111";
		} else if (layout == 3) {
			chunkBlock =	"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111119509111111111\r\n" +
							"1111111119229111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119079111111111\r\n" +
							"1111111119229111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119709111111111\r\n" +
							"1111111119229111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119079111111111\r\n" +
							"1111111119229111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119409111111111\r\n" +
							"1111111119709111111111\r\n" +
							"1111111119229111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119049111111111\r\n" +
							"1111111119579111111111\r\n" +
							"1111111111221111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111\r\n" +
							"1111111111111111111111";
		} else {
			Debug.LogWarning("Uh oh! Should have picked a secret room layout by now.");
		}

		return sanitizeChunkBlock(chunkBlock);
	}

	static string sanitizeChunkBlock(string _text) {
		string[] lines = _text.Split(new String[] { Environment.NewLine }, StringSplitOptions.None);

		for (int i = 0; i < lines.Length; i++) {
			// Splitting on Environment.NewLine leaves a trailing '\r' on each line where the
			// platform newline is '\n' alone; stripping it keeps every row the same width.
			lines[i] = lines[i].Replace("\r", string.Empty);
		}

		// Order matters here: '*' runs are resolved into '0' and '1' cells before capping, so the
		// '1' cells placed by the first step can still receive a '2' on top.
		covertVariableHeightToFixedHeight(lines);
		capBreakableWithTraversable(lines);
		// Rejoined with the platform newline so that the split in fillChunk produces the same
		// rows.
		return String.Join(Environment.NewLine, lines);
	}

	// doing this may break some special rooms in the future
	// ex: don't allow a breakable to be inside a traversable hole
	static void capBreakableWithTraversable(string[] lines) {
		// Every row is taken to be as wide as the first.
		int charCount = lines[0].Count(), xIndex, yIndex;

		for (xIndex = 0; xIndex < charCount; xIndex++) {
			// Starts at the second-to-last text row because each step also reads the row below it;
			// the last row only ever changes as that lower neighbour.
			for (yIndex = lines.Count() - 2; yIndex >= 0; yIndex--) {
				// The top text row becomes the highest row in the world, and any '1' on it turns
				// into '2'.
				if (yIndex == 0 && lines[yIndex][xIndex] == '1') {
					changeValueAtIndex(lines, xIndex, (uint)yIndex, '2');
				}
				else if (lines[yIndex][xIndex] == '0' && lines[yIndex + 1][xIndex] == '1') {
					changeValueAtIndex(lines, xIndex, (uint)(yIndex + 1), '2');
				}
			}
		}
	}

	/// <summary>
	/// Scans each column from the top text row downward. A '*' starts a run that counts the '*'
	/// cell itself (turned into '0') and each '0' cell after it; the first other cell, or the last
	/// row, ends the run with a stack of '1' cells.
	/// </summary>
	static void covertVariableHeightToFixedHeight(string[] lines) {
		int charCount = lines[0].Count(), xIndex;
		uint yIndex;

		for (xIndex = 0; xIndex < charCount; xIndex++) {
			// y starts at the bottom (the top of the text)
			yIndex = 0;
			bool inCreationMode = false;
			int tileCountToFill = 0;

			while (yIndex < lines.Count()) {
				if (inCreationMode) {
					// The last row always ends a run, even when it holds a '0'.
					if (lines[yIndex][xIndex] == '0' && yIndex < lines.Count() - 1) {
						tileCountToFill++;
					}
					else {
						// fillCount is between 1 and tileCountToFill, and the loop writes
						// fillCount + 1 cells upward, starting at the cell that ended the run.
						// Example: a '*' on row 2, '0' on rows 3 and 4 and '1' on row 5 give a
						// count of 3; a fillCount of 2 then writes '1' to rows 5, 4 and 3.
						for (int fillCount = UnityEngine.Random.Range(1, tileCountToFill + 1), i = 0; i <= fillCount; i++) {
							changeValueAtIndex(lines, xIndex, (uint)(yIndex - i), '1');
						}

						tileCountToFill = 0;
						inCreationMode = false;
					}

					yIndex++;
				}
				else if (lines[yIndex][xIndex] == '*') {
					inCreationMode = true;
					char[] charLine = lines[yIndex].ToCharArray();

					// The '*' becomes '0' without advancing yIndex, so the next pass counts this
					// same cell as the first tile of the run.
					charLine[xIndex] = '0';

					lines[yIndex] = new string(charLine);
				}
				else {
					yIndex++;
				}
			}
		}
	}

	// Split the blocks in a string by row, and change a value at a specific column
	// In this case, the columns are the blocks stacked vertically on top of each other.
	static void changeValueAtIndex(string[] lines, int _x, uint _y, char val) {
		// Strings are immutable, so the row is rebuilt and stored back into the shared array,
		// where the caller sees the change.
		char[] c = lines[_y].ToCharArray();
		c[_x] = val;
		lines[_y] = new string(c);
	}
}
