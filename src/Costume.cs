// Hero outfit; saved by name with the user, so keep the names.
public enum Costume
{
	Nate,
	NateU2,
	NateU3,
	NateU4,
	Mime,
	Mocap,
	Pirate,
	Classy,
	NateConcept,
	Armored
}
