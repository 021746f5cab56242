/*
 * An editor-created asset that holds a list of cards.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Decks/deck.asset", menuName = "Molus/deck")]
public class Deck : ScriptableObject {
	public Card[] cards;
}
