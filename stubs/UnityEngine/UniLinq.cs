// Stands in for Unity's UniLinq (its copy of LINQ): the game only names the namespace in using lines.
namespace UniLinq
{
	// a namespace reaches the game's assembly only through a type in it
	static class Enumerable { }
}
