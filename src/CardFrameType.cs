// Card frame; the first digit of card data "frameId" is this number (an empty or non-digit id gives Standard).
public enum CardFrameType
{
	Standard = 1,
	Thin = 2,
	ThinPlusInner = 3,
	Thick = 4
}
