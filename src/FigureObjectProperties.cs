/*
 * Links a figure's scene object back to its Figure, set by Builder.BuildFigure.
 */
using UnityEngine;

public class FigureObjectProperties : MonoBehaviour {
	public Figure AssociatedFigure;
}
