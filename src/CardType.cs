// Card rarity; parsed from card data "class" by name, ignoring case.
public enum CardType
{
	Common,
	Bronze,
	Silver,
	Gold,
	Legend
}
