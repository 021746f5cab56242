/*
 * Colours a gem can take, with None meaning no gem.
 */
using UnityEngine;

public enum GemColor
{
	None,
	Red,
	Green,
	Blue,
	Yellow,
	White
}
