using UnityEngine;

//The figures: their names, blueprints and copies in the deck, and how each is built.
public static class Builder {
	public static readonly string[] FigureNames = {
		"Dot",
		"Line2H", "Line3H", "Line4H", "Line5H",
		"Line2V", "Line3V", "Line4V", "Line5V",
		"Square2", "Square3",
		"Corner2UL", "Corner2UR", "Corner2DL", "Corner2DR",
		"Corner3UL", "Corner3UR", "Corner3DL", "Corner3DR"
	};

	//copies of each figure in the deck
	public static readonly int[] CountOfFigures = {
		2,
		2, 2, 2, 1,
		2, 2, 2, 1,
		2, 1,
		1, 1, 1, 1,
		1, 1, 1, 1
	};

	//rows from the top, 1 - block
	public static readonly int[][,] Blueprints = {
		new int[,]{{1}},
		new int[,]{{1, 1}},
		new int[,]{{1, 1, 1}},
		new int[,]{{1, 1, 1, 1}},
		new int[,]{{1, 1, 1, 1, 1}},
		new int[,]{{1}, {1}},
		new int[,]{{1}, {1}, {1}},
		new int[,]{{1}, {1}, {1}, {1}},
		new int[,]{{1}, {1}, {1}, {1}, {1}},
		new int[,]{{1, 1}, {1, 1}},
		new int[,]{{1, 1, 1}, {1, 1, 1}, {1, 1, 1}},
		new int[,]{{1, 1}, {1, 0}},
		new int[,]{{1, 1}, {0, 1}},
		new int[,]{{1, 0}, {1, 1}},
		new int[,]{{0, 1}, {1, 1}},
		new int[,]{{1, 1, 1}, {1, 0, 0}, {1, 0, 0}},
		new int[,]{{1, 1, 1}, {0, 0, 1}, {0, 0, 1}},
		new int[,]{{1, 0, 0}, {1, 0, 0}, {1, 1, 1}},
		new int[,]{{0, 0, 1}, {0, 0, 1}, {1, 1, 1}}
	};

	//The frame's copy is the figure's root; each block goes under its "Blocks", one unit apart.
	public static Figure BuildFigure(int id, GameObject[] blocks, GameObject frame){
		Figure figure = new Figure();
		figure.Id = id;
		figure.Name = FigureNames[id];
		figure.Blueprint = Blueprints[id];
		figure.Height = figure.Blueprint.GetLength(0);
		figure.Width = figure.Blueprint.GetLength(1);
		figure.FigureObject = GameObject.Instantiate(frame);
		figure.FigureObject.GetComponent<FigureObjectProperties>().AssociatedFigure = figure;

		Transform parent = figure.FigureObject.transform.Find("Blocks");
		for(int y = 0; y < figure.Height; y++){
			for(int x = 0; x < figure.Width; x++){
				if(figure.Blueprint[y, x] != 1) continue;
				GameObject block = GameObject.Instantiate(blocks[id % blocks.Length]);
				block.transform.parent = parent;
				block.transform.localPosition = new Vector3(x, -y, 0f);
			}
		}
		return figure;
	}
}
