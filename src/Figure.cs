using UnityEngine;

public class Figure {
	public int Id; //index in Builder.FigureNames, kept in the saved game
	public string Name;
	public GameObject FigureObject;
	public int[,] Blueprint; //[Height, Width], 1 - block
	public int Width, Height;
}
