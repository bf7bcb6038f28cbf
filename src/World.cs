// Level environment; names are parsed from chapter data and numbers are kept in scenes.
public enum World
{
	Madagascar,
	Scotland,
	Island,
	Cave,
	MadagascarDark,
	IslandDark,
	None
}
