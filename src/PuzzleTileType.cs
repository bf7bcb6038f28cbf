// Board-piece type. The numbers are stored in level strings and chapter data: never renumber.
public enum PuzzleTileType
{
	None = 0,
	Path = 1,
	Exit = 2,
	Hole = 3,
	FallingPath = 4,
	PressurePad = 5,
	Switch = 6,
	Toggle = 7,
	SpotlightDock = 8,
	Dock = 9,
	Wall = 10,
	Gate = 11,
	Elevator = 12,
	DartTrap = 13,
	SpikeTrap = 14,
	MovableBlocker = 15,
	Explosive = 16,
	Gong = 17,
	Stone = 18,
	Pedestal = 19,
	Spotlight = 20,
	// The editor's empty cell: a cell starts as Path, placing fills only an empty cell, and the Path entry erases.
	EmptyPiece = Path
}
