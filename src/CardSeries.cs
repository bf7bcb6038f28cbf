// Series a card belongs to, mapped from card data "u1".."u4".
public enum CardSeries
{
	None,
	Uncharted1,
	Uncharted2,
	Uncharted3,
	Uncharted4
}
