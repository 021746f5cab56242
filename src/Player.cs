/*
 * Holds a player's name, cards, and AI and focus flags, and summarises the state of the cards. A
 * player stays active while any card is unmatched, and counts as blocked if any card is blocked.
 * Setting focus notifies listeners such as card views.
 */
using UnityEngine;

[System.Serializable]
public class Player {
	public delegate void boolDelegate(bool val);
	public event boolDelegate onFocusChanged;

	public string name;

	public Card[] cards;
	private bool _isAI;
	public bool isAI {
		get {
			return _isAI;
		}
		set {
			_isAI = value;
		}
	}

	public bool active {
		get {
			for (int a = 0; a < cards.Length; a++) {
				if (!cards [a].isMatched)
					return true;
			}
			return false;
		}
	}

	public bool blocked {
		get {
			for (int a = 0; a < cards.Length; a++) {
				if (cards[a].blocked)
					return true;
			}
			return false;
		}
	}

	public int activeCardsCount {
		get {
			int cnt = 0;
			for (int a = 0; a < cards.Length; a++) {
				if (!cards [a].isMatched)
					cnt++;
			}
			return cnt;
		}
	}

	private bool _focus;
	public bool focus {
		get {
			return _focus;
		}
		set {
			_focus = value;
			if (onFocusChanged != null)
				onFocusChanged(_focus);
		}
	}

    private bool _isFirstTurn = true;
    public bool isFirstTurn {
        get {
            return _isFirstTurn;
        }
        set {
            _isFirstTurn = value;
        }
    }

	/// <summary>
	/// Skips cards already matched, so the count covers only unmatched cards that fit this map. It
	/// does not set isMatched itself.
	/// </summary>
	public int checkCards(ref GemColor[,] map, int whiteX, int whiteY) {
		int matchedCards = 0;
		for (int a = 0; a < cards.Length; a++) {
			if (!cards [a].isMatched && cards [a].checkCard(ref map, whiteX, whiteY))
				matchedCards++;
		}
		return matchedCards;
	}
}
