/*
 * Describes a goal pattern of cell offsets with two colours, and tests whether it fits a colour
 * map around a given white cell. checkCard tries the pattern at four quarter-turn rotations. For
 * each rotation it anchors every pattern cell in turn on (whiteX, whiteY). A cell fits if it is
 * inside the map and holds White, color1 or color2. machedX and machedY keep the cells of the last
 * placement tried, so they name the matching cells only after a true result.
 */
using UnityEngine;

[System.Serializable]
public class Card
{
	public delegate void boolDelegate(bool val);

	private bool _isMatched;
	public bool isMatched {
		get {
			return _isMatched;
		}
		set {
			_isMatched = value;
			if (onMatchChanged != null) {
				onMatchChanged(value);
			}
		}
	}

	public event boolDelegate onMatchChanged;

	public GemColor color1;
	public GemColor color2;
	public int[] patternX;
	public int[] patternY;
	[System.NonSerialized]
	public int[] machedX;
	[System.NonSerialized]
	public int[] machedY;
	public Mesh mesh;

	public bool checkCard(ref GemColor[,] map, int whiteX, int whiteY) {
		int[] pX = new int[patternX.Length];
		int[] pY = new int[patternY.Length];

		if (_checkCard(patternX, patternY, ref map, whiteX, whiteY))
			return true;

		// A quarter turn maps (x, y) to (y, -x), so offset (1, 0) becomes (0, -1). The next two
		// loops give the half turn (-x, -y) and the three-quarter turn (-y, x).
		for (int a = 0; a < patternX.Length; a++) {
			pX[a] = patternY[a];
			pY[a] = -patternX[a];
		}
		if (_checkCard(pX, pY, ref map, whiteX, whiteY))
			return true;

		for (int a = 0; a < patternX.Length; a++) {
			pX[a] = -patternX[a];
			pY[a] = -patternY[a];
		}
		if (_checkCard(pX, pY, ref map, whiteX, whiteY))
			return true;

		for (int a = 0; a < patternX.Length; a++) {
			pX[a] = -patternY[a];
			pY[a] = patternX[a];
		}
		if (_checkCard(pX, pY, ref map, whiteX, whiteY))
			return true;
		return false;
	}

	public bool blocked {
		get {
			var board = Board.instance;
            var g = board.gemCount[GemColor.None] + board.gemCount[color1] + board.gemCount[color2];
			// The card is blocked when the board's None, color1 and color2 gem counts together
			// fall below the pattern length minus one. With a 4-cell pattern and 2 such gems, the
			// card is blocked.
			return g < patternX.Length - 1;
		}
	}

	private bool _checkCard(int[] pX, int[] pY, ref GemColor[,] map, int whiteX, int whiteY) {
		for (int a = 0; a < pX.Length; a++) {
			if (_checkCard(pX, pY, ref map, whiteX, whiteY, a))
				return true;
		}
		return false;
	}

	private bool _checkCard(int[] pX, int[] pY, ref GemColor[,] map, int whiteX, int whiteY, int whiteIndex) {
		// Shifts the pattern so that cell whiteIndex lands on the white cell. For example, offset
		// (1, 2) with white at (5, 5) gives origin (4, 3).
		int x = whiteX - pX[whiteIndex];
		int y = whiteY - pY[whiteIndex];
		machedX = new int[pX.Length];
		machedY = new int[pY.Length];
		for (int a = 0; a < pX.Length; a++) {
			machedX[a] = x + pX [a];
			machedY[a] = y + pY [a];

			if (!onMap(ref map, machedX [a], machedY [a])
				|| (map [machedX [a], machedY [a]] != GemColor.White
				&& map [machedX [a], machedY [a]] != color1
				&& map [machedX [a], machedY [a]] != color2))
				return false;
		}
		return true;
	}

	private bool onMap(ref GemColor[,] map, int x, int y) {
		return x >= 0 && y >= 0 && x < map.GetLength(0) && y < map.GetLength(1);
	}
}
