/*
 * Describes an exercise: its screen orientation and its list of hidden object definitions.
 */
using System.Collections.Generic;

public enum Orientation {
	PORTRAIT,
	LANDSCAPE
}	

public struct ExerciseDefinition {
	public Orientation orientation;
	public List<HiddenObjectDefinition> hiddenObjects;
}
